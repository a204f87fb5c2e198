using System.Collections.Generic;
using Jalrivia.GameSystem.DataAccess;
using System.Linq;

namespace Jalrivia.GameSystem {
    /// <summary>
    /// Holds all of the data relating to the dojo for display and
    /// other useful calculations.
    /// </summary>
    public class DojoInfo {

        /// <summary>
        /// Constructor
        /// </summary>
        public DojoInfo() {
        }

        /// <summary>
        /// Instance GUID
        /// </summary>
        public string Guid {
            get;
            set;
        }

        /// <summary>
        /// List of fighters
        /// </summary>
        public List<FighterInfo> Fighters {
            // Not set by the constructor; assign a list before calling any method here.
            get;
            set;
        }

        /// <summary>
        /// The number of fighters needed in a dojo. Backed by game data
        /// </summary>
        public static int NumFightersForDojo {
            get {
                // The constant is stored as a float and truncated, so 5.0 gives 5 slots.
                return (int)GameDataStore.Instance.ConstantsFloatMap["DOJO_NUM_FIGHTERS_PER_DOJO"].Value;
            }
        }

        /// <summary>
        /// Adds a fighter to the dojo, takes in the fighter info that is conn to the inventory item
        /// </summary>
        /// <param name="fighterInfo"></param>
        public void AddFighter(FighterInfo fighterInfo) {

            // Duplicates and adds past the cap are ignored without error.
            if (Fighters.Contains(fighterInfo) || 
                Fighters.Count >= NumFightersForDojo) {

                return;
            }

            Fighters.Add(fighterInfo);
        }

        /// <summary>
        /// Gets the total defensive rating for the dojo
        /// </summary>
        /// <returns></returns>
        public int GetDefensiveRating() {

            // Sum of each fighter's power rating; an empty team rates 0.
            int ratings = 0;
            for (int i = 0; i < Fighters.Count; i++) {

                ratings += Fighters[i].GetPowerRating();
            }

            return ratings;
        }

        /// <summary>
        /// If the dojo did not contain enough fighters this fills it up to the max amount
        /// with fighters from the given list
        /// </summary>
        /// <param name="fighters"></param>
        public void AutoPopulateDojo(IList<FighterInfo> fighters) {

            int numFighters = (int)GameDataStore.Instance.ConstantsFloatMap["DOJO_NUM_FIGHTERS_PER_DOJO"].Value;

            for (int i = 0; Fighters.Count < numFighters && i < fighters.Count; i++) {

                // Matches by FighterId, so a different FighterInfo for the same fighter is not
                // added twice; AddFighter still enforces the cap.
                if (Fighters.Any(f => f.FighterId == fighters[i].FighterId) == false) {
                    AddFighter(fighters[i]);
                }
            }
        }

        /// <summary>
        /// Returns true if this dojo contains the specified fighter info
        /// </summary>
        /// <param name="fighter"></param>
        /// <returns></returns>
        public bool ContainsFighter(FighterInfo fighter) {

            // Uses the == operator on FighterInfo, unlike the FighterId check in AutoPopulateDojo.
            for (int i = 0; i < Fighters.Count; i++) {

                if (Fighters[i] == fighter) {
                    return true;
                }
            }

            return false;
        }
    }
}
