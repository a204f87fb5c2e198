/*
 * Manages the player's friend list, suggested friends and purchasable friend slots. It talks to
 * the backend through cloud script calls on the remote code service and, for slot purchases,
 * through FightingService. Public methods check their local caches first and then chain the
 * protected *Call helpers, whose JSON results become Friend objects built against the player's
 * catalog. The friends cache, the suggestions cache and the open-slot counter are shared state:
 * adding or removing a friend refetches the list, drops the suggestions and moves the slot count,
 * and StoryService clears the friend cache after clearing attackers. Initialize must run before
 * any other call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.Analytics;
using Jalrivia.GameSystem.Arbitration;
using Jalrivia.MSV.AttackingSystem;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.CodeUtilities;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.GameAPIService.Common;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.RemoteCodeAPI;
using static Jalrivia.Shared.GameAPIService.RemoteCodeAPI.PlayfabCloudScript;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.Logging;
using Jalrivia.Shared.Common;
using Jalrivia.Shared.Utilities;
using ZalviDor.Common;
using Newtonsoft.Json;

namespace Jalrivia.GameSystem.Services
{
    public class SocialService : BaseMonoBehaviour, ISocialService
    {
        private static SocialService instance;

        /// <summary>
        /// Resolved lazily from the ServiceLocator. Any exception from the lookup is swallowed, so
        /// this returns null and tries the lookup again on the next access.
        /// </summary>
        public static SocialService Instance
        {
            get
            {
                if (instance == null)
                {
                    try
                    {
                        instance = ServiceLocator.Get<SocialService>();
                    }
                    catch { }
                }

                return instance;
            }
        }

        /// <summary>
        /// Product id used both to find the slot offer among the player's offers and to find the
        /// slot item in the player's inventory.
        /// </summary>
        public const string FRIEND_SLOT = "FRIEND-1000";
        /// <summary>
        /// Cap checked against the cached friend count in AddFriend, and against friends plus open
        /// slots in BuyFriendSlot.
        /// </summary>
        public const int MAX_FRIENDS = 5;

        private FightingService fightingService;
        private IRemoteCode remoteCodeService;
        /// <summary>
        /// -1 means not yet read from inventory; GetAvailableFriendSlot fills it in. Add, remove
        /// and buy then adjust it locally instead of reading the inventory again.
        /// </summary>
        private int availableSlots;
        /// <summary>
        /// Stays null until the first successful fetch; a null value makes GetFriends go to the
        /// backend.
        /// </summary>
        private List<Friend> friendsCached;
        private List<Friend> suggestedFriendsCached;
        private WalletInfo wallet;

        /// <summary>
        /// Resets the slot count to -1 so it is read from inventory again the next time it is
        /// needed.
        /// </summary>
        public void Initialize(FightingService fightingService)
        {
            this.fightingService = fightingService;
            this.remoteCodeService = ServiceLocator.Get<IRemoteCode>();
            this.wallet = UserAccountService.Instance.Wallet;
            this.availableSlots = -1;
        }

        /// <summary>
        /// The first call fetches the list and stores it. Later calls hand back the same list
        /// instance synchronously until InvalidateCachedFriends clears it or AddFriend/RemoveFriend
        /// replaces it. A failed fetch leaves the cache null, so the next call tries again.
        /// </summary>
        public void GetFriends(Action<List<Friend>> OnSuccess, Action<string> OnFail)
        {
            if (friendsCached == null)
            {
                GetFriendsCall((friends) =>
                {
                    friendsCached = friends;
                    OnSuccess.Invoke(friendsCached);
                }, OnFail);
            }
            else
            {
                OnSuccess.Invoke(friendsCached);
            }
        }

        /// <summary>
        /// Works like GetFriends, but for the suggestion list. AddFriend, RemoveFriend and
        /// AddSuggestedFriend null this cache so the next call fetches fresh suggestions.
        /// </summary>
        public void GetSuggestedFriends(Action<List<Friend>> OnSuccess, Action<string> OnFail)
        {
            if (suggestedFriendsCached == null)
            {
                GetSuggestedFriendsCall((suggestedFriends) =>
                {
                    suggestedFriendsCached = suggestedFriends;
                    OnSuccess.Invoke(suggestedFriends);
                }, OnFail);
            }
            else
            {
                OnSuccess.Invoke(suggestedFriendsCached);
            }
        }

        /// <summary>
        /// Reports false without calling the server when the cached list is already at MAX_FRIENDS
        /// or the slot count is exactly 0; the unloaded value -1 does not block. It reads
        /// friendsCached, so the friend list is expected to be loaded through GetFriends first.
        /// </summary>
        public void AddFriend(string playerId, Action<bool> OnSuccess, Action<string> OnFail)
        {
            if (friendsCached.Count >= MAX_FRIENDS || availableSlots == 0)
            {
                OnSuccess.Invoke(false);
                return;
            }

            AddFriendCall(playerId, () =>
            {
                GetFriendsCall((friends) =>
                {
                    friendsCached = friends;
                    suggestedFriendsCached = null;
                    // Example: an inventory slot count of 3 gives 2 open slots; after one add this
                    // becomes 2 - 1 = 1. The analytics flag below is true once no slots remain.
                    availableSlots = GetAvailableFriendSlot() - 1;

                    ClydeEventBuilder.SocialSendEventCLYDE(
                        friendsCached.Count,
                        availableSlots <= 0,
                        "followed",
                        playerId,
                        "FriendsView",
                        "pSocialPanel"
                    );

                    OnSuccess.Invoke(true);
                }, OnFail);
            }, OnFail);
        }

        /// <summary>
        /// Mirrors AddFriend. After the server removes the friend, it refetches the list and frees
        /// one slot (open slots + 1). Nothing is checked locally before the call.
        /// </summary>
        public void RemoveFriend(string friendId, Action OnSuccess, Action<string> OnFail)
        {
            RemoveFriendCall(friendId, () =>
            {
                GetFriendsCall((friends) =>
                {
                    friendsCached = friends;
                    suggestedFriendsCached = null;
                    availableSlots = GetAvailableFriendSlot() + 1;

                    ClydeEventBuilder.SocialSendEventCLYDE(
                        friendsCached.Count,
                        availableSlots <= 0,
                        "unfollowed",
                        friendId,
                        "FriendsView",
                        "pSocialPanel"
                    );

                    OnSuccess.Invoke();
                }, OnFail);
            }, OnFail);
        }

        /// <summary>
        /// Fire-and-forget. On success it only drops the suggestion cache; on failure it only logs
        /// the error, and no callback reaches the caller.
        /// </summary>
        public void AddSuggestedFriend(string playerId)
        {
            AddSuggestedFriendCall(playerId, () =>
            {
                suggestedFriendsCached = null;
            }, (error) =>
            {
                D.Error($"[Social] Failed to AddSuggestedFriend! Error: {error}");
            });
        }

        /// <summary>
        /// Buys one extra friend slot through the FRIEND_SLOT offer, paid with hard currency
        /// ("HC").
        /// </summary>
        public void BuyFriendSlot(Action<bool> OnSuccess, Action<string> OnFail)
        {
            var offers = fightingService.PlayerInfo.Offers;
            var offer = offers.FirstOrDefault(o => o.Product.ProductId == FRIEND_SLOT);

            // Example: a wallet of 40 against a price of 50 is rejected. With 2 open slots and 3
            // friends, 2 + 3 = 5 reaches MAX_FRIENDS and is also rejected.
            if (wallet.HardCurrency < offer.Pricepoints["HC"]
                || availableSlots + friendsCached.Count >= MAX_FRIENDS)
            {
                OnSuccess.Invoke(false);
                return;
            }

            BuyFriendSlotCall(
                offer,
                () =>
                {
                    // Counts the new slot locally; the inventory is not read again.
                    availableSlots++;
                    OnSuccess.Invoke(true);
                },
                OnFail
            );
        }

        /// <summary>
        /// Reads the inventory only while the count is -1, then serves the stored value. The stored
        /// item count minus one gives the open slots: a count of 3 gives 2, and no item gives 0.
        /// </summary>
        public int GetAvailableFriendSlot()
        {
            if (availableSlots == -1)
            {
                var slots = fightingService.PlayerInfo.Inventory.Value.FindByProductId<SlotInventoryItem>(FRIEND_SLOT);
                availableSlots = slots.Count <= 0 ? 0 : (int)slots.First().Count - 1;
            }

            return availableSlots;
        }

        /// <summary>
        /// A cooldown end equal to the current UTC time counts as available. The filter is the
        /// exact complement of OnCooldownFriends, and both reuse the cached list through
        /// GetFriends.
        /// </summary>
        public void AvailableToBorrow(Action<List<Friend>> OnSuccess, Action<string> OnFail)
        {
            GetFriends((friends) =>
            {
                var available = new List<Friend>();

                foreach ( var friend in friends )
                {
                    if (friend.coolDownEnd <= DateTime.UtcNow)
                    {
                        available.Add(friend);
                    }
                }

                OnSuccess.Invoke(available);
            }, OnFail);
        }

        public void OnCooldownFriends(Action<List<Friend>> OnSuccess, Action<string> OnFail)
        {
            GetFriends((friends) =>
            {
                var onCooldown = new List<Friend>();

                foreach ( var friend in friends )
                {
                    if (friend.coolDownEnd > DateTime.UtcNow)
                    {
                        onCooldown.Add(friend);
                    }
                }

                OnSuccess.Invoke(onCooldown);
            }, OnFail);
        }

        /// <summary>
        /// Checks only the first attacker flagged as a friend fighter. With none it reports true
        /// right away. Otherwise it reports false when a friend still on cooldown has a fighter
        /// with the same OwnerId.
        /// </summary>
        public void FriendReadyToLock(List<FighterInfo> attackers, Action<bool> OnSuccess, Action<string> OnFail)
        {
            var friendFighter = attackers.Find(( attacker ) => attacker.IsFriendFighter);
            if (friendFighter == null)
            {
                OnSuccess.Invoke(true);
            }
            else
            {
                OnCooldownFriends(( friendsOnCooldown ) =>
                {
                    OnSuccess.Invoke(!friendsOnCooldown.Any(( x ) => x.fighter.OwnerId == friendFighter.OwnerId));
                }, OnFail);
            }
        }

        public void InvalidateCachedFriends()
        {
            friendsCached = null;
        }

        /// <summary>
        /// Runs the "getFriendsList" cloud script and deserializes the response text into
        /// BackendFriend records. These become friends (isFriend true). The retry handler shows a
        /// try-again dialog wired to the service's retry callback and returns true. The other *Call
        /// helpers follow the same pattern.
        /// </summary>
        protected void GetFriendsCall(Action<List<Friend>> OnSuccess, Action<string> OnFail)
        {
            remoteCodeService.Execute(
                new ExecuteParams("getFriendsList"),
                ( response) =>
                {
                    var backendFriends = JsonConvert.DeserializeObject<List<BackendFriend>> (response.ToString());
                    OnSuccess.Invoke(ConvertToFriends(backendFriends, true));
                },
                ( error ) => OnFail.Invoke(error.ErrorMessage),
                ( error, retryCallback ) =>
                {
                    DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                    return true;
                }
            );
        }

        /// <summary>
        /// Same as GetFriendsCall, but the records come from "getSuggestedFriendsList" and are
        /// marked as not friends.
        /// </summary>
        protected void GetSuggestedFriendsCall(Action<List<Friend>> OnSuccess, Action<string> OnFail)
        {
            remoteCodeService.Execute(
                new ExecuteParams("getSuggestedFriendsList"),
                ( response ) =>
                {
                    var backendFriends = JsonConvert.DeserializeObject<List<BackendFriend>> (response.ToString());
                    OnSuccess.Invoke(ConvertToFriends(backendFriends, false));
                },
                ( error ) => OnFail.Invoke(error.ErrorMessage),
                ( error, retryCallback ) =>
                {
                    DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                    return true;
                }
            );
        }

        /// <summary>
        /// The anonymous object sends one property, friendId, as the script argument. The script
        /// result is ignored.
        /// </summary>
        protected void AddFriendCall(string friendId, Action OnSuccess, Action<string> OnFail)
        {
            remoteCodeService.Execute(
                new ExecuteParams("addFriend", new
                {
                    friendId
                }),
                ( result ) => OnSuccess.Invoke(),
                ( error ) => OnFail.Invoke(error.ErrorMessage),
                ( error, retryCallback ) =>
                {
                    DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                    return true;
                }
            );
        }

        protected void RemoveFriendCall(string friendId, Action OnSuccess, Action<string> OnFail)
        {
            remoteCodeService.Execute(
                new ExecuteParams("removeFriend", new
                {
                    friendId
                }),
                ( response ) => OnSuccess.Invoke(),
                ( error ) => OnFail.Invoke(error.ErrorMessage),
                ( error, retryCallback ) =>
                {
                    DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                    return true;
                }
            );
        }

        protected void AddSuggestedFriendCall(string friendId, Action OnSuccess, Action<string> OnFail)
        {
            remoteCodeService.Execute(
                new ExecuteParams("addSuggestedFriend", new
                {
                    friendId
                }),
                ( response ) => OnSuccess.Invoke(),
                ( error ) => OnFail.Invoke(error.ErrorMessage),
                ( error, retryCallback ) =>
                {
                    DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                    return true;
                }
            );
        }

        /// <summary>
        /// Buys the offer with hard currency through FightingService. A grant list with no entries
        /// is reported as a failure, so only a purchase that granted something counts.
        /// </summary>
        protected void BuyFriendSlotCall(Offer keyOffer, Action OnSuccess, Action<string> OnFail)
        {
            fightingService.PurchaseOffer(
                keyOffer,
                "HC",
                RewardInfo.RewardOrigin.None,
                true,
                ( List<GrantResponse> result ) =>
                {
                    if (result.Count > 0)
                    {
                        OnSuccess.Invoke();
                    }
                    else
                    {
                        OnFail.Invoke("[PurchaseOffer] Failed to make the purchase!");
                    }
                },
                OnFail,
                "purchase"
            );
        }

        /// <summary>
        /// Builds every Friend from the player's catalog, in backend order, and tags each with the
        /// given isFriend flag.
        /// </summary>
        protected List<Friend> ConvertToFriends(List<BackendFriend> backendFriends, bool isFriend)
        {
            var friends = new List<Friend>();
            foreach (var backendFriend in backendFriends)
            {
                friends.Add(new Friend(fightingService.PlayerInfo.Catalog, backendFriend, isFriend));
            }

            return friends;
        }

        /// <summary>
        /// JSON shape of one backend friend or suggestion entry. coolDownEnd is a Unix time in
        /// milliseconds.
        /// </summary>
        public class BackendFriend
        {
            [JsonProperty("playerId")]
            public string playerId { get; set; }
            [JsonProperty("name")]
            public string name { get; set; }
            [JsonProperty("level")]
            public int level { get; set; }
            [JsonProperty("coolDownEnd")]
            public long coolDownEnd { get; set; }
            [JsonProperty("fighter")]
            public FightingService.Fighter fighter { get; set; }
        }

        /// <summary>
        /// Client-side friend record. isFriend tells an actual friend apart from a suggestion. All
        /// properties are set once in the constructor.
        /// </summary>
        public class Friend
        {
            public Friend(ICatalog catalog, BackendFriend backendFriend, bool isFriend)
            {
                playerId = backendFriend.playerId;
                name = backendFriend.name;
                level = backendFriend.level;
                // Turns the backend millisecond timestamp into a DateTime, so the cooldown filters
                // can compare it with DateTime.UtcNow.
                coolDownEnd = DateTimeHelper.UnixTimeMillToDateTime(backendFriend.coolDownEnd);
                // The friend's fighter is rebuilt from the catalog using the backend product and
                // instance ids, and it is tied to this friend's player id.
                fighter = FighterInfo.CreateFriendFighter(
                    catalog,
                    backendFriend.fighter.FighterProductId,
                    playerId,
                    backendFriend.fighter.FighterInstanceId
                );
                this.isFriend = isFriend;
            }

            public string playerId { get; private set; }
            public string name { get; private set; }
            public int level { get; private set; }
            public DateTime coolDownEnd { get; private set; }
            public FighterInfo fighter { get; private set; }
            public bool isFriend { get; private set; }
        }
    }
}
