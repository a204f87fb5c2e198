 /*
  * Keeps a player's game state in step with a remote backend. At start-up it runs one chain of
  * callbacks that loads the catalog, offers, inventory, fighters, dojo and story data. Later it
  * handles match arbitration, purchases, chest, slot and pack unlocking, fragment exchange and
  * achievement claims. Most of these share one path: a remote call grants items, RunPostPurchase
  * passes them through a "postPurchase" call, and UpdateInventoryFromGrantResponse reloads the
  * inventory, updates the account and broadcasts the rewards. Every result is written into the
  * single PlayerInfo that Initialize creates, so Initialize must run first.
  */
 using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.Arbitration;
using Jalrivia.GameSystem.Attack;
using Jalrivia.GameSystem.Story;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.GameAPIService.InventoryAPI;
using Jalrivia.Shared.GameAPIService.RemoteCodeAPI;
using static Jalrivia.Shared.GameAPIService.RemoteCodeAPI.PlayfabCloudScript;
using Jalrivia.Shared.GameAPIService.RemoteStorageAPI;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.TaskEngine;
using Jalrivia.Shared.Utilities;
using ZalviDor.Common;
using Newtonsoft.Json;
using UnityEngine;
using Jalrivia.GameSystem.Analytics;

namespace Jalrivia.GameSystem.Services
{
    /// <summary>
    /// Derives from BaseMonoBehaviour so it can run the data-wiping coroutines with StartCoroutine.
    /// It also hands its own Instance to AttackService during start-up.
    /// </summary>
    public class FightingService : BaseMonoBehaviour
    {
        /// <summary>
        /// Initialize fills these from the ServiceLocator or from the other services' Instance
        /// properties. Every backend call in this class reads them, so none is usable before
        /// Initialize has run.
        /// </summary>
        private IRemoteStorage remoteStorage;
        private IRemoteCode remoteCodeService;
        private IInventoryAPI inventoryService;
        private IStoreAPI storeService;
        private IInAppPurchaseAPI iapService;
        private StoryService storyService;
        private DojoService dojoService;
        private LiveEventsService liveEventsService;
        private DeckService deckService;
        private AchievementService achievementService;
        private UserAccountService accountService;

        /// <summary>
        /// Holds the result of the lookup in Instance once that lookup has found a registered
        /// service.
        /// </summary>
        private static FightingService instance;
        /// <summary>
        /// Set by Initialize. When true, the account and inventory chain is skipped, and
        /// InitializeFighters does not treat an empty fighter list as fatal.
        /// </summary>
        private bool minimalInitialization;

        /// <summary>
        /// Asks the ServiceLocator for the service the first time it is read and caches it. While
        /// no FightingService is registered it returns null and repeats the lookup on every read.
        /// </summary>
        public static FightingService Instance
        {
            get
            {
                if (instance == null)
                    instance = ServiceLocator.Has<FightingService>() ? ServiceLocator.Get<FightingService>() : null;

                return instance;
            }
        }
        /// <summary>
        /// The shared model that all load and grant handlers write into. Initialize replaces it
        /// with a new object, so a reference taken before a second Initialize still points at the
        /// old one.
        /// </summary>
        public PlayerInfo PlayerInfo { get; private set; }

        /// <summary>
        /// The story service gets PlayerInfo, the dojo service gets the remote-code service and
        /// AttackService, and the deck service gets remote code and storage. These happen before
        /// the mode check, so all of them run in both modes.
        /// </summary>
        public void Initialize(bool minimalInit)
        {
            minimalInitialization = minimalInit;
            PlayerInfo = new PlayerInfo();
            remoteStorage = ServiceLocator.Get<IRemoteStorage>();
            remoteCodeService = ServiceLocator.Get<IRemoteCode>();
            inventoryService = ServiceLocator.Get<IInventoryAPI>();
            storeService = ServiceLocator.Get<IStoreAPI>();
            iapService = ServiceLocator.Get<IInAppPurchaseAPI>();
            storyService = StoryService.Instance;
            storyService.Initialize(PlayerInfo);
            dojoService = DojoService.Instance;
            dojoService.Initialize(remoteCodeService, AttackService.Instance);
            liveEventsService = LiveEventsService.Instance;
            liveEventsService.Initialize();
            deckService = DeckService.Instance;
            deckService.Initialize(remoteCodeService, remoteStorage);
            achievementService = AchievementService.Instance;
            accountService = UserAccountService.Instance;

            // A full start runs the account chain, and PlayerDataInitializationComplete becomes
            // true only at the end of InitializeFighters. In minimal mode the flag is set here at
            // once, with no catalog, offers, inventory or fighters loaded.
            if (!minimalInitialization)
            {
                achievementService.Initialize();
                UserAccountInitialization();
            }
            else
            { PlayerInfo.PlayerDataInitializationComplete.Value = true; }

        }

        /// <summary>
        /// The broadcast runs for every match type. For a Tutorial match nothing else happens:
        /// there is no backend call, and neither OnSuccess nor OnFail is invoked. For any other
        /// match the attacker's health is arbitrated first, then the rewards.
        /// </summary>
        public void PublishMatchResults(BattleResults results, System.Action OnSuccess, System.Action<string> OnFail)
        {
            Messenger.Broadcast("MatchResultsPublishedMsg", results.Context, results);
            if (results.Context.BattleType != BattleContext.FightType.Tutorial)
            {
                ArbitrateAttacker(results, (savedHP, timeStamp, isKnockedOut) =>
                {
                    // Stores the backend's saved HP, timestamp and knock-out flag as the
                    // persistent health of fighter slot 0, the same slot ArbitrateAttacker read
                    // from. Reward arbitration starts only after this.
                    results.Context.SetPersistentHealth(0, savedHP, timeStamp, isKnockedOut);
                    ArbitrateMatchResults(results, OnSuccess, OnFail);
                }, OnFail);
            }
        }

        /// <summary>
        /// Sends the match to the backend through Arbitrate. It then applies the returned grants to
        /// the inventory with origin MatchResult, and calls OnSuccess once that refresh has
        /// finished.
        /// </summary>
        public void ArbitrateMatchResults(BattleResults results, System.Action OnSuccess, System.Action<string> OnFail)
        {
            Arbitrate(results, (grantedRewards) =>
            {
                // Live-event matches resync the live events before the inventory refresh starts.
                // Other origins go straight to the refresh.
                if (results.Context.Origin == BattleContext.ContextOrigin.LiveEvent)
                {
                    LiveEventsService.Instance.SyncLiveEvents();
                }
                UpdateInventoryFromGrantResponse(grantedRewards, RewardInfo.RewardOrigin.MatchResult, (result) => OnSuccess(), OnFail); ;
            }, OnFail);
        }
        
        /// <summary>
        /// Opens a timed chest by buying its key. First GetChestKey asks the backend which product
        /// unlocks this chest. Then the offer with that product ID is bought in "HC" currency
        /// without an inventory refresh. Finally the first granted item's instance ID is used as
        /// the key in OpenChest, which does the single inventory refresh.
        /// </summary>
        public void UnlockTimedChest(TimeLockedContainerInventoryItem container, System.Action OnSuccess, System.Action<string> OnFail)
        {
            GetChestKey(container.InstanceId, productId =>
            {
                Offer offer = PlayerInfo.Offers.FirstOrDefault(o => o.Product.ProductId == productId);
                PurchaseOffer(offer, "HC", RewardInfo.RewardOrigin.Container, false, result =>
                {
                    // If the purchase grants nothing, the chest is not opened and OnFail gets a
                    // fixed message. If it grants more than one item, only the first is used as
                    // the key.
                    if (result.Count > 0)
                    { OpenChest(container.InstanceId, result[0].ItemInstanceId, container.ProductId, OnSuccess, OnFail); }
                    else
                    { OnFail("Wrong number of keys granted"); }
                }, OnFail, "purchase");
            }, OnFail);
        }

        /// <summary>
        /// Same as UnlockTimedChest, but with a key the player already owns, so no purchase is made
        /// and only OpenChest runs.
        /// </summary>
        public void UnlockTimedChestWithKey(TimeLockedContainerInventoryItem container, KeyContainerInventoryItem keyContainer, System.Action OnSuccess, System.Action<string> OnFail)
        {
            OpenChest(container.InstanceId, keyContainer.InstanceId, container.ProductId, OnSuccess, OnFail);
        }

        /// <summary>
        /// Buys the offer whose product ID matches the slot's, paying in "HC" currency, and skips
        /// the purchase's own inventory step. After at least one grant it reloads the whole
        /// inventory, broadcasts vault and store refreshes, then updates the account. OnSuccess
        /// fires only after the account update.
        /// </summary>
        public void UnlockSlot(SlotInventoryItem slot, System.Action OnSuccess, System.Action<string> OnFail)
        {
            Offer offer = PlayerInfo.Offers.FirstOrDefault(o => o.Product.ProductId == slot.ProductId);
            PurchaseOffer(offer, "HC", RewardInfo.RewardOrigin.Container, false, result =>
            {
                if (result.Count > 0)
                {
                    UpdateInventory(() =>
                    {
                        Messenger.Broadcast("VaultSlotRefreshMsg");
                        Messenger.Broadcast("StorePackRefreshMsg");
                        accountService.UpdateAccount(OnSuccess, OnFail);
                    }, OnFail);
                }
                else
                { D.Error("No slot granted"); }
            }, OnFail, "purchase");
        }

        /// <summary>
        /// Opens an owned pack container on the backend. It runs the returned grants through
        /// RunPostPurchase with source "pack", then refreshes the inventory tagged with the pack's
        /// product ID. The store pack view is told to refresh before OnSuccess.
        /// </summary>
        public void UnlockPack(PackContainerInventoryItem pack, System.Action OnSuccess, System.Action<string> OnFail)
        {
            inventoryService.OpenContainer(pack.InstanceId, grantReponses =>
            {
                RunPostPurchase(grantReponses, postResult =>
                {
                    UpdateInventoryFromGrantResponse(postResult, RewardInfo.RewardOrigin.Container, (list) =>
                    {
                        Messenger.Broadcast("StorePackRefreshMsg");
                        OnSuccess();
                    }, OnFail, pack.ProductId);
                }, OnFail, "pack");
            }, error =>
            {
                OnFail(error.ErrorMessage);
            }, (error, retryCallback) =>
            {
                // A retryable error puts the retry callback in a try-again dialog instead of
                // failing. The same pattern appears in every backend call below.
                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true;
            });
        }

        /// <summary>
        /// Reloads the full inventory into PlayerInfo through PlayerInventoryRetrieved, without any
        /// account update or reward broadcast. OnSuccess may be null. OnFail is called directly if
        /// the fetch fails.
        /// </summary>
        public void UpdateInventory(System.Action OnSuccess, System.Action<string> OnFail)
        {
            inventoryService.GetPlayerInventory(inventory =>
            {
                PlayerInventoryRetrieved(inventory);
                if (OnSuccess != null)
                {
                    OnSuccess();
                }
            }, error =>
            {
                OnFail(error.ErrorMessage);
            }, (error, retryCallback) =>
            {

                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true;
            });
        }

        /// <summary>
        /// Makes no network call. It only rebuilds the consumables in PlayerInfo from the inventory
        /// that is already cached.
        /// </summary>
        public void RefreshInventory()
        {
            InitializeConsumables();
        }

        /// <summary>
        /// The shared last step after items are granted. It fetches the player's inventory, waits
        /// for the account update, and only then applies the inventory. It then invalidates
        /// affected fighters, broadcasts ModeRewardsPublishedMsg with the origin and optional
        /// product ID, and passes the same grant list to OnSuccess.
        /// </summary>
        public void UpdateInventoryFromGrantResponse(System.Collections.Generic.List<GrantResponse> response, RewardInfo.RewardOrigin origin,
            System.Action<System.Collections.Generic.List<GrantResponse>> OnSuccess, System.Action<string> OnFail, string productId = null)
        {
            inventoryService.GetPlayerInventory(inventory =>
            {
                // The fetched inventory is held until UpdateAccount succeeds, so the inventory,
                // fighter invalidation and reward message all land together. If the account update
                // fails, the new inventory is never applied.
                accountService.UpdateAccount(() =>
                {
                    PlayerInventoryRetrieved(inventory);
                    // Fighters whose items appear in this grant are invalidated.
                    // RetrieveFighterWazaAndMasteries then reloads them from the backend when next
                    // asked, instead of using the cached copy.
                    PlayerInfo.InvalidateFighterInventoriesBasedOnGrant(response);
                    ResultsPublished(response, origin, productId);
                    OnSuccess(response);
                }, OnFail);
            }, error =>
            {
                OnFail(error.ErrorMessage);
            }, (error, retryCallback) =>
            {

                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true;
            });
        }

        /// <summary>
        /// Refreshes one fighter in two steps: decks first, then its own inventory and masteries.
        /// Both steps skip the backend when the fighter's data is already current, unless
        /// forceUpdate is set for the second. The same FighterInfo object, updated in place, is
        /// passed to OnSuccess.
        /// </summary>
        public void UpdateFighterFromBackend(FighterInfo fighter, System.Action<FighterInfo> OnSuccess, System.Action<string> OnFail, bool forceUpdate = false)
        {
            RetrieveFighterDecks(fighter, () =>
            {
                RetrieveFighterWazaAndMasteries(fighter, () =>
                {
                    OnSuccess(fighter);
                }, OnFail, forceUpdate);
            }, OnFail);
        }

        /// <summary>
        /// Sends the IDs to the named remote function in groups of batchCount. It waits for each
        /// reply before building the next group, so only one request is in flight at a time.
        /// </summary>
        IEnumerator RevokeItemsInBatch(string apiCall, System.Collections.Generic.List<string> itemIds)
        {
            var processedCount = 0;
            var batchCount = 10;
            // For example, 25 IDs give 25 / 10 + 1 = 3 requests, holding 10, 10 and 5 IDs.
            var numRequests = itemIds.Count / batchCount + 1;
            var batch = new System.Collections.Generic.List<string>();
            for (int r = 0; r < numRequests; ++r)
            {
                for (int i = 0; i < batchCount; ++i)
                {
                    var index = r * batchCount + i;
                    if (index < itemIds.Count)
                    {
                        var instanceId = itemIds[index];
                        D.Log(string.Format("Removing {0}", instanceId));
                        batch.Add(instanceId);
                    }
                }
                // Execute request here
                var gotResponse = false;
                // Both the success and the error callback set the flag, so a failed batch does not
                // stop the loop. The next batch is still sent.
                remoteCodeService.Execute(new ExecuteParams(apiCall, new { instanceIds = batch }), response => gotResponse = true, error => gotResponse = true);

                // Yields one frame at a time until the reply arrives. With no reply at all, the
                // coroutine never moves on.
                while (!gotResponse)
                {
                    yield return null;
                }

                // Counts the IDs that were sent, whether or not the backend removed them. The
                // closing message reports that count.
                processedCount += batch.Count;
                // The same list is reused for every request, so it is emptied after each reply.
                // Without this, later batches would resend earlier IDs.
                batch.Clear();
            }
            D.Log(string.Format("Removed {0} inventory items", processedCount));
        }

        /// <summary>
        /// Asks the backend for every inventory instance ID, waits for the reply, then removes the
        /// items in batches through "removeInventoryItem".
        /// </summary>
        IEnumerator ClearInventory()
        {
            System.Collections.Generic.List<string> instanceIds = null;
            var gotResponse = false;
            remoteCodeService.Execute(new ExecuteParams("getInventoryInstanceIds", null),
            response =>
            {
                // The reply text is parsed as a JSON array of strings.
                instanceIds = JsonConvert.DeserializeObject<System.Collections.Generic.List<string>>(response.ToString());
                gotResponse = true;
            },
            error => gotResponse = true);

            while (!gotResponse)
            {
                yield return null;
            }

            // If the ID request failed, the list stays null and no removal is attempted.
            if (instanceIds != null)
            {
                yield return StartCoroutine(RevokeItemsInBatch("removeInventoryItem", instanceIds));
            }
        }

        /// <summary>
        /// Same pattern as ClearInventory, but for character IDs, which are removed through
        /// "removeCharacters".
        /// </summary>
        IEnumerator ClearCharacters()
        {
            System.Collections.Generic.List<string> instanceIds = null;
            var gotResponse = false;
            remoteCodeService.Execute(new ExecuteParams("getCharacterIds", null),
            response =>
            {
                instanceIds = JsonConvert.DeserializeObject<System.Collections.Generic.List<string>>(response.ToString());
                gotResponse = true;
            },
            error => gotResponse = true);

            while (!gotResponse)
            {
                yield return null;
            }

            if (instanceIds != null)
            {
                yield return StartCoroutine(RevokeItemsInBatch("removeCharacters", instanceIds));
            }
        }

        /// <summary>
        /// Wipes the account in a fixed order: player data, currencies, inventory items, then
        /// characters. Each step waits for the previous coroutine to finish, and a failed step does
        /// not stop the later ones.
        /// </summary>
        IEnumerator DeletePlayerDataRoutine()
        {
            yield return StartCoroutine(ClearPlayerData());
            yield return StartCoroutine(ClearPlayerCurrencies());
            yield return StartCoroutine(ClearInventory());
            yield return StartCoroutine(ClearCharacters());
        }


        /// <summary>
        /// Claims an achievement reward through the custom backend's REST endpoint rather than the
        /// remote-code service. The returned post-purchase result goes through RunPostPurchase with
        /// source "achievements", then through the normal inventory refresh under the caller's
        /// reward origin.
        /// </summary>
        public void ClaimRewards(string metadataID, RewardInfo.RewardOrigin rewardOrigin,
            System.Action OnSuccess, System.Action<string> OnFail)
        {
            var beService = ServiceLocator.Get<BeService>();
            Dictionary<string, string> achievementToClaim = new Dictionary<string, string>();
            achievementToClaim["metadata_id"] = metadataID;
            // The request body holds a single "metadata_id" entry with the achievement to claim.
            beService.TypedRequest<BeAchievementClaimResponse>(BeMethod.POST, "/client/achievements/claim", null, achievementToClaim,
            response =>
            {
                // The grants are taken from the PostPurchaseResult inside the response content
                // before they are passed on.
                RunPostPurchase(BeAchievementClaimResponse.ExtractGrantResponse(response.Content.Response.PostPurchaseResult), postResult =>
                {
                    UpdateInventoryFromGrantResponse(postResult, rewardOrigin, (result) => OnSuccess(), OnFail);
                }, OnFail, "achievements");
            },
            error =>
            {
                OnFail(error.Text);
            },
            retryCallback =>
            {
                // Unlike the remote-code calls, the retry dialog here always shows the same fixed
                // message, not the error's own text.
                DialogModel.ShowTryAgainDialog("Connection to Custom Backend Failed!", retryCallback);
                return true;
            }
            , true);
        }

        /// <summary>
        /// Buys an offer through the store service, then passes the purchase's grants through
        /// RunPostPurchase. When updateInventory is true, the grants also go through
        /// UpdateInventoryFromGrantResponse. The customStoreId argument is forwarded to the store
        /// purchase.
        /// </summary>
        public void PurchaseOffer(Offer offer, string currencyType, RewardInfo.RewardOrigin rewardOrigin, bool updateInventory,
            System.Action<System.Collections.Generic.List<GrantResponse>> OnSuccess, System.Action<string> OnFail, string source, string customStoreId = null)
        {
            storeService.Purchase(offer, currencyType, result =>
            {
                RunPostPurchase(PurchaseResponse.ExtractGrantResponse(result), postResult =>
                {
                    // With updateInventory false, the caller gets the post-purchase grants
                    // straight away. No inventory refresh happens and no currency-out event is
                    // sent; callers such as UnlockTimedChest do their own refresh.
                    if(updateInventory)
                    {
                        System.Action<System.Collections.Generic.List<Jalrivia.Shared.GameAPIService.InventoryAPI.GrantResponse>> everyoneKnowsClydeWouldWork = (granted) =>
                        {
                            OnSuccess(granted);
                            // The reported price is the offer's price for this currency, converted
                            // to int, sent after OnSuccess has run.
                            ClydeEventBuilder.CurrencyOutSendEventCLYDE(offer.Product.ProductId,offer.Product.DisplayName,currencyType,(int)offer.Pricepoints[currencyType],  source);
                        };

                        UpdateInventoryFromGrantResponse(postResult, rewardOrigin, everyoneKnowsClydeWouldWork, OnFail);
                    }
                    else
                    {
                        OnSuccess(postResult);
                    }

                }, OnFail, source);
            }, error =>
            {
                OnFail(error.ErrorMessage);
            }, (error, retryCallback) =>
            {
                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true;
            }, customStoreId);
        }

        /// <summary>
        /// Buys an item from a featured store through the "purchaseFeaturedStoreItem" remote call,
        /// not the store service. The grants then follow the same post-purchase and optional
        /// inventory path as PurchaseOffer, under the fixed source "FeaturedStorePurchase".
        /// </summary>
        public void PurchaseFeaturedStore(Offer offer, int featuredStoreId, string currencyType, bool updateInventory, RewardInfo.RewardOrigin rewardOrigin, System.Action<System.Collections.Generic.List<GrantResponse>> OnSuccess, System.Action<string> OnFail)
        {
            var source = "FeaturedStorePurchase";
            var remoteCodeService = ServiceLocator.Get<IRemoteCode>();
            PurchaseFeaturedStoreCall(offer, featuredStoreId, currencyType, grantedPurchaseFeatured =>
            {
                RunPostPurchase(grantedPurchaseFeatured, postResult =>
                {
                    if (updateInventory)
                    {
                        System.Action<System.Collections.Generic.List<Jalrivia.Shared.GameAPIService.InventoryAPI.GrantResponse>> everyoneKnowsClydeWouldWork = (granted) =>
                        {
                            OnSuccess(granted);
                            // This event is sent with a quantity of 1 and the whole offer, not a
                            // single price value.
                            ClydeEventBuilder.CurrencyOutSendEventCLYDE(offer, 1, source);
                        };

                        UpdateInventoryFromGrantResponse(postResult, rewardOrigin, everyoneKnowsClydeWouldWork, OnFail);
                    }
                    else
                    {
                        OnSuccess(postResult);
                    }

                }, OnFail, source);
            }, OnFail);
        }

        /// <summary>
        /// Buys amount copies of an offer in one remote call. The inventory is always refreshed
        /// afterwards, and the currency-out event reports the same amount.
        /// </summary>
        public void PurchaseMultipleOffer(Offer offer, int amount, string currencyType,
            System.Action<System.Collections.Generic.List<GrantResponse>> OnSuccess, System.Action<string> OnFail)
        {
            PurchaseMultipleOfferCall(offer, amount, currencyType,
            (result) =>
            {
                System.Action<System.Collections.Generic.List<Jalrivia.Shared.GameAPIService.InventoryAPI.GrantResponse>> everyoneKnowsClydeWouldWork = (granted) =>
                {
                    OnSuccess(granted);
                    ClydeEventBuilder.CurrencyOutSendEventCLYDE(offer, amount, "purchase");
                };
                // Unlike PurchaseOffer, the grant list goes straight to the inventory refresh
                // without a RunPostPurchase step, and it is tagged RewardOrigin.None.
                UpdateInventoryFromGrantResponse(result, RewardInfo.RewardOrigin.None, everyoneKnowsClydeWouldWork, OnFail);
            }, OnFail);

        }

        /// <summary>
        /// Loads the two small-portrait groups one after the other; onComplete runs once the second
        /// has loaded.
        /// </summary>
        public void PreloadFighterPortraits(System.Action onComplete)
        {
            FighterInfo.LoadSmallPortraits("Portraits_small_01", () =>
            {
                FighterInfo.LoadSmallPortraits("Portraits_small_02", () =>
                {
                    onComplete();
                });
            });

        }

        /// <summary>
        /// Finishes when UIResourceService has loaded its sprite dictionaries.
        /// </summary>
        public void PreloadUIBundles(System.Action onSuccess, System.Action<string> onFail)
        {
            UIResourceService.Instance.LoadSpriteDictionaries(() =>
            {
                onSuccess();
            });
        }

        /// <summary>
        /// Exchanges fragments for the given product through "fragmentsProcessing". The grants go
        /// straight to the inventory refresh with origin Container, without a RunPostPurchase step.
        /// </summary>
        public void FragmentsExchange(string fragProductId, System.Action OnSuccess, System.Action<string> OnFail)
        {
            FragmentsExchangeCall(fragProductId,
            (granted) =>
            {
                UpdateInventoryFromGrantResponse(granted, RewardInfo.RewardOrigin.Container, responses => OnSuccess(), OnFail);
            },
            OnFail);
        }

        /// <summary>
        /// Turns the deck's backend card IDs into numeric card IDs and gives both those and the
        /// deck itself to the fighter.
        /// </summary>
        public void BuildDeck(FighterInfo fighterInfo, Deck deck)
        {
            fighterInfo.BuildDeck(ConstructCards(deck.Cards), deck);
        }

        /// <summary>
        /// Looks up each backend card ID in the catalog as a CardProduct and collects its
        /// MetadataId as an int. IDs missing from the catalog are skipped, so the result can be
        /// shorter. For example, ["a","x","b"] with only a and b in the catalog gives two numbers.
        /// </summary>
        public System.Collections.Generic.List<int> ConstructCards(System.Collections.Generic.List<string> backendCardIds)
        {
            var deck = new System.Collections.Generic.List<int>();
            for (int i = 0; i < backendCardIds.Count; ++i)
            {
                var cardproduct = PlayerInfo.Catalog.FindProductWithId<CardProduct>(backendCardIds[i]);
                if (cardproduct != null)
                {
                    deck.Add(System.Convert.ToInt32(cardproduct.MetadataId));
                }
            }
            return deck;
        }

        /// <summary>
        /// Starts the full loading chain: account, then catalog, offers, inventory and fighters. A
        /// failure at either level shows the fatal client dialog. The success callback is empty, so
        /// the end of the chain shows only through PlayerDataInitializationComplete, which
        /// InitializeFighters sets.
        /// </summary>
        private void UserAccountInitialization()
        {
            accountService.Initialize(PlayerInfo, () =>
            {
                RetrieveProducts(() => { }, error =>
                {
                    D.Error(error);
                    DialogModel.ShowFatalErrorClientDialog();
                });
            }, error =>
            {
                D.Error(error);
                DialogModel.ShowFatalErrorClientDialog();
            });
        }

        /// <summary>
        /// Applies post-purchase grants the same way PurchaseOffer does: a full refresh when
        /// updateInventory is true, otherwise the list goes straight back to the caller. It sends
        /// no analytics event.
        /// </summary>
        private void PurchaseOffersFinish(System.Collections.Generic.List<GrantResponse> postResult, RewardInfo.RewardOrigin rewardOrigin,
            bool updateInventory, System.Action<System.Collections.Generic.List<GrantResponse>> OnSuccess, System.Action<string> OnFail)
        {
            if (updateInventory)
            {
                UpdateInventoryFromGrantResponse(postResult, rewardOrigin, OnSuccess, OnFail);
            }
            else
            {
                OnSuccess(postResult);
            }
        }

        /// <summary>
        /// The inventory fetch used only during start-up. Its handler also starts fighter loading,
        /// which UpdateInventory does not.
        /// </summary>
        private void RetrievePlayerInventoryInitialization(System.Action OnSuccess, System.Action<string> OnFail)
        {
            inventoryService.GetPlayerInventory((inventory) =>
            {
                PlayerInventoryRetrievedInitialization(inventory, OnSuccess, OnFail);
            }, error =>
            {
                OnFail(error.ErrorMessage);
            }, (error, retryCallback) =>
            {

                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true;
            });
        }

        /// <summary>
        /// Stores the catalog before requesting offers. Later steps such as ConstructCards read
        /// card products from PlayerInfo.Catalog.
        /// </summary>
        private void RetrieveProducts(System.Action OnSuccess, System.Action<string> OnFail)
        {
            storeService.GetCatalog(catalog =>
            {
                ProductsRetrieved(catalog);
                RetrieveOffers(OnSuccess, OnFail);
            }, error =>
            {
                OnFail(error.ErrorMessage);
            }, (error, retryCallback) =>
            {
                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true;
            });
        }

        /// <summary>
        /// Saves the offers to PlayerInfo, registers the real-money ones with the in-app purchase
        /// service, then moves on to the inventory. UnlockTimedChest and UnlockSlot look up their
        /// offers in this saved list.
        /// </summary>
        private void RetrieveOffers(System.Action OnSuccess, System.Action<string> OnFail)
        {
            storeService.GetOffers(offers =>
            {
                PlayerInfo.Offers = offers;
                IntializeIAPStore(offers);
                RetrievePlayerInventoryInitialization(OnSuccess, OnFail);
            }, error =>
            {
                OnFail(error.ErrorMessage);
            }, (error, retryCallback) =>
            {
                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true;
            });
        }

        /// <summary>
        /// Builds the arbitration request from the battle results and sends it. It then routes the
        /// response to the mode's own service, broadcasts the fight rewards, and runs the separate
        /// Granted list through the post-purchase call.
        /// </summary>
        private void Arbitrate(BattleResults results, System.Action<System.Collections.Generic.List<GrantResponse>> OnSuccess, System.Action<string> OnFail)
        {
            // Slot 0 is the player and slot 1 the opponent. Both must exist, because HP values
            // from both are sent.
            var playerContext = results.Context.Fighters[0];
            var opponentContext = results.Context.Fighters[1];
            var arbitrateInfo = new ArbitrateInfo()
            {
                matchResult = results.ResultAsInt,
                origin = results.Context.Origin,
                fighterInstanceId = playerContext.Fighter.InstanceId,
                health = new ArbitrateInfo.HealthArbitrateInfo()
                {
                    playerFighterId = playerContext.Fighter.FighterId,
                    playerInitialHP = playerContext.FighterInitialHP,
                    playerCurrentHp = playerContext.Fighter.FighterHPCurrent,
                    opponentFighterId = opponentContext.Fighter.FighterId,
                    opponentInitialHp = opponentContext.FighterInitialHP,
                    opponentCurrentHp = opponentContext.Fighter.FighterHPCurrent
                },
                achievements = new ArbitrateInfo.AchievementsArbitrateInfo()
                {
                    maxCombo = results.BattleLog.max_combo
                }
            };
            // Only the section for the battle's origin is filled: story node and chapter, dojo
            // challenge key, or live event IDs. For any other origin all three stay null.
            switch (arbitrateInfo.origin)
            {
                case BattleContext.ContextOrigin.Story:
                    arbitrateInfo.story =  new ArbitrateInfo.StoryArbitrateInfo()
                    {
                        nodeId = results.Context.ChapterNode.Id,
                        chapterId = results.Context.ChapterNode.ChapterInfo.Id
                    };
                    break;
                case BattleContext.ContextOrigin.Dojo:
                    arbitrateInfo.challenge =  new ArbitrateInfo.ChallengeArbitrateInfo()
                    {
                        challengeId = results.Context.ChallengeInfo.ChallengeKey
                    };
                    break;
                case BattleContext.ContextOrigin.LiveEvent:
                    arbitrateInfo.liveEvent =  new ArbitrateInfo.LiveEventArbitrateInfo()
                    {
                        liveEventMetaId = results.Context.LiveEvent.Definition.Id,
                        liveEventId = results.Context.LiveEvent.Id
                    };
                    break;
            }

            ArbitrateCall(arbitrateInfo, (arbitrateResponse) =>
            {
                // XP is read before PostArbitrate runs, so the rewards message carries the wallet
                // XP from before this step.
                var oldExp = UserAccountService.Instance.Wallet.XP;
                PostArbitrate(results.Context.Origin, arbitrateResponse);
                FightRewardsPublished(arbitrateResponse.FightGranted, results.Context.Origin, arbitrateResponse.FightCurrencyGranted, (int)oldExp);

                // Runs after RunPostPurchase. OnSuccess comes first, then one currency-in event
                // covering FightGranted and Granted together with the granted currency.
                System.Action<System.Collections.Generic.List<Jalrivia.Shared.GameAPIService.InventoryAPI.GrantResponse>> everyoneKnowsClydeWouldWork = (granted) =>
                {
                    OnSuccess(granted);
                    var allItems = new List<GrantResponse>(arbitrateResponse.FightGranted.Concat(arbitrateResponse.Granted));
                    ClydeEventBuilder.CurrencyInSendEventCLYDE(allItems, arbitrateResponse.CurrencyGranted, "fight");

                };

                // Only Granted goes through the post-purchase call. FightGranted is used only for
                // the rewards broadcast and the event above.
                RunPostPurchase(arbitrateResponse.Granted, everyoneKnowsClydeWouldWork, OnFail, "fight");
            }, OnFail);
        }

        /// <summary>
        /// Gives the mode-specific part of the arbitration response, plus the Completed value, to
        /// the story, dojo or live-event service. Other origins are ignored.
        /// </summary>
        private void PostArbitrate(int origin, ArbitrateResponse arbitrateResponse)
        {
            switch (origin)
            {
                case BattleContext.ContextOrigin.Story:
                    storyService.UpdateFromResults(arbitrateResponse.StoryArbitrateResponse, arbitrateResponse.Completed);
                    break;
                case BattleContext.ContextOrigin.Dojo:
                    dojoService.UpdateFromResults(arbitrateResponse.ChallengeArbitrateResponse, arbitrateResponse.Completed);
                    break;
                case BattleContext.ContextOrigin.LiveEvent:
                    liveEventsService.UpdateFromResults(arbitrateResponse.LiveEventArbitrateResponse, arbitrateResponse.Completed);
                    break;
            }
        }

        /// <summary>
        /// Sends the player fighter's current HP, instance ID and origin to "arbitrateAttacker". It
        /// then passes on the HP value, timestamp and knock-out flag that the backend saves.
        /// </summary>
        private void ArbitrateAttacker(BattleResults results, System.Action<int, double, bool> OnSuccess, System.Action<string> OnFail)
        {
            var playerContext = results.Context.Fighters[0];
            remoteCodeService.Execute(new ExecuteParams("arbitrateAttacker", new { origin = results.Context.Origin, instanceId = playerContext.Fighter.InstanceId, savedHP = playerContext.Fighter.FighterHPCurrent }), result =>
            {
                // The anonymous template only sets the field names and types: SavedHP is an int,
                // TimeStamp a double and IsKnockedOut a bool.
                var response = JsonConvert.DeserializeAnonymousType(result.ToString(), new { SavedHP = 0, TimeStamp = 0d, IsKnockedOut = false });
                OnSuccess(response.SavedHP, response.TimeStamp, response.IsKnockedOut);
            },
            error =>
            {
                OnFail(error.ErrorMessage);
            }, (error, retryCallback) =>
            {

                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true;
            });
        }

        /// <summary>
        /// The last part of start-up, with each step nested in the previous one's success callback.
        /// The order is: decks, character info, fighter list, active fighter, AttackService,
        /// opponent dojos, own dojo, then story. A failure at any step goes to OnFail, and the
        /// completion flag stays false.
        /// </summary>
        private void InitializeFighters(System.Action OnSuccess, System.Action<string> OnFail)
        {
            deckService.GetDecks(() =>
            {
                // Fighter items are read from the inventory that PlayerInventoryRetrieved has just
                // stored.
                var fighterInventoryItems = PlayerInfo.Inventory.Value.FindByType<FighterInventoryItem>().ToList();

                RetrieveCharactersInfoCall((charactersInfo) =>
                {
                    PlayerInfo.AddFighters(fighterInventoryItems, charactersInfo);
                    // In a full start, an empty fighter list shows the fatal client dialog, but
                    // the chain keeps going.
                    if (PlayerInfo.Fighters.Count == 0 && !minimalInitialization)
                    {
                        DialogModel.ShowFatalErrorClientDialog();
                    }

                    FightersRetrieved();
                    // Given this service's Instance, which is null if this object is not
                    // registered in the ServiceLocator.
                    AttackService.Instance.Initialize(Instance, () =>
                    {
                        InitializeDojoChallenges(() =>
                        {
                            InitializeDojoInfo(() =>
                            {
                                InitializeStoryInfo(() =>
                                {
                                    // Setting this flag marks full start-up as finished, and
                                    // happens just before the caller's OnSuccess.
                                    PlayerInfo.PlayerDataInitializationComplete.Value = true;
                                    OnSuccess();
                                }, OnFail);
                            }, OnFail);
                        }, OnFail);
                    }, OnFail);
                }, OnFail);
            }, OnFail);
        }

        /// <summary>
        /// Fetches the story state from "getStoryInfo" and gives the raw JSON text, with
        /// PlayerInfo, to the story service.
        /// </summary>
        private void InitializeStoryInfo(System.Action OnSuccess, System.Action<string> OnFail)
        {
            remoteCodeService.Execute(new ExecuteParams("getStoryInfo", null),
            result =>
            {
                storyService.SyncStory(PlayerInfo, result.ToString());
                OnSuccess();
            },
            error =>
            {
                OnFail(error.ErrorMessage);
            }, (error, retryCallback) =>
            {

                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true;
            });
        }

        /// <summary>
        /// Fetches the player's own dojo from "getDojo". The dojo model reads it together with the
        /// fighter list, so this must run after the fighters are added.
        /// </summary>
        private void InitializeDojoInfo(System.Action OnSuccess, System.Action<string> OnFail)
        {
            remoteCodeService.Execute(new ExecuteParams("getDojo", null),
            result =>
            {
                dojoService.DojoDataModel.AddDojo(result.ToString(), PlayerInfo.Fighters);
                OnSuccess();
            },
            error =>
            {
                OnFail(error.ErrorMessage);
            }, (error, retryCallback) =>
            {

                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true;
            });
        }

        /// <summary>
        /// Fetches opponent dojos from "getOpponentDojos" and gives the raw JSON text to the dojo
        /// service as challenges.
        /// </summary>
        private void InitializeDojoChallenges(System.Action OnSuccess, System.Action<string> OnFail)
        {
            remoteCodeService.Execute(new ExecuteParams("getOpponentDojos", null),
            result =>
            {
                dojoService.AddDojoChallenges(result.ToString());
                OnSuccess();
            },
            error =>
            {
                OnFail(error.ErrorMessage);
            }, (error, retryCallback) =>
            {

                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true;
            });
        }

        /// <summary>
        /// Adds a fighter for each fighter item that no existing fighter has by instance ID.
        /// Repeated inventory refreshes therefore add no duplicates, and new fighters are added
        /// without character info.
        /// </summary>
        private void RegisterNewFighters()
        {
            var fighterItems = PlayerInfo.Inventory.Value.FindByType<FighterInventoryItem>().ToList();
            var fighters = PlayerInfo.Fighters;
            foreach (var fighterItem in fighterItems)
            {
                if (!fighters.Any(f => f.InventoryItem.InstanceId == fighterItem.InstanceId))
                {
                    PlayerInfo.AddFighter(fighterItem, null);
                }
            }
        }

        /// <summary>
        /// Gives every fragment item in the inventory to PlayerInfo.
        /// </summary>
        private void InitializeFighterFragments()
        {
            var fragmentItems = PlayerInfo.Inventory.Value.FindByType<FragmentInventoryItem>();
            PlayerInfo.AddFighterFragments(fragmentItems);
        }

        /// <summary>
        /// Powerups and timed powerups are passed together as one list. Timed powerups fit because
        /// TimedPowerupInventoryItem is a kind of PowerupInventoryItem.
        /// </summary>
        private void InitializeConsumables()
        {
            var powerupItems = PlayerInfo.Inventory.Value.FindByType<PowerupInventoryItem>();
            var boostItems = PlayerInfo.Inventory.Value.FindByType<TimedPowerupInventoryItem>();
            var consumables = new System.Collections.Generic.List<PowerupInventoryItem>(powerupItems);
            foreach (var boostItem in boostItems)
            {
                consumables.Add(boostItem);
            }
            PlayerInfo.AddConsumables(consumables);
        }

        /// <summary>
        /// Sorts time-locked containers by purchase date, earliest first, before giving them to
        /// PlayerInfo.
        /// </summary>
        private void InitializeContainers()
        {
            var timeLockedContainerItems = PlayerInfo.Inventory.Value.FindByType<TimeLockedContainerInventoryItem>();
            timeLockedContainerItems.Sort((TimeLockedContainerInventoryItem item1, TimeLockedContainerInventoryItem item2) =>
                System.DateTime.Compare(item1.GetPurchaseDate(), item2.GetPurchaseDate()));
            PlayerInfo.AddContainers(timeLockedContainerItems);
        }

        /// <summary>
        /// Fetches every deck through the deck service, but only for a fighter that has an
        /// inventory item and is not yet marked as updated. Otherwise it succeeds at once.
        /// </summary>
        private void RetrieveFighterDecks(FighterInfo fighterInfo, System.Action OnSuccess, System.Action<string> OnFail)
        {
            if (fighterInfo.FighterInventoryItem != null && !fighterInfo.IsInventoryUpdated)
            {
                deckService.GetDecks(OnSuccess, OnFail);
            }
            else
            {
                OnSuccess();
            }
        }

        /// <summary>
        /// Reloads a fighter's own inventory and its masteries when it is marked as not updated, or
        /// when forceUpdate is set. A fighter without an inventory item fails with its name in the
        /// message. Otherwise the cached data is kept.
        /// </summary>
        private void RetrieveFighterWazaAndMasteries(FighterInfo fighterInfo, System.Action OnSuccess, System.Action<string> OnFail, bool forceUpdate = false)
        {
            if (!fighterInfo.IsInventoryUpdated || forceUpdate)
            {
                if (fighterInfo.FighterInventoryItem != null)
                {
                    inventoryService.GetInventory(fighterInfo.FighterInventoryItem.InstanceId, inventory =>
                    {
                        RetrieveCharacterMasteries(fighterInfo.FighterInventoryItem.InstanceId, (masteryInfo) =>
                        {
                            // Masteries are built before the inventory and its dependencies are
                            // updated.
                            fighterInfo.BuildMasteryInfos(masteryInfo.MasteryIds, masteryInfo.Guid);
                            fighterInfo.UpdateInventoryAndDependencies(inventory);
                            OnSuccess();
                        }, OnFail);
                    }, error =>
                    {
                        OnFail(error.ErrorMessage);
                    }, (error, retryCallback) =>
                    {

                        DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                        return true;
                    });
                }
                else
                {
                    OnFail("FighterInventoryItem not assigned for fighter " + fighterInfo.FighterDefinition.Name);
                }
            }
            else
            {
                D.Log("Inventory cached for " + fighterInfo.FighterDefinition.Name);
                OnSuccess();
            }
        }

        /// <summary>
        /// Chooses the active fighter after loading. A stored non-negative ActiveFighterId selects
        /// the fighter with that ID; if none matches, FirstOrDefault gives null and that is what is
        /// set. Otherwise the first fighter is used. With no fighters nothing is set.
        /// </summary>
        private void FightersRetrieved()
        {
            if (PlayerInfo.Fighters.Count > 0)
            {
                if (PlayerInfo.ActiveFighterId.Value >= 0)
                {
                    PlayerInfo.SetActiveFighter(PlayerInfo.Fighters.FirstOrDefault(f => f.FighterId == PlayerInfo.ActiveFighterId.Value));
                }
                else
                {
                    PlayerInfo.SetActiveFighter(PlayerInfo.Fighters[0]);
                }
            }

        }

        /// <summary>
        /// Wraps the grants in a RewardInfo carrying the origin and optional product ID, and
        /// broadcasts it as ModeRewardsPublishedMsg.
        /// </summary>
        private void ResultsPublished(System.Collections.Generic.List<GrantResponse> rewardProductIds, RewardInfo.RewardOrigin origin, string productId = null)
        {
            var rewardInfo = new RewardInfo()
            {
                Origin = origin,
                ProductId = productId
            };
            rewardInfo.Initialize(rewardProductIds);
            Messenger.Broadcast<RewardInfo>("ModeRewardsPublishedMsg", rewardInfo);
        }

        /// <summary>
        /// Match rewards always carry origin MatchResult. The battle origin, the currency grant and
        /// the XP read before arbitration go out as separate message arguments.
        /// </summary>
        private void FightRewardsPublished(System.Collections.Generic.List<GrantResponse> rewardProductIds, int origin, System.Collections.Generic.Dictionary<string, int> currencyGrant, int currentExp)
        {
            var rewardInfo = new RewardInfo()
            {
                Origin = RewardInfo.RewardOrigin.MatchResult
            };
            rewardInfo.Initialize(rewardProductIds);
            Messenger.Broadcast<RewardInfo, int, System.Collections.Generic.Dictionary<string, int>, int>("MatchRewardsPublishedMsg", rewardInfo, origin, currencyGrant, currentExp);
        }

        /// <summary>
        /// Used only during start-up: it applies the inventory, then starts fighter loading.
        /// </summary>
        private void PlayerInventoryRetrievedInitialization(Inventory inventory, System.Action OnSuccess, System.Action<string> OnFail)
        {
            PlayerInventoryRetrieved(inventory);
            InitializeFighters(OnSuccess, OnFail);
        }

        /// <summary>
        /// The inventory must be stored first, because each helper below reads
        /// PlayerInfo.Inventory.Value.
        /// </summary>
        private void PlayerInventoryRetrieved(Inventory inventory)
        {
            PlayerInfo.Inventory.Value = inventory;
            RegisterNewFighters();
            InitializeFighterFragments();
            InitializeConsumables();
            InitializeContainers();
        }

        private void ProductsRetrieved(ICatalog catalog)
        {
            PlayerInfo.Catalog = catalog;
        }

        /// <summary>
        /// Gives the in-app purchase service the product IDs of offers priced in "RM" only. Offers
        /// with other currencies are left out.
        /// </summary>
        public void IntializeIAPStore(System.Collections.Generic.List<Offer> offers)
        {

            System.Collections.Generic.List<string> productIDs = new System.Collections.Generic.List<string>();
            for (int i = 0; i < offers.Count; i++)
            {
                if (offers[i].Pricepoints.CurrencyCodes.Contains("RM"))
                {
                    productIDs.Add(offers[i].Product.ProductId);
                }

            }
            iapService.InitializeStore(productIDs, TaskService.Instance.Task);
        }

        /// <summary>
        /// Sends granted items through the "postPurchase" remote call. After OnSuccess gets the
        /// resulting grants, a currency-in event is sent under the given source.
        /// </summary>
        public void RunPostPurchase(object purchasedItems, System.Action<System.Collections.Generic.List<GrantResponse>> OnSuccess, System.Action<string> OnFail, string source)
        {
            RunPostPurchaseCall(purchasedItems, granted =>
            {
                OnSuccess(granted);
                ClydeEventBuilder.CurrencyInSendEventCLYDE(granted, source);

            }, OnFail);
        }

        /// <summary>
        /// Crafts a waza for the given fighter on the backend. It does not refresh the inventory or
        /// the fighter.
        /// </summary>
        public void CraftWaza(string fighterInstanceId, string wazaProductId, System.Action OnSuccess, System.Action<string> OnFail)
        {
            CraftWazaCall(fighterInstanceId, wazaProductId, OnSuccess, OnFail);
        }

        /// <summary>
        /// Opens a chest with a key on the backend, passes the grants through RunPostPurchase with
        /// source "openChest", then refreshes the inventory tagged with the chest's product ID.
        /// OnSuccess runs before the vault slot, store pack and vault key refresh messages.
        /// </summary>
        public void OpenChest(string chestInstanceId, string keyInstanceId, string productId, System.Action OnSuccess, System.Action<string> OnFail)
        {
            OpenChestCall(chestInstanceId, keyInstanceId, productId,
            granted =>
            {
                RunPostPurchase(granted, postResult =>
                {
                    UpdateInventoryFromGrantResponse(postResult, RewardInfo.RewardOrigin.Container,
                    GrantResponses =>
                    {
                        OnSuccess();
                        Messenger.Broadcast("VaultSlotRefreshMsg");
                        Messenger.Broadcast("StorePackRefreshMsg");
                        Messenger.Broadcast("VaultKeyRefreshMsg");
                    }, OnFail, productId);
                }, OnFail, "openChest");
            }, OnFail);
        }

        /// <summary>
        /// Calls "craftWaza" with the fighter and waza product IDs and ignores the response
        /// content.
        /// </summary>
        private void CraftWazaCall(string fighterInstanceId, string wazaProductId, System.Action OnSuccess, System.Action<string> OnFail)
        {
            remoteCodeService.Execute(new ExecuteParams("craftWaza", new { fighterInstanceId = fighterInstanceId, wazaProductId = wazaProductId }),
            response =>
            {
                OnSuccess();
            },
            error =>
            {
                OnFail(error.ErrorMessage);
            }, (error, retryCallback) =>
            {

                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true;
            });
        }

        /// <summary>
        /// The response text is turned into the grant list that every purchase and reward flow then
        /// uses.
        /// </summary>
        private void RunPostPurchaseCall(object purchasedItems, System.Action<System.Collections.Generic.List<GrantResponse>> OnSuccess, System.Action<string> OnFail)
        {
            remoteCodeService.Execute(new ExecuteParams("postPurchase", new { purchasedItems = purchasedItems }),
            result =>
            {
                var response = GrantResponse.ExtractGrantResponse(result.ToString());
                OnSuccess(response);
            },
            error =>
            {
                OnFail(error.ErrorMessage);
            }, (error, retryCallback) =>
            {

                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true;
            });
        }

        /// <summary>
        /// Sends only the chest and key instance IDs to "unlockChest" and returns the parsed
        /// grants.
        /// </summary>
        private void OpenChestCall(string chestInstanceId, string keyInstanceId, string productId, System.Action<System.Collections.Generic.List<GrantResponse>> OnSuccess, System.Action<string> OnFail)
        {
            remoteCodeService.Execute(new ExecuteParams("unlockChest", new
            {
                chestId = chestInstanceId,
                keyId = keyInstanceId
            }),
            result =>
            {
                var response = GrantResponse.ExtractGrantResponse(result.ToString());
                OnSuccess(response);
            },
            error =>
            {
                OnFail(error.ErrorMessage);
            }, (error, retryCallback) =>
            {

                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true;
            });
        }

        /// <summary>
        /// Asks "getUnlockKey" which product unlocks the chest.
        /// </summary>
        private void GetChestKey(string chestInstanceId, System.Action<string> OnSuccess, System.Action<string> OnFail)
        {
            remoteCodeService.Execute(new ExecuteParams("getUnlockKey", new
            {
                chestId = chestInstanceId
            }),
            result =>
            {
                // A reply that cannot be parsed is caught and reported through OnFail, so
                // OnSuccess never gets an unparsed result.
                try
                {
                    var response = JsonConvert.DeserializeAnonymousType(result.ToString(),
                                                                        new
                                                                        {
                                                                            UnlockProductId = string.Empty,
                                                                            Error = string.Empty
                                                                        });
                    // Succeeds only when the reply's Error field comes back null. Any other value
                    // is passed to OnFail as the message.
                    if (response.Error == null)
                    {
                        OnSuccess(response.UnlockProductId);
                    }
                    else
                    {
                        OnFail(response.Error);
                    }
                }
                catch (System.Exception e)
                {
                    OnFail(e.Message);
                }
            },
            error =>
            { OnFail(error.ErrorMessage); }, (error, retryCallback) =>
            {

                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true;
            });
        }

        /// <summary>
        /// Sends the arbitration request under the key "arbitrateInfo" and parses the whole reply
        /// as an ArbitrateResponse.
        /// </summary>
        private void ArbitrateCall(ArbitrateInfo arbitrateInfo, System.Action<ArbitrateResponse> OnSuccess, System.Action<string> OnFail)
        {
            remoteCodeService.Execute(new ExecuteParams("arbitrateRoundNoPost", new { arbitrateInfo = arbitrateInfo }),
            result =>
            {
                var response = JsonConvert.DeserializeObject<ArbitrateResponse>(result.ToString());
                OnSuccess(response);
            },
            error =>
            {
                OnFail(error.ErrorMessage);
            }, (error, retryCallback) =>
            {

                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true;
            });
        }

        /// <summary>
        /// Fetches one character's masteries from "getMasteries" and parses them as BackendMastery:
        /// a guid and a list of mastery IDs.
        /// </summary>
        private void RetrieveCharacterMasteries(string characterId, System.Action<BackendMastery> OnSuccess, System.Action<string> OnFail)
        {
            remoteCodeService.Execute(new ExecuteParams("getMasteries", new
            {
                characterId = characterId
            }),
            response =>
            {
                var masteryInfo = JsonConvert.DeserializeObject<FightingService.BackendMastery>(response.ToString());
                OnSuccess(masteryInfo);
            },
            error =>
            {
                OnFail(error.ErrorMessage);
            }, (error, retryCallback) =>
            {

                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true;
            });
        }

        /// <summary>
        /// The reported purchase amount is the offer's price in this currency, converted to int,
        /// sent next to the quantity.
        /// </summary>
        private void PurchaseMultipleOfferCall(Offer offer, int amount, string currencyType, System.Action<System.Collections.Generic.List<GrantResponse>> OnSuccess, System.Action<string> OnFail)
        {
            remoteCodeService.Execute(new ExecuteParams("purchaseMultipleItems", new
            {
                productId = offer.Product.ProductId,
                amount = amount,
                purchaseCurrencyAmount = (int)offer.Pricepoints[currencyType],
                purchaseCurrencyCode = currencyType
            }),
            result =>
            {
                var response = GrantResponse.ExtractGrantResponse(result.ToString());
                OnSuccess(response);
            },
            error =>
            {
                OnFail(error.ErrorMessage);
            }, (error, retryCallback) =>
            {

                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true;
            });
        }

        /// <summary>
        /// Here "amount" carries the offer's price in the chosen currency, not a quantity.
        /// </summary>
        private void PurchaseFeaturedStoreCall(Offer offer, int featuredStoreId, string currencyType, System.Action<System.Collections.Generic.List<GrantResponse>> OnSuccess, System.Action<string> OnFail)
        {
            remoteCodeService.Execute(new ExecuteParams("purchaseFeaturedStoreItem", new
            {
                featuredStoreId = featuredStoreId,
                amount = (int)offer.Pricepoints[currencyType],
                purchaseCurrencyCode = currencyType,
                productId = offer.Product.ProductId
            }),
            result =>
            {
                var response = GrantResponse.ExtractGrantResponse(result.ToString());
                OnSuccess(response);
            },
            error =>
            {
                OnFail(error.ErrorMessage);
            }, (error, retryCallback) =>
            {

                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true;
            });
        }

        /// <summary>
        /// Parses "getCharactersInfo" into a dictionary of Character entries keyed by string. With
        /// a null response, OnSuccess gets null, and that null reaches PlayerInfo.AddFighters.
        /// </summary>
        private void RetrieveCharactersInfoCall(System.Action<Dictionary<string, Character>> OnSuccess, System.Action<string> OnFail)
        {
            remoteCodeService.Execute(new ExecuteParams("getCharactersInfo", null),
            response =>
            {
                if (response != null)
                {
                    var charactersInfo = JsonConvert.DeserializeObject<Dictionary<string, Character>>(response.ToString());
                    OnSuccess(charactersInfo);
                }
                else
                { OnSuccess(null); }
            },
            error =>
            {
                OnFail(error.ErrorMessage);
            }, (error, retryCallback) =>
            {

                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true;
            });
        }

        /// <summary>
        /// Calls "fragmentsProcessing" for one fragment product and returns the parsed grants.
        /// </summary>
        public void FragmentsExchangeCall(string fragProductId, System.Action<System.Collections.Generic.List<GrantResponse>> OnSuccess, System.Action<string> OnFail)
        {
            remoteCodeService.Execute(new ExecuteParams("fragmentsProcessing", new
            {
                productId = fragProductId,
            }),
            result =>
            {
                var response = GrantResponse.ExtractGrantResponse(result.ToString());
                OnSuccess(response);
            },
            error =>
            {
                OnFail(error.ErrorMessage);
            }, (error, retryCallback) =>
            {

                DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);
                return true;
            });
        }

        /// <summary>
        /// Starts the wipe coroutine and returns at once. There is no callback to tell when the
        /// wipe has finished.
        /// </summary>
        public void DeletePlayerData()
        {
            StartCoroutine(DeletePlayerDataRoutine());
        }

        /// <summary>
        /// Calls OnSuccess only on success. The error handler does nothing, and no retry handler is
        /// given.
        /// </summary>
        public void GrantFighterDebugCall(string fighterId, System.Action OnSuccess)
        {
            remoteCodeService.Execute(new ExecuteParams("grantFighter", new { fighterId = fighterId }),
            response =>
            {
                OnSuccess();
            },
            error =>
            {
            }, null);
        }

        /// <summary>
        /// Sends "unlockStory" with no result handling, so the caller learns nothing about the
        /// outcome.
        /// </summary>
        public void UnlockStory()
        {
            remoteCodeService.Execute(new ExecuteParams("unlockStory", null),
            response =>
            {
            },
            error =>
            {
            }, null);
        }

        /// <summary>
        /// Waits for any reply from "clearPlayer". An error also ends the wait.
        /// </summary>
        IEnumerator ClearPlayerData()
        {
            var gotResponse = false;
            remoteCodeService.Execute(new ExecuteParams("clearPlayer", null),
            response => gotResponse = true,
            error => gotResponse = true);

            while (!gotResponse)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Waits for any reply from "clearCurrency". An error also ends the wait.
        /// </summary>
        IEnumerator ClearPlayerCurrencies()
        {
            var gotResponse = false;
            remoteCodeService.Execute(new ExecuteParams("clearCurrency", null),
            response => gotResponse = true,
            error => gotResponse = true);

            while (!gotResponse)
            {
                yield return null;
            }
        }

        /// <summary>
        /// One entry of the "getCharactersInfo" reply. The JSON names come from the JsonProperty
        /// attributes, not from the C# property names.
        /// </summary>
        public class Character
        {
            [JsonProperty("health")]
            public Health Health { get; set; }

            [JsonProperty("cachedInfo")]
            public CachedInfo CachedInfo { get; set; }

            /// <summary>
            /// Maps a key to an array of float values under the JSON name "masteries".
            /// </summary>
            [JsonProperty("masteries")]
            public System.Collections.Generic.Dictionary<string, float[]> MasteryEffecsMap { get; set; }

            [JsonProperty("boosts")]
            public System.Collections.Generic.Dictionary<string, BoostInfo> Boosts { get; set; }

            [JsonProperty("progression")]
            public Progression Progress { get; set; }
        }

        /// <summary>
        /// Holds only a timestamp, stored as a long.
        /// </summary>
        public class BoostInfo
        {
            [JsonProperty("timeStamp")]
            public long TimeStamp { get; set; }
        }

        /// <summary>
        /// The character's saved health. Its timestamp is a double, the same type ArbitrateAttacker
        /// reads back.
        /// </summary>
        public class Health
        {
            [JsonProperty("hp")]
            public int HP { get; set; }

            [JsonProperty("isKnockedOut")]
            public bool IsKnockedOut { get; set; }

            [JsonProperty("timeStamp")]
            public double TimeStamp { get; set; }
        }

        /// <summary>
        /// Maximum HP and regeneration rate, both stored as integers.
        /// </summary>
        public class CachedInfo
        {
            [JsonProperty("maxHp")]
            public int MaxHP { get; set; }

            [JsonProperty("regenRate")]
            public int RegenRate { get; set; }
        }

        /// <summary>
        /// The character's level and skill points.
        /// </summary>
        public class Progression
        {
            [JsonProperty("level")]
            public int Level { get; set; }

            [JsonProperty("skillPoints")]
            public int SkillPoints { get; set; }
        }

        /// <summary>
        /// Combines a fighter's product and instance IDs with its masteries, decks and character
        /// info, all under lowercase JSON names.
        /// </summary>
        public class Fighter
        {
            [JsonProperty("productid")]
            public string FighterProductId { get; set; }

            [JsonProperty("instanceid")]
            public string FighterInstanceId { get; set; }

            [JsonProperty("masteryInfo")]
            public BackendMastery MasteryInfo { get; set; }

            [JsonProperty("decks")]
            public System.Collections.Generic.List<Deck> Decks { get; set; }

            [JsonProperty("characterInfo")]
            public Character CharacterInfo { get; set; }
        }

        /// <summary>
        /// A product ID together with a dictionary of string custom data.
        /// </summary>
        public class CustomDataItem
        {
            [JsonProperty("productid")]
            public string ProductId { get; set; }

            [JsonProperty("customdata")]
            public System.Collections.Generic.Dictionary<string, string> CustomData { get; set; }
        }

        /// <summary>
        /// The nested Deck used by BuildDeck. Its Cards hold backend card product IDs, which
        /// ConstructCards turns into numeric IDs.
        /// </summary>
        public class Deck
        {
            [JsonProperty("guid")]
            public string Guid { get; set; }

            [JsonProperty("id")]
            public int Id { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("active")]
            public bool Active { get; set; }

            [JsonProperty("cards")]
            public System.Collections.Generic.List<string> Cards { get; set; }
        }

        /// <summary>
        /// Parsed from "getMasteries". BuildMasteryInfos receives the MasteryIds together with the
        /// Guid.
        /// </summary>
        public class BackendMastery
        {
            [JsonProperty("guid")]
            public string Guid { get; set; }

            [JsonProperty("masteryIds")]
            public System.Collections.Generic.List<string> MasteryIds { get; set; }
        }

        /// <summary>
        /// The request body built by Arbitrate. Its public fields are serialized under their own
        /// names. Only one of story, challenge and liveEvent is set, depending on origin.
        /// </summary>
        public class ArbitrateInfo
        {
            public int matchResult;
            public int origin;
            public string fighterInstanceId;
            public HealthArbitrateInfo health;
            public StoryArbitrateInfo story;
            public ChallengeArbitrateInfo challenge;
            public LiveEventArbitrateInfo liveEvent;
            public AchievementsArbitrateInfo achievements;

            /// <summary>
            /// Fighter IDs and initial and current HP for both sides, taken from fighter slots 0
            /// and 1.
            /// </summary>
            public class HealthArbitrateInfo
            {
                public int playerFighterId;
                public int playerInitialHP;
                public int playerCurrentHp;
                public int opponentFighterId;
                public int opponentInitialHp;
                public int opponentCurrentHp;
            }
            /// <summary>
            /// The chapter and node of a story battle.
            /// </summary>
            public class StoryArbitrateInfo
            {
                public int chapterId;
                public int nodeId;
            }
            /// <summary>
            /// The key of a dojo challenge.
            /// </summary>
            public class ChallengeArbitrateInfo
            {
                public string challengeId;
            }
            /// <summary>
            /// The live event's definition ID and instance ID.
            /// </summary>
            public class LiveEventArbitrateInfo
            {
                public int liveEventMetaId;
                public string liveEventId;
            }
            /// <summary>
            /// The highest combo from the battle log, as an unsigned integer.
            /// </summary>
            public class AchievementsArbitrateInfo
            {
                public uint maxCombo;
            }
        }

        /// <summary>
        /// Two read-only values whose private setters JSON deserialization fills through the
        /// JsonProperty attributes.
        /// </summary>
        [System.Serializable]
        public class ResultAugmented
        {
            [JsonProperty("attackerId")]
            public string AttackerId { get; private set; }

            [JsonProperty("result")]
            public int Result { get; private set; }
        }
    }

}
