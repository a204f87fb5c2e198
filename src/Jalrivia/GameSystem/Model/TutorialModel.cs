/*
 * Plain data holder that the tutorial controller fills with the current player info and the
 * tutorial service, plus a player-info-loaded flag.
 */
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;



namespace Jalrivia.GameSystem.Model
{
    public class TutorialModel : BaseModel
    {

        /// <summary>
        /// Current Player's Info
        /// </summary>
        public PlayerInfo PlayerInfo { get; set; }

        public TutorialService TutorialService { get; set; }

        public bool PlayerInfoLoaded { get; set; }

    }
}
