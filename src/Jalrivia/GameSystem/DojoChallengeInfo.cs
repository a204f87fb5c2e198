/*
 * Builds and tracks dojo challenges. CreateDojoChallenges turns each DojoService candidate into a
 * DojoChallengeInfo, with AI defenders rebuilt from the candidate's fighter snapshots through the
 * store catalog. When a candidate already has a recorded fight result, RetrieveMatchResults
 * resumes that challenge, pointing AttackerIndex at the next attacker without a result and
 * DefenderIndex at the first unresolved result. ActivateChallenge starts a run at index zero.
 * GetRewardBundle matches Rating against rating bands in the dojo rewards table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.Base;
using static Jalrivia.GameSystem.Services.FightingService;
using Jalrivia.Shared.Utilities;
using Newtonsoft.Json;
using Jalrivia.GameSystem.Services;
using ZalviDor.GameSystem.FighterCloning;

namespace Jalrivia.GameSystem
{
    /// <summary>
    /// Wrapper class that contains information about a player's dojo challenge, fights, and results.
    /// </summary>

    public class DojoChallengeInfo
    {
        public DojoChallengeInfo() { }

        public string Guid { get; set; } // InstanceId of Dojo Item

        /// <summary>
        /// Filled by CreateDojoChallenges after match results have been retrieved.
        /// </summary>
        public List<FighterInfo> Defenders { get; set; }
        public string ChallengeName { get; set; }
        public string ChallengeKey { get; set; }        // the Id of the matching player
        public int Rating { get; set; }
        public int DefensiveWins { get; set; }          // number of defensive wins for current team
        public int CurrentTeamDefendingDmg { get; set; } // The groups health as it ready for a new set of challengers
        public int CurrentTeamDefendingFights { get; set; } // The last team, or how many times this team has been issued fights

        /// <summary>
        /// Index of the Attacker that is selected.
        /// </summary>
        public int AttackerIndex { get; set; }
        public int DefenderIndex { get; set; }
        /// <summary>
        /// Indicates whether the challenge is active or not.
        /// </summary>
        public bool ChallengeActive { get; set; }

        /// <summary>
        /// List containing information about the outcome of each fight.
        /// </summary>
        public List<ResultAugmented> ChallengeResults { get; set; }

        /// <summary>
        /// Triggered when the entire dojo challenge is complete.
        /// </summary>
        [JsonIgnore]
        public ObservableValue<bool> ChallengeComplete { get; set; }

        /// <summary>
        /// Created empty by CreateDojoChallenges. Because it is skipped by JSON, a deserialized
        /// instance has Clones null.
        /// </summary>
        [JsonIgnore]
        public List<FighterClone> Clones { get; set; }

        /// <summary>
        /// The whole call returns null, dropping dojos already built, if attackers are missing for
        /// any candidate or any candidate lacks Dojo or Results. A candidate whose defender count
        /// is wrong is skipped with a warning.
        /// </summary>
        public static List<DojoChallengeInfo> CreateDojoChallenges(List<DojoService.Candidate> candidates, ICatalog catalog)
        {
            GameDataStore gameData = GameDataStore.Instance;
            List<DojoChallengeInfo> dojos = new List<DojoChallengeInfo>();

            for (int i = 0; i < candidates.Count; ++i)
            {
                // The attackers are fetched again for each candidate.
                List<FighterInfo> attackers = DojoService.Instance.GetAttackers();

                // If we can't find a good list of fighters, don't go any further.
                if (attackers == null)
                    return null;

                DojoService.Candidate candidate = candidates[i];
                List<FighterInfo> defenders = new List<FighterInfo>();

                // clear results if something went wrong.
                if(candidate.Dojo == null || candidate.Results == null)
                {
                    // Before giving up, DojoService is asked to clear the attacking team, with
                    // both callbacks left empty.
                    DojoService.Instance.ClearAttackingTeam(() => { }, (String error) => { });
                    return null;
                }

                for (int j = 0; j < candidate.Dojo.Fighters.Count; ++j)
                {
                    // A snapshot that throws is skipped. This leaves the defender list short, so
                    // the count check below then drops the whole candidate.
                    try
                    {
                        FighterInfo aiFighter = CreateDojoAI(catalog, candidate.Dojo.Fighters[j]);
                        if (aiFighter != null)
                            defenders.Add(aiFighter);
                    }
                    catch(Exception error)
                    {
                        D.Warn("Skipping dojo fighter :" + error.Message);
                    }
                }

                // The defender count must equal NumFightersForDojo exactly, so a fighter lost to a
                // null product or an exception drops the candidate.
                if (defenders.Count == DojoInfo.NumFightersForDojo)
                {
                    // The candidate's player id stands in as the name when the dojo has none.
                    String displayName = candidate.Dojo.Name ?? candidate.PlayerId;
                    DojoChallengeInfo newDojo = new DojoChallengeInfo()
                    {
                        Guid = candidate.Dojo.Guid,
                        ChallengeComplete = new ObservableValue<bool>(),
                        ChallengeKey = candidate.PlayerId,
                        ChallengeName = displayName,
                        Rating = candidate.DojoRating,
                        DefensiveWins = candidate.DefendingWins,
                        CurrentTeamDefendingDmg = candidate.CurrentTeamDefendingDmg,
                        CurrentTeamDefendingFights = candidate.CurrentTeamDefendingFights,
                        Clones = new List<FighterClone>()
                    };

                    // RetrieveMatchResults uses only the attackers and the candidate's results, so
                    // it can run before Defenders is set.
                    newDojo.RetrieveMatchResults(attackers, candidate);
                    newDojo.Defenders = defenders;

                    dojos.Add(newDojo);
                }
                else
                {
                    D.Warn("Defender list in Candidate dojo is not the right size. Why is that????");
                }
            }

            return dojos;
        }

        /// <summary>
        /// Only the flag and the indices are reset; ChallengeResults is left as it was.
        /// </summary>
        public void ActivateChallenge()
        {
            this.ChallengeActive = true;
            this.DefenderIndex = 0;
            this.AttackerIndex = 0;
        }

        #region Helpers

        /// <summary>
        /// Returns the first clone with the same FighterId, or null if there is none. Clones must
        /// be non-null.
        /// </summary>
        public FighterClone GetCloneForFighter(FighterInfo fighter)
        {
            for(int i = 0; i < Clones.Count; ++i)
            {
                if(Clones[i].FighterId == fighter.FighterId)
                {
                    return Clones[i];
                }
            }
            return null;
        }

        public string GetRewardBundle()
        {
            // Bounds are strict: a band from 100 to 200 matches rating 150 but not 100 or 200.
            // Among the matches, the band with the lowest RateDifferenceStart wins.
            List<DojoChallengeRewardsDefinition> definitions =
                GameDataStore.Instance.DojoChallengeRewardsMap.Values
                .Where(r => r.LevelStart < this.Rating && r.LevelEnd > this.Rating)
                .OrderBy(r => r.RateDifferenceStart).ToList();
            
            if(definitions.Count < 1)
            {
                D.Error($"[DojoRewards] We don't have information about this dojo completion rewards! Rating: {this.Rating}");
                // Null is returned, with an error logged, when no band contains the rating.
                return null;
            }

            return definitions[0].GetCatalogDefinition().ProductId;
        }

        public void AssignNextFighter(List<FighterInfo> attackers, List<ResultAugmented> resultsAugmented)
        {
            // On a count mismatch, the attack info is cleared, an error logged and a fatal dialog
            // shown. The method then still goes on to the loop.
            if (attackers.Count != resultsAugmented.Count)
            {
                AttackService.Instance.ClearAttackInfo(()=> { }, (clearError) => { });
                D.Error("[DojoChallenge] Number of attackers in Dojo is not equal the number of fights!");
                DialogModel.ShowFatalErrorClientDialog();
            }

            // AttackerIndex becomes the first attacker whose InstanceId appears as no result's
            // AttackerId. With attackers A, B and C and a result for A only, it becomes 1. If
            // every attacker has a result, AttackerIndex keeps its earlier value.
            for (int i = 0; i < attackers.Count; ++i)
            {
                FighterInfo attacker = attackers[i];
                var index = resultsAugmented.FindIndex((result) => { return result.AttackerId == attacker.InstanceId; });
                if (index == -1)
                {
                    AttackerIndex = i;
                    break;
                }
            }
        }

        public void AssignNextDefender(List<ResultAugmented> resultsAugmented)
        {
            // DefenderIndex becomes the position of the first result below zero. For results 1, 0
            // and -1 it becomes 2, and it is unchanged when none is negative.
            for (int i = 0; i < resultsAugmented.Count; ++i)
            {
                ResultAugmented resultAugmented = resultsAugmented[i];
                if (resultAugmented.Result < 0)
                {
                    DefenderIndex = i;
                    break;
                }
            }
        }

        private static FighterInfo CreateDojoAI(ICatalog catalog, Fighter fighterSnapshot)
        {
            // The snapshot's FighterProductId selects the catalog product that the AI fighter is
            // built from.
            Jalrivia.Shared.GameAPIService.StoreAPI.FighterProduct product = catalog.FindProductWithId<FighterProduct>(fighterSnapshot.FighterProductId);
            FighterInfo dojoFighter = FighterInfo.CreateFromProduct(product, FighterInfo.AgentTypes.AI);
            if (dojoFighter != null)
            {
                // The fighter starts at the snapshot's current HP against its cached max HP.
                dojoFighter.ApplyHealth(fighterSnapshot.CharacterInfo.Health.HP, fighterSnapshot.CharacterInfo.CachedInfo.MaxHP);

                // Force an AI fighter to just adapt to their active deck
                bool yes = true;
                Deck activeDeck = fighterSnapshot.Decks.Find((a) => { return a.Active == yes; });

                // Without an active deck, fall back to the first deck
                if(activeDeck == null)
                {
                    // First throws on an empty deck list, and the caller's catch then skips this
                    // fighter. The chosen deck is also marked active on the snapshot itself.
                    activeDeck = fighterSnapshot.Decks.First();
                    activeDeck.Active = true;
                }

                FightingService.Instance.BuildDeck(dojoFighter, activeDeck);

                // Masteries are built only when the snapshot carries both mastery info and its id
                // list.
                if(fighterSnapshot.MasteryInfo != null && fighterSnapshot.MasteryInfo.MasteryIds != null)
                {
                    dojoFighter.BuildMasteryInfos(fighterSnapshot.MasteryInfo.MasteryIds, fighterSnapshot.MasteryInfo.Guid);
                }

                return dojoFighter;
            }
            return null;
        }

        private void RetrieveMatchResults(List<FighterInfo> attackers, DojoService.Candidate candidate)
        {
            // Any result of zero or more marks the challenge as already under way. Otherwise
            // ChallengeActive stays false and ChallengeResults stays null.
            bool fail = candidate.Results.Exists(
                (resultAugmented) => { return resultAugmented.Result >= 0; });

            if (fail)
            {
                ChallengeActive = true;
                // The candidate's own list is adopted, so later changes to ChallengeResults also
                // affect candidate.Results.
                ChallengeResults = candidate.Results;
                AssignNextFighter(attackers, ChallengeResults);
                AssignNextDefender(ChallengeResults);
            }
        }

        #endregion Helpers
    }
}
