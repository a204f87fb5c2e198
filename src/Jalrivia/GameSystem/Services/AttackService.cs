/*
 * Keeps one attack team per fight mode (Story, DojoChallenge, LiveEvent) and keeps it in step with
 * server-side cloud functions. Initialize must run first: it stores the remote code service that
 * every *Call method uses, then fetches the server state and rebuilds all three AttackerInfo
 * slots. Locking sends the player's fighter instance ids plus an optional friend owner id. The
 * team the server returns is then rebuilt as cloned FighterInfo objects and locked under the
 * server's guid. Clearing one mode copies health back onto the player's owned fighters, while
 * ClearAttackInfo resets every mode and every owned fighter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static ZalviDor.Common.BattleContext;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.GameAPIService.RemoteCodeAPI;
using Jalrivia.Shared.GameResources;
using Jalrivia.Shared.LogAPI;
using Jalrivia.Shared.UI;
using Jalrivia.Shared.UI.Manager;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Jalrivia.GameSystem.Services;
using UnityEngine;

namespace Jalrivia.GameSystem.Services
{
    public class AttackService : BaseMonoBehaviour, IAttackService
    {
        /// <summary>
        /// Filled lazily by Instance; stays null, and the lookup is retried on the next access, if
        /// the service locator throws.
        /// </summary>
        private static AttackService instance;

        /// <summary>
        /// Set only by Initialize; every remote call in this class goes through it.
        /// </summary>
        private IRemoteCode remoteCodeService;
        private FightingService fightingService;

        /// <summary>
        /// Server reply of getAttackers; keys are FightOrigin values cast to int, and a mode
        /// missing from the dictionary has no locked team.
        /// </summary>
        public class AttackInfoBe
        {
            [JsonProperty("modes")]
            public Dictionary<int, AttackersBe> AttackModes { get; set; }
        }

        /// <summary>
        /// One mode's locked team as the server returns it; Guid becomes the AttackerInfo guid
        /// exposed by GetModeGuid.
        /// </summary>
        public class AttackersBe
        {
            [JsonProperty("guid")]
            public string Guid { get; set; }
            [JsonProperty("playerTeam")]
            public AttackTeamBe PlayerTeam { get; set; }
            [JsonProperty("friendTeam")]
            public AttackTeamBe FriendTeam { get; set; }
        }

        public class AttackTeamBe
        {
            [JsonProperty("playerId")]
            public string PlayerId { get; set; }
            [JsonProperty("attackers")]
            public List<FightingService.Fighter> Attackers { get; set; }
        }

        /// <summary>
        /// Payload sent to lockAttackers: instance ids of the player's own fighters and, at most,
        /// the owner id of one friend, or null.
        /// </summary>
        public class AttackersClient
        {
            public List<string> playerAttackers;
            public string friendId;

            public AttackersClient(List<string> playerAttackers, string friendId)
            {
                this.playerAttackers = playerAttackers;
                this.friendId = friendId;
            }
        }

        /// <summary>
        /// Any exception from the service locator is swallowed here, so callers can receive null.
        /// </summary>
        public static AttackService Instance
        {
            get
            {
                if (instance == null)
                {
                    try
                    {
                        instance = ServiceLocator.Get<AttackService>();
                    }
                    catch {}
                }

                return instance;
            }
        }

        /// <summary>
        /// Story, Challenge and LiveEvent are assigned only by SyncAttackers and ClearAttackInfo;
        /// before either has succeeded they are null.
        /// </summary>
        public AttackerInfo Story { get; private set; }
        public AttackerInfo Challenge { get; private set; }
        public AttackerInfo LiveEvent { get; private set; }

        /// <summary>
        /// The fighting service stored here supplies the catalog, the owned fighters and deck
        /// building for every later rebuild; OnSuccess/OnFail come from SyncAttackers.
        /// </summary>
        public void Initialize(FightingService fightingService, Action OnSuccess, Action<string> OnFail)
        {
            remoteCodeService = ServiceLocator.Get<IRemoteCode>();
            this.fightingService = fightingService;
            SyncAttackers(OnSuccess, OnFail);
        }

        public List<FighterInfo> GetAttackers(FightOrigin mode)
        {
            AttackerInfo attackerInfo = GetAttackerInfo(mode);
            return attackerInfo.Attackers;
        }

        /// <summary>
        /// A null list is ignored, and a locked mode keeps its team until ClearAttackers or
        /// ClearAttackInfo runs.
        /// </summary>
        public void SetAttackers(FightOrigin mode, List<FighterInfo> attackers)
        {
            AttackerInfo attackerInfo = GetAttackerInfo(mode);
            if (attackers == null || attackerInfo.Locked)
                return;

            attackerInfo.SetAttackers(attackers);
        }

        /// <summary>
        /// Sends the mode's current local team to the server, then replaces it with clones built
        /// from the server reply and locks them with the reply's guid; FormatClientToBe throws
        /// synchronously on a null team or an invalid player fighter.
        /// </summary>
        public void LockAttackers(FightOrigin mode, Action OnSuccess, Action<string> OnFail)
        {
            var attackerInfo = GetAttackerInfo(mode);
            var clientAttackers = FormatClientToBe(attackerInfo.Attackers, mode);
            LockAttackersCall(clientAttackers, mode, (lockedAttackers) =>
            {
                attackerInfo.SetAttackersAndLock(FormatBeToClient(lockedAttackers, mode), mode, fightingService.PlayerInfo.Fighters.ToList(), lockedAttackers.Guid);
                OnSuccess();
            }, OnFail);
        }

        /// <summary>
        /// Only after the server confirms does it write each attacker's health back to the matching
        /// owned fighter and then empty the mode's slot, so a failed call leaves local state
        /// untouched.
        /// </summary>
        public void ClearAttackers(FightOrigin mode, Action OnSuccess, Action<string> OnFail)
        {
            var attackerInfo = GetAttackerInfo(mode);
            ClearAttackersCall(mode, () =>
            {
                ReconcileFighters(attackerInfo.Attackers);
                attackerInfo.ClearAttackers();
                OnSuccess();
            }, OnFail);
        }

        public string GetModeGuid(FightOrigin mode)
        {
            return GetAttackerInfo(mode).Guid;
        }

        /// <summary>
        /// Checks fighters in list order and stops at the first problem, showing its dialog; an
        /// empty list passes. For [own, friend, friend] the third entry raises the friend count to
        /// 2 and fails.
        /// </summary>
        public bool AttackersReadyToLock(List<FighterInfo> fighters)
        {
            int friendFighters = 0;
            foreach (var fighter in fighters)
            {
                if (fighter == null)
                {
                    DialogModel.ShowGenericOkDialog("Missing Fighter", "You need to fill your team before the fight!", "OK", null);
                    return false;
                }
                if (!fighter.IsHealthy)
                {
                    DialogModel.ShowGenericOkDialog("KO Fighter", "You can't start an Attack with a KOed Fighter!", "OK", null);
                    return false;
                }
                if (!fighter.IsPlayerFighter && !fighter.IsFriendFighter)
                {
                    DialogModel.ShowTryAgainLaterDialog("Trying to lock a not owned fighter!");
                    return false;
                }
                if (fighter.IsLockedFighter)
                {
                    DialogModel.ShowGenericOkDialog("Already Locked", "This fighter is aleardy locked in a mode. Finish the attack first", "OK", null);
                    return false;
                }
                if (fighter.IsFriendFighter)
                {
                    friendFighters++;
                    if (friendFighters > 1)
                    {
                        DialogModel.ShowGenericOkDialog("Friend Fighters Limit!", "You can only borrow 1 Fighter!", "OK", null);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// On server success all three modes are replaced with empty AttackerInfo objects, and
        /// every owned fighter's attack info is reset before OnSuccess.
        /// </summary>
        public void ClearAttackInfo(Action OnSuccess, Action<string> OnFail)
        {
            ClearAttackInfoCall(() =>
            {
                Story = new AttackerInfo();
                Challenge = new AttackerInfo();
                LiveEvent = new AttackerInfo();

                foreach (var fighter in fightingService.PlayerInfo.Fighters)
                    fighter.ResetAttackInfo();

                OnSuccess();
            }, (string error) =>
            {
                OnFail(error);
            });
        }

        private void LockAttackersCall(AttackersClient attackers, FightOrigin mode, Action<AttackersBe> OnSuccess, Action<string> OnFail)
        {
            remoteCodeService.Execute(
                new PlayfabCloudScript.ExecuteParams("lockAttackers", new { attackers, mode = (int)mode }),
                (response) =>
                {
                    var fightingAttackers = JsonConvert.DeserializeObject<AttackersBe>(response.ToString());
                    OnSuccess(fightingAttackers);
                },
                (error) =>
                {
                    // A failed lock clears all attack info on the server and locally before the
                    // original error is reported. If that clear also fails, the original error is
                    // still reported.
                    ClearAttackInfo(() =>
                        {
                            OnFail(error.ErrorMessage);
                        }, 
                        (clearError) => { OnFail(error.ErrorMessage); } 
                    );
                },
                (error, retryCallback) =>
                {
                    DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                    return true;
                }
            );
        }

        private void ClearAttackersCall(FightOrigin mode, Action OnSuccess, Action<string> OnFail)
        {
            remoteCodeService.Execute(
                new PlayfabCloudScript.ExecuteParams("clearAttackers", new { mode = (int)mode }),
                (response) =>
                {
                    OnSuccess();
                },
                (error) =>
                {
                    OnFail(error.ErrorMessage);
                },
                (error, retryCallback) =>
                {
                    DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                    return true;
                }
            );
        }

        /// <summary>
        /// Takes no arguments; the reply is parsed as AttackInfoBe, with modes keyed by int.
        /// </summary>
        private void GetAttackersCall(Action<AttackInfoBe> OnSuccess, Action<string> OnFail)
        {
            remoteCodeService.Execute(
                new PlayfabCloudScript.ExecuteParams("getAttackers", null),
                (response) =>
                {
                    var fightingAttackers = JsonConvert.DeserializeObject<AttackInfoBe>(response.ToString());
                    OnSuccess(fightingAttackers);
                },
                (error) =>
                {
                    OnFail(error.ErrorMessage);
                },
                (error, retryCallback) =>
                {
                    DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                    return true;
                }
            );
        }

        private void ClearAttackInfoCall(Action OnSuccess, Action<string> OnFail)
        {
            remoteCodeService.Execute(
                new PlayfabCloudScript.ExecuteParams("clearAttackInfo", null),
                (response) =>
                {
                    OnSuccess();
                },
                (error) =>
                {
                    OnFail(error.ErrorMessage);
                },
                (error, retryCallback) =>
                {
                    DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                    return true;
                }
            );
        }

        /// <summary>
        /// Splits the team by owner: "LocalFighter" marks the player's own fighters, sent by
        /// inventory instance id; any other owner counts as the single friend fighter, sent only as
        /// that owner's id. A null list throws, and an empty list yields no ids and a null friend.
        /// </summary>
        private AttackersClient FormatClientToBe(List<FighterInfo> attackers, FightOrigin mode)
        {
            var playerAttackers = new List<string>();
            string friendOwnerId = null;

            if (attackers == null)
                throw new Exception("Cannot lock team with empty attackers!");

            foreach (var attacker in attackers)
            {
                if (attacker.OwnerId == "LocalFighter")
                {
                    // A KO or non-player fighter triggers a server-wide clear, which is not
                    // awaited, and then this throws, so the lock request is never sent.
                    if (!attacker.IsHealthy || !attacker.IsPlayerFighter)
                    {
                        ClearAttackInfo(() => {}, (error) => {});
                        throw new Exception("[Attackers] Something has wrong! We got to a point with KO fighter or we are not about to lock a Player Fighter!");
                    }

                    playerAttackers.Add(attacker.InventoryItem.InstanceId);
                }
                else
                {
                    // A second entry not owned by "LocalFighter" throws before any request is
                    // made.
                    if (friendOwnerId != null)
                        throw new Exception("We're trying to lock more than 1 friend fighter!");

                    friendOwnerId = attacker.OwnerId;
                }
            }

            return new AttackersClient(playerAttackers, friendOwnerId);
        }

        /// <summary>
        /// Player attackers come back with owner "LocalFighter", so a later FormatClientToBe treats
        /// them as the player's own. Only the first friend attacker is used, and First throws if a
        /// present FriendTeam has no attackers.
        /// </summary>
        private List<FighterInfo> FormatBeToClient(AttackersBe attackersBe, FightOrigin mode)
        {
            var attackers = new List<FighterInfo>();

            foreach (var attacker in attackersBe.PlayerTeam.Attackers)
                attackers.Add(CreateAttacker(attacker, "LocalFighter", mode));

            if (attackersBe.FriendTeam != null)
                attackers.Add(CreateAttacker(attackersBe.FriendTeam.Attackers.First(), attackersBe.FriendTeam.PlayerId, mode));

            return attackers;
        }

        private void SetAttackerInfo(FightOrigin mode, AttackerInfo attackerInfo)
        {
            switch (mode)
            {
                case FightOrigin.Story:
                    Story = attackerInfo;
                    break;
                case FightOrigin.DojoChallenge:
                    Challenge = attackerInfo;
                    break;
                case FightOrigin.LiveEvent:
                    LiveEvent = attackerInfo;
                    break;
                default:
                    throw new Exception("Invalid Fight Mode!");
            }
        }

        /// <summary>
        /// Maps a fight origin to its slot, with DojoChallenge stored in Challenge; any other
        /// origin throws.
        /// </summary>
        private AttackerInfo GetAttackerInfo(FightOrigin mode)
        {
            switch (mode)
            {
                case FightOrigin.Story:
                    return Story;
                case FightOrigin.DojoChallenge:
                    return Challenge;
                case FightOrigin.LiveEvent:
                    return LiveEvent;
                default:
                    throw new Exception("Invalid Fight Mode!");
            }
        }

        /// <summary>
        /// Reads fighters through FightingService.Instance rather than the stored field. Attackers
        /// whose instance id matches no owned fighter are skipped.
        /// </summary>
        private void ReconcileFighters(List<FighterInfo> attackers)
        {
            var fighters = FightingService.Instance.PlayerInfo.Fighters;

            if (attackers == null)
                return;

            foreach (var attacker in attackers)
            {
                if (!attacker.IsAttacker)
                {
                    D.Error("Why are we reconciling non attackers?!");
                    continue;
                }

                var fighterInterno = fighters.FirstOrDefault(f => f.InventoryItem.InstanceId == attacker.InstanceId);

                if (fighterInterno != null)
                {
                    fighterInterno.ResetAttackInfo();
                    // Copies the attacker's current and max HP back, so damage taken while locked
                    // stays on the owned fighter.
                    fighterInterno.ApplyHealth(attacker.FighterHPCurrent, attacker.FighterHPMax);
                }
            }
        }

        /// <summary>
        /// Success replaces all three slots with fresh objects, then locks only the modes present
        /// in the reply; absent modes stay empty and unlocked. On fetch failure it runs
        /// ClearAttackInfo with the same callbacks, so Initialize can still reach OnSuccess with
        /// every mode reset.
        /// </summary>
        private void SyncAttackers(Action OnSuccess, Action<string> OnFail)
        {
            GetAttackersCall((AttackInfoBe attackInfo) => {
                // Thrown inside the success callback, before any slot is replaced.
                if (attackInfo.AttackModes == null)
                    throw new Exception("[Attackers] Why is backend sending empty AttackInfo?");

                Story = new AttackerInfo();
                Challenge = new AttackerInfo();
                LiveEvent = new AttackerInfo();
                // One snapshot of the owned fighters is shared by all three modes'
                // SetAttackersAndLock calls.
                var fighters = fightingService.PlayerInfo.Fighters.ToList();

                if (attackInfo.AttackModes.ContainsKey((int)FightOrigin.Story))
                {
                    FightOrigin mode = FightOrigin.Story;
                    var attackersBe = attackInfo.AttackModes[(int)mode];

                    Story.SetAttackersAndLock(FormatBeToClient(attackersBe, mode), 
                        mode, 
                        fighters, 
                        attackersBe.Guid);
                }

                if (attackInfo.AttackModes.ContainsKey((int)FightOrigin.DojoChallenge))
                {
                    FightOrigin mode = FightOrigin.DojoChallenge;
                    var attackersBe = attackInfo.AttackModes[(int)mode];

                    Challenge.SetAttackersAndLock(FormatBeToClient(attackersBe, mode),
                        mode,
                        fighters,
                        attackersBe.Guid);
                }

                if (attackInfo.AttackModes.ContainsKey((int)FightOrigin.LiveEvent))
                {
                    FightOrigin mode = FightOrigin.LiveEvent;
                    var attackersBe = attackInfo.AttackModes[(int)mode];

                    LiveEvent.SetAttackersAndLock(FormatBeToClient(attackersBe, mode),
                        mode,
                        fighters,
                        attackersBe.Guid);
                }

                OnSuccess();
            }, (string error) => { ClearAttackInfo(OnSuccess, OnFail); });
        }

        /// <summary>
        /// Builds a clone of the described fighter from the player's catalog. HP is taken from the
        /// server's current health and cached max, then the mode is stamped, and progression,
        /// optional mastery and each deck are applied in that order after SetupClone.
        /// </summary>
        private FighterInfo CreateAttacker(FightingService.Fighter attacker, string ownerId, FightOrigin mode)
        {
            var catalog = fightingService.PlayerInfo.Catalog;

            var newAttacker = FighterInfo.CreateAttacker(catalog, attacker.FighterProductId, ownerId, attacker.FighterInstanceId);
            newAttacker.ApplyHealth(attacker.CharacterInfo.Health.HP, attacker.CharacterInfo.CachedInfo.MaxHP);
            newAttacker.AttackMode = mode;
            newAttacker.SetupClone();

            FighterProgressionService.SetProgressFromCharacterInfo(newAttacker, attacker.CharacterInfo);

            var mastery = attacker.MasteryInfo;
            if (mastery != null)
                newAttacker.BuildMasteryInfos(mastery.MasteryIds, mastery.Guid);

            attacker.Decks.ForEach(deck =>
            {
                fightingService.BuildDeck(newAttacker, deck);
            });

            return newAttacker;
        }
    }
}
