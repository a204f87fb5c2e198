/*
 * Keeps the player's dojo data in one shared model and moves it between the game and the server
 * through named remote code calls. Public methods pass work to private *Call helpers. Each helper
 * runs one remote function and parses the JSON reply into one of the nested data classes. The dojo
 * methods chain those helpers through success callbacks, so every step runs only after the one
 * before it succeeds, and failures go to the caller's OnFail. The attacking-team methods delegate
 * to AttackService with the DojoChallenge origin. The service must get its Awake and then
 * Initialize before any of these methods are used.
 */
#define DEBUG_LEVEL_ERROR

using Jalrivia.GameSystem.Analytics;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.GameAPIService.RemoteCodeAPI;
using Jalrivia.Shared.Utilities;
using static ZalviDor.Common.BattleContext;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalrivia.GameSystem.Services
{
    public class DojoService : BaseMonoBehaviour
    {
        #region Public Fields

        /// <summary>
        /// Created in Awake, so it is null until Awake runs; UpdateDojo sets it to true after each
        /// successful server update.
        /// </summary>
        public ObservableValue<bool> DojoUpdated;

        #endregion

        #region Private Fields

        private static DojoService instance;

        /// <summary>
        /// Both dependencies are assigned only by Initialize; any remote call or attacker method
        /// used before Initialize will dereference null.
        /// </summary>
        private IRemoteCode remoteCodeService;
        private AttackService attackService;

        #endregion

        #region Public Properties

        /// <summary>
        /// Resolved from the ServiceLocator on first access and cached in the static field, so
        /// later accesses skip the lookup.
        /// </summary>
        public static DojoService Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = ServiceLocator.Get<DojoService>();
                }

                return instance;
            }
        }
        /// <summary>
        /// Holds the defensive dojo, the challenge list and the active challenge that the methods
        /// below read and overwrite.
        /// </summary>
        public DojoDataModel DojoDataModel { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Builds the observable flag and an empty data model before any other method can touch
        /// them.
        /// </summary>
        private void Awake()
        {
            this.DojoUpdated = new ObservableValue<bool>();
            this.DojoDataModel = new DojoDataModel();
        }

        public void Initialize(IRemoteCode remoteCode, AttackService attackService)
        {
            this.remoteCodeService = remoteCode;
            this.attackService = attackService;
        }

        /// <summary>
        /// The local defender list is replaced before the server call, so if the call fails the
        /// model keeps the new fighters while the Guid stays at its old value.
        /// </summary>
        public void UpdateDojo(List<FighterInfo> defenders, Action OnSuccess, Action<string> OnFail)
        {
            this.DojoDataModel.DefensiveDojo.Fighters = defenders;
            // The server gets only the inventory instance id of each defender, in the same order
            // as the list.
            List<string> fighterInstanceIds = defenders.Select(fighterInfo => fighterInfo.FighterInventoryItem.InstanceId).ToList();

            // On success the Guid is stored first, then the flag is set, one event is sent per
            // defender, and only then does the caller's OnSuccess run.
            this.UpdateDojoCall(fighterInstanceIds, (DojoDefendReponse dojoDefendResponse) =>
            {
                this.DojoDataModel.DefensiveDojo.Guid = dojoDefendResponse.DojoGuid;
                this.DojoUpdated.Value = true;
                foreach(FighterInfo fighter in this.DojoDataModel.DefensiveDojo.Fighters)
                {
                    ClydeEventBuilder.DefenderTeamUpdateSendEventCLYDE(fighter);
                }
                OnSuccess();
            }, OnFail);
        }

        #endregion

        #region Challenges

        /// <summary>
        /// Creates a list of DojoChallenges. One for each opponent.
        /// First, gets the list of defensive teams to challenge. 
        /// Next, gets a dojo attributes for each defensive team. 
        /// OnSuccess, when results are returned 
        /// OnFail, when a call did not work
        /// </summary>
        /// <param name="OnSuccess"></param>
        /// <param name="OnFail"></param>
        public void CreateDojoChallenges(bool refresh, Action<List<Candidate>> OnSuccess, Action<string> OnFail)
        {
            //Call a fetch opponents. The return is not important. 
            GetOpponentsCall(refresh, () =>
            {
                // Opponent dojos are fetched only after the getOpponents call succeeds; a failure
                // in either call goes straight to the same OnFail.
                GetOpponentDojosCall((List<Candidate> opponentDojos) =>
                {
                    OnSuccess(opponentDojos);

                    // The account refresh runs after OnSuccess has already been called, so its
                    // errors never reach OnFail and the caller does not wait for it.
                    if (refresh)
                    {                                     
                        UserAccountService.Instance.UpdateAccount(() => { }
                        ,
                        (string error) =>
                        {
                            D.Error(error);
                        }
                        );
                    }
                }, OnFail);
            }, OnFail);
        }

        /// <summary>
        /// Locks the Players team in the backend and refreshes the list of challenges based on the team. 
        /// If something goes wrong with the call, goes to fail.
        /// </summary>
        /// <param name="OnSuccess"></param>
        /// <param name="OnFail"></param>
        public void LockTeam(Action OnSuccess, Action<string> OnFail)
        {
            // The challenge list is rebuilt only after the lock succeeds, and with refresh false,
            // so the server is not asked for a new opponent set.
            this.attackService.LockAttackers(FightOrigin.DojoChallenge, () =>
            {
                this.RefreshDojoChallenges(false, OnSuccess, OnFail);
            }, 
            OnFail);
        }

        /// <summary>
        /// Gets the locally cached attack team.
        /// </summary>
        /// <returns></returns>
        public List<FighterInfo> GetAttackers()
        {
            // Every attacker operation here uses the DojoChallenge origin, so teams cached for
            // other fight origins are not touched.
            return this.attackService.GetAttackers(FightOrigin.DojoChallenge);
        }

        /// <summary>
        /// Sets the cached team to be challenged with locally.
        /// </summary>
        /// <param name="fighters"></param>
        public void SetAttackingTeam(List<FighterInfo> fighters)
        {
            this.attackService.SetAttackers(FightOrigin.DojoChallenge, fighters);
        }

        /// <summary>
        /// Clears the locally cached team.
        /// </summary>
        /// <param name="OnSuccess"></param>
        /// <param name="OnFail"></param>
        public void ClearAttackingTeam(Action OnSuccess, Action<string> OnFail)
        {
            this.attackService.ClearAttackers(FightOrigin.DojoChallenge, OnSuccess, OnFail);
        }

        /// <summary>
        /// Entry point for challenge data that arrives as a JSON string and not from the remote
        /// calls.
        /// </summary>
        public void AddDojoChallenges(string jsonString)
        {
            this.InitializeDojoChallenges(jsonString);
        }

        /// <summary>
        /// Refreshes the challenges list
        /// </summary>
        /// <param name="OnSuccess"></param>
        /// <param name="OnFail"></param>
        public void RefreshDojoChallenges(bool refresh, Action OnSuccess, Action<string> OnFail)
        {
            // The challenge model is replaced before OnSuccess runs, so the caller can read the
            // new list right away.
            this.CreateDojoChallenges(refresh, (List<Candidate> result) =>
            {
                this.InitializeDojoChallenges(result);
                OnSuccess();
            },
            OnFail);
        }

        public void InitializeDojoChallenges(string challengeInfos)
        {
            // Expects a JSON array of candidate objects; the keys map through the JsonProperty
            // names on Candidate.
            List<Candidate> candidates = JsonConvert.DeserializeObject<List<Candidate>>(challengeInfos);

            this.InitializeDojoChallenges(candidates);
        }

        public void InitializeDojoChallenges(List<Candidate> candidates)
        {
            // Each candidate is turned into a challenge using the player's catalog, and the whole
            // list value is replaced at once, not merged.
            var catalog = FightingService.Instance.PlayerInfo.Catalog;
            this.DojoDataModel.DojoChallenges.Value = DojoChallengeInfo.CreateDojoChallenges(candidates, catalog);
        }

        /// <summary>
        /// Updates the locally cached match results for the specified challenge index within the challenges list
        /// </summary>
        /// <param name="backendResults"></param>
        /// <param name="completed"></param>
        public void UpdateFromResults(Arbitration.ChallengeArbitrateResponse backendResults, bool completed)
        {
            // Without an active challenge or a backend result, the method returns without changing
            // anything.
            var challenge = this.DojoDataModel.ActiveChallenge;
            if (challenge == null || backendResults == null)
            {
                return;
            }
            
            // Results are overwritten with the latest backend match results, not appended.
            challenge.ChallengeResults = backendResults.MatchResults;

            // On completion the challenge is marked done only after the server clears the
            // attacking team; if clearing fails, the error callback is empty, so the challenge
            // stays active.
            if(completed)
            {
                this.ClearAttackingTeam(() =>
                {
                    //If we complete add the dude to the friends suggestion list
                    SocialService.Instance.AddSuggestedFriend(backendResults.ChallengeId);

                    challenge.ChallengeActive = false;
                    challenge.ChallengeComplete.Value = true;
                    ClydeEventBuilder.ModeEndSendEventCLYDE(FightOrigin.DojoChallenge, false);
                }, (string error) =>
                {
                });
                
            }
            else
            {
                // The next attacker is picked from the cached dojo attack team before the next
                // defender is picked, and both use the same match results.
                challenge.AssignNextFighter(GetAttackers(), backendResults.MatchResults);
                challenge.AssignNextDefender(backendResults.MatchResults);
            }
        }        

        #endregion

        #region Defender Teams Key Progress

        public void GetKeyProgress(Action<DojoDefenseBarState> OnSuccess, Action<string> OnFail)
        {
            // A missing or empty defender list fails at once without a remote call.
            if (this.DojoDataModel.DefensiveDojo.Fighters == null || this.DojoDataModel.DefensiveDojo.Fighters.Count == 0)
            {
                OnFail("No Defenders found!");
                return;
            }

            // Passes the parsed defense bar state through unchanged.
            this.GetKeyProgressCall((DojoDefenseBarState response) =>
            {
                OnSuccess(response);
            }, OnFail);
        }

        public void ClaimKey(Action<KeyResponse> OnSuccess, Action<string> OnFail)
        {
            // Three steps in order: claim the key on the server, then apply the granted items to
            // the inventory under the DojoDefense origin, then return the original KeyResponse and
            // not the grant results.
            this.ClaimKeyCall((KeyResponse response) =>
            {
                //Update user's inventory with key
                FightingService.Instance.UpdateInventoryFromGrantResponse(response.Keys, RewardInfo.RewardOrigin.DojoDefense, (List<Shared.GameAPIService.InventoryAPI.GrantResponse> onSuccessResponse) =>
                {
                    OnSuccess(response);
                }, OnFail);
            }, OnFail);
        }

        /// <summary>
        /// Thin wrapper over the attacker stats call.
        /// </summary>
        public void GetAttackingRank(System.Action<DojoAttackingStatsResponse> onSuccess, System.Action<string> onFail)
        {
            this.GetAttackingStatsCall(onSuccess, onFail);
        }

        #endregion Defender Teams Key Progress

        #region Remote Code Calls

        /// <summary>
        /// The raw result is turned back into text with ToString and parsed as a list of
        /// candidates. In the try-again handler, the retry callback is handed to the dialog so the
        /// player can run the same call again.
        /// </summary>
        private void GetOpponentDojosCall(Action<List<Candidate>> OnSuccess, Action<string> OnFail)
        {
            this.remoteCodeService.Execute(new PlayfabCloudScript.ExecuteParams("getOpponentDojos"),
            delegate (object getOpponentDojosResult)
            {
                var result = JsonConvert.DeserializeObject<List<Candidate>>(getOpponentDojosResult.ToString());

                OnSuccess.Invoke(result);
            },
            delegate (Shared.GameAPIService.GameApiError error)
            {
                OnFail(error.ErrorMessage);
            },
            delegate (Shared.GameAPIService.GameApiError error, Action retryCallback)
            {
                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true; // The error has been handled.
            });
        }

        /// <summary>
        /// The refresh flag is sent as a named argument. The reply body is ignored; only success or
        /// failure matters.
        /// </summary>
        private void GetOpponentsCall(bool refresh, Action OnSuccess, Action<string> OnFail)
        {
            this.remoteCodeService.Execute(new PlayfabCloudScript.ExecuteParams("getOpponents", new { refresh = refresh }),
            delegate (object getOpponentsResponse)
            {
                OnSuccess.Invoke();
            },
            delegate (Shared.GameAPIService.GameApiError error)
            {
                OnFail(error.ErrorMessage);
            },
            delegate (Shared.GameAPIService.GameApiError error, Action retryCallback)
            {
                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true; // The error has been handled.
            });
        }

        /// <summary>
        /// Parses the reply into a DojoDefenseBarState, the same shape GetKeyProgress returns.
        /// </summary>
        private void GetKeyProgressCall(Action<DojoDefenseBarState> OnSuccess, Action<string> OnFail)
        {
            this.remoteCodeService.Execute(new PlayfabCloudScript.ExecuteParams("getDefenseBarState"),
            delegate (object response)
            {
                DojoDefenseBarState keyProgressResponse = JsonConvert.DeserializeObject<DojoDefenseBarState>(response.ToString());

                OnSuccess.Invoke(keyProgressResponse);
            },
            delegate (Shared.GameAPIService.GameApiError error)
            {
                OnFail(error.ErrorMessage);
            },
            delegate (Shared.GameAPIService.GameApiError error, Action retryCallback)
            {
                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true; // The error has been handled.
            });
        }

        /// <summary>
        /// The reply's granted list becomes KeyResponse.Keys.
        /// </summary>
        private void ClaimKeyCall(Action<KeyResponse> OnSuccess, Action<string> OnFail)
        {
            this.remoteCodeService.Execute(new PlayfabCloudScript.ExecuteParams("claimDefenseBarKey"),
            delegate (object response)
            {
                KeyResponse claimKeyResponse = JsonConvert.DeserializeObject<KeyResponse>(response.ToString());
                OnSuccess.Invoke(claimKeyResponse);
            },
            delegate (Shared.GameAPIService.GameApiError error)
            {
                OnFail(error.ErrorMessage);
            },
            delegate (Shared.GameAPIService.GameApiError error, Action retryCallback)
            {
                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true; // The error has been handled.
            });
        }

        /// <summary>
        /// Sends the defender instance ids as a named array argument; the reply carries the new
        /// dojo guid and rating.
        /// </summary>
        private void UpdateDojoCall(List<string> fighterInstanceIds, Action<DojoDefendReponse> OnSuccess, Action<string> OnFail)
        {
            this.remoteCodeService.Execute(new PlayfabCloudScript.ExecuteParams("updateDojo", new { fighterInstanceIds = fighterInstanceIds }),
            delegate (object response)
            {
                DojoDefendReponse updateDojoDefendResponse = JsonConvert.DeserializeObject<DojoDefendReponse>(response.ToString());

                OnSuccess.Invoke(updateDojoDefendResponse);
            },
            delegate (Shared.GameAPIService.GameApiError error)
            {
                OnFail(error.ErrorMessage);
            },
            delegate (Shared.GameAPIService.GameApiError error, Action retryCallback)
            {
                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true; // The error has been handled.
            });
        }

        /// <summary>
        /// Same pattern as the other calls, written with lambdas in place of anonymous delegates.
        /// </summary>
        private void GetAttackingStatsCall(System.Action<DojoAttackingStatsResponse> onSuccess, System.Action<string> onFail)
        {
            this.remoteCodeService.Execute(new PlayfabCloudScript.ExecuteParams("getAttackerStats"),
            (object response) =>
            {
                DojoAttackingStatsResponse dojoAttackingStatsResponse = JsonConvert.DeserializeObject<DojoAttackingStatsResponse>(response.ToString());

                onSuccess(dojoAttackingStatsResponse);
            },
            (Shared.GameAPIService.GameApiError error) =>
            {
                onFail(error.ErrorMessage);
            },
            (Shared.GameAPIService.GameApiError error, Action retryCallback) =>
            {
                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true; // The error has been handled.
            });
        }

        #endregion

        #region Backend data models
        /// <summary>
        /// Server shape of one dojo; each JsonProperty name is the key in the backend JSON.
        /// </summary>
        public class Dojo
        {
            [JsonProperty("guid")]
            public string Guid
            {
                get;
                set;
            }

            [JsonProperty("name")]
            public string Name
            {
                get;
                set;
            }

            [JsonProperty("fighters")]
            public List<FightingService.Fighter> Fighters
            {
                get;
                set;
            }

            [JsonProperty("upgrades")]
            public List<CustomDataItem> Upgrades
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Pairs a product id with a string-to-string dictionary of its custom data.
        /// </summary>
        public class CustomDataItem
        {
            [JsonProperty("productid")]
            public string ProductId { get; set; }

            [JsonProperty("customdata")]
            public Dictionary<string, string> CustomData { get; set; }
        }

        /// <summary>
        /// Key progress for the player's defending team as the server reports it; the JSON key for
        /// MaxPoints is singular.
        /// </summary>
        public class DojoDefenseBarState
        {
            [JsonProperty("dojoKey")]
            public string DojoKey { get; set; }

            [JsonProperty("accumulatedPoints")]
            public int AccumulatedPoints { get; set; }

            [JsonProperty("damagePoints")]
            public int DamagePoints { get; set; }

            [JsonProperty("expectedTime")]
            public int ExpectedTime { get; set; }

            [JsonProperty("maxPoint")]
            public int MaxPoints { get; set; }

            [JsonProperty("isMax")]
            public bool IsMax { get; set; }

            [JsonProperty("defendingWins")]
            public int DefendingWins { get; set; }
        }

        /// <summary>
        /// One opponent entry returned by getOpponentDojos; the reward fields come as strings and
        /// are passed on unparsed.
        /// </summary>
        public class Candidate
        {
            [JsonProperty("playerid")]
            public string PlayerId { get; set; }

            [JsonProperty("dojorating")]
            public int DojoRating { get; set; }

            [JsonProperty("defendingWins")]
            public int DefendingWins { get; set; }

            [JsonProperty("currentTeamDefendingDamages")]
            public int CurrentTeamDefendingDmg { get; set; }

            [JsonProperty("currentTeamDefendingFights")]
            public int CurrentTeamDefendingFights { get; set; }

            [JsonProperty("resultsAugmented")]
            public List<FightingService.ResultAugmented> Results { get; set; }

            [JsonProperty("dojo")]
            public Dojo Dojo { get; set; }

            //Rewards
            [JsonProperty("reward_win")]
            public string RewardWin { get; set; }

            [JsonProperty("reward_loss")]
            public string RewardLoss { get; set; }

            [JsonProperty("reward_type")]
            public string RewardType { get; set; }
        }

        public class UserTeam
        {
            [JsonProperty("fighters")]
            public List<FightingService.Fighter> Fighters { get; set; }
        }

        public class KeyResponse
        {
            [JsonProperty("granted")]
            public List<Jalrivia.Shared.GameAPIService.InventoryAPI.GrantResponse> Keys { get; set; }
        }


        /// <summary>
        /// Reply to updateDojo; the rating arrives as a string, not a number.
        /// </summary>
        public class DojoDefendReponse
        {
            [JsonProperty("dojoGuid")]
            public string DojoGuid { get; set; }

            [JsonProperty("dojoRating")]
            public string DojoRating { get; set; }
        }

        /// <summary>
        /// Stats has no JsonProperty, so Newtonsoft binds it by property name, matching
        /// case-insensitively.
        /// </summary>
        public class DojoAttackingStatsResponse
        {
            public Dictionary<string, int> Stats
            {
                get;
                set;
            }

            public int GetAttackingVictories()
            {
                // Dictionary indexing throws KeyNotFoundException when the key is absent, and the
                // same holds for the two getters below.
                return this.Stats["attacking_victories"];
            }

            public int GetAttackingFights()
            {
                return this.Stats["attacking_fights"];
            }

            public int GetAttackingDamage()
            {
                return this.Stats["attacking_damages"];
            }
        }

        #endregion
    }
}
