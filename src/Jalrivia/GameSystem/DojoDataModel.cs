using System.Collections.Generic;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.Shared.Utilities;
using Jalrivia.GameSystem.Services;
using Newtonsoft.Json;

namespace Jalrivia.GameSystem {
    /// <summary>
    /// DAM for Dojos.
    /// </summary>
    public class DojoDataModel {

        /// <summary>
        /// Player's defences dojo reference.
        /// </summary>
        public DojoInfo DefensiveDojo;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DojoDataModel() {

            // Value starts null; the challenge accessors below treat that as no challenges.
            DojoChallenges = new ObservableValue<List<DojoChallengeInfo>>();
        }

        /// <summary>
        /// Holder for the active challenges
        /// </summary>
        public ObservableValue<List<DojoChallengeInfo>> DojoChallenges {
            get;
            set;
        }

        /// <summary>
        /// Accessor for the completed challenge. Goes through all of the challenges and returns
        /// the first one that is complete.
        /// </summary>
        public DojoChallengeInfo CompletedChallenge {
            // First challenge flagged complete; null when the list is unset or none is complete.
            get {

                if (DojoChallenges.Value == null) {
                    return null;
                }

                for (int i = 0; i < DojoChallenges.Value.Count; i++) {
                    if (DojoChallenges.Value[i].ChallengeComplete.Value) {
                        return DojoChallenges.Value[i];
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Accessor for the active challenge
        /// </summary>
        public DojoChallengeInfo ActiveChallenge {
            // First active challenge; null when the list is unset or none is active.
            get {

                if (DojoChallenges.Value == null) {
                    return null;
                }

                for (int i = 0; i < DojoChallenges.Value.Count; i++) {
                    if (DojoChallenges.Value[i].ChallengeActive) {
                        return DojoChallenges.Value[i];
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Creates the dojo model that will be stored to the orchestrator and used in logic
        /// </summary>
        /// <param name="jsonString"></param>
        /// <param name="playerOwnedFighters"></param>
        /// <returns></returns>
        public DojoInfo AddDojo(string jsonString, IList<FighterInfo> playerOwnedFighters) {
            DefensiveDojo = new DojoInfo { Fighters = new List<FighterInfo>() };

            if (string.IsNullOrEmpty(jsonString) == false) {

                // try deserializing, if error just populate like expected
                try {

                    DojoService.Dojo dojo = JsonConvert.DeserializeObject<DojoService.Dojo>(jsonString);
                    for (int i = 0; i < dojo.Fighters.Count; i++) {

                        // Saved fighters the player no longer owns are dropped; the first owned
                        // match by product id is taken, in saved order.
                        string id = dojo.Fighters[i].FighterProductId;
                        for (int j = 0; j < playerOwnedFighters.Count; j++) {

                            FighterInfo fighterInfo = playerOwnedFighters[j];
                            if (id == fighterInfo.InventoryItem.ProductId) {

                                DefensiveDojo.Fighters.Add(fighterInfo);
                                break;
                            }
                        }
                    }
                }
                catch {

                    // Failures are only logged; fighters added before the error stay in the team.
                    D.Log("Failed to deserialize dojo");
                }
            }

            // Runs even after an empty or failed load, topping the team up from owned fighters.
            DefensiveDojo.AutoPopulateDojo(playerOwnedFighters);
            // Set only once the team is final.
            DojoService.Instance.DojoUpdated.Value = true;

            return DefensiveDojo;
        }
    }
}
