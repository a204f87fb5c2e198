/*
 * Initialize must run first, because it creates the stored value that DidAcceptSignIn reads and
 * SetPlayerSignedIn writes; before that call, both methods throw on the null field.
 */
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Storage;

namespace Jalrivia.GameSystem.Services
{
    /// <summary>
    /// The signed-in backend player and whether they accepted the platform's game-service
    /// sign-in, kept per player across launches.
    /// </summary>
    public class PlayerService : BaseMonoBehaviour
    {
        private static PlayerService instance;
        private PersistentValue<bool> signedIn;

        public static PlayerService Instance
        {
            get
            {
                if (instance == null)
                {
                    // A null result is not cached, so the next access asks ServiceLocator again.
                    instance = ServiceLocator.Get<PlayerService>();
                }
                return instance;
            }
        }

        public void Initialize(string userId)
        {
            // The key contains the user id, so each account on the device keeps its own flag, and
            // a new account's flag starts false.
            signedIn = new PersistentValue<bool>(Priority.Critical, "PlayerSignedIn_" + userId, false);
        }

        public bool DidAcceptSignIn()
        {
            return signedIn.Value;
        }

        public void SetPlayerSignedIn(bool value)
        {
            signedIn.Value = value;
        }
    }
}
