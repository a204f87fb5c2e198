/*
 * Model for the leaderboard screen, holding only a settable leaderboard name.
 */
namespace Jalrivia.GameSystem.Model
{
    public class LeaderboardModel : BaseModel
    {
        public string LeaderboardName { get; set; }
    }
}
