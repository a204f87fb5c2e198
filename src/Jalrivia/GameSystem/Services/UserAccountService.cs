/*
 * Holds the player's name, wallet and level, and answers whether level-locked features are open.
 * Initialize creates the wallet and the observable values and subscribes to augmented server
 * responses. It then fetches the user name, refreshes the wallet, computes the level from wallet
 * XP and builds the feature-to-level map before calling OnSuccess; a failure at any step goes to
 * OnFail instead. Level and the XP floors are recomputed only through UpdateAccount, while wallet
 * changes carried in augmented responses are written straight into the wallet. Feature lookups
 * read the map built during Initialize, so until it finishes they find no unlock level.
 */
using System.Collections.Generic;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.GameAPIService;
using Jalrivia.Shared.GameAPIService.PlayerAPI;
using Jalrivia.Shared.Base;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using System.Linq;
using Jalrivia.Shared.Utilities;
using Jalrivia.GameSystem.UI;

namespace Jalrivia.GameSystem.Services
{
    public class UserAccountService : BaseMonoBehaviour
    {
        #region singleton
        private static UserAccountService instance;
        public static UserAccountService Instance
        {
            get
            {
                // The instance is resolved on first access and cached, and the locator is asked
                // again only while the cached value is null.
                if (instance == null)
                {
                    instance = ServiceLocator.Get<UserAccountService>();
                }
                return instance;
            }
        }
        #endregion

        public ObservableValue<string> UserName { get; set; }
        public ObservableValue<int> Level;
        public WalletInfo Wallet; //as of now, this is the only component that publicly exposes the wallet info so we can ensure daat consistency.


        private IPlayer playerService;
        /// <summary>
        /// These XP floors are set by CalculateLevel and stay 0 until the first calculation.
        /// </summary>
        private int currentLevelXPFloor;
        private int nextLevelXPFloor;
        private int prevLevelXPFloor;
        /// <summary>
        /// Maps each feature to the Value of the first level found that lists it. It is filled
        /// during Initialize and never cleared.
        /// </summary>
        private Dictionary<LevelDefinition.eLevelLockedFeature, int> featureLevelMap = new Dictionary<LevelDefinition.eLevelLockedFeature, int>();

        public void Initialize(PlayerInfo aPlayerInfo, System.Action OnSuccess, System.Action<string> OnFail)
        {
            Wallet = new WalletInfo();
            Messenger.AddListener<AuxiliarResponseData>(AugmentedResponseService.AugmentedResponseMessage, OnAugmentedResponse);

            Level = new ObservableValue<int>();
            UserName = new ObservableValue<string>();
            playerService = ServiceLocator.Get<IPlayer>();
            playerService.GetUserName(
                userName =>
                {
                    UserName.Value = userName;
                    // The account is refreshed only after the name arrives, and the feature map is
                    // built only after the level is known, so OnSuccess means the name, wallet,
                    // level and map are all ready.
                    UpdateAccount(
                        () =>
                        {
                            BuildFeatureLevelMap();
                            OnSuccess();
                        },
                        OnFail);
                },
                error =>
                {
                    OnFail(error.ErrorMessage);
                },
                (error, retryCallback) =>
                {
                    DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);

                    return true;
                });
        }

        public void UpdateAccount(System.Action OnSuccess, System.Action<string> OnFail)
        {
            Wallet.UpdateInfo(
                () =>
                {
                    // CalculateLevel runs after the wallet refresh so that it reads the new XP.
                    CalculateLevel();
                    OnSuccess();
                },
                OnFail);
        }

        /// <summary>
        /// Hands back the floors from the most recent CalculateLevel through the ref arguments, and
        /// ignores the values passed in.
        /// </summary>
        public void GetXPBounds(ref int currentMin, ref int nextMin, ref int prevMin)
        {
            currentMin = currentLevelXPFloor;
            nextMin = nextLevelXPFloor;
            prevMin = prevLevelXPFloor;
        }

        public void AccountNameChanged(string name, System.Action<string> OnSuccess, System.Action<string> OnFail)
        {
            playerService.SetUserName(
                name,
                OnSuccess,
                error =>
                {
                    OnFail(error.ErrorMessage);
                },
                (error, retryCallback) =>
                {
                    DialogModel.ShowTryAgainDialog(error.ErrorMessage, retryCallback);

                    return true;
                });
        }

        public int GetLevelForUnlock(LevelDefinition.eLevelLockedFeature feature)
        {
            int level;
            if (!featureLevelMap.TryGetValue(feature, out level))
            {
                // -1 marks a feature that no level definition lists, or any feature queried before
                // BuildFeatureLevelMap has run.
                level = -1;
            }
            return level;
        }

        public bool IsFeatureUnlocked(LevelDefinition.eLevelLockedFeature feature)
        {
            int unlockLevel = GetLevelForUnlock(feature);
            // Example: a feature unlocked at level 5 is open at Level 5 or higher and closed at
            // Level 4.
            if(unlockLevel >= 0)
            {
                return Level.Value >= unlockLevel;
            }

            // An unknown feature is logged as an error and treated as unlocked.
            D.Error("Failed to get unlock level for feature {0}", feature.ToString());

            return true;
        }

        #region callBacks

        private void OnAugmentedResponse(AuxiliarResponseData data)
        {
            // Responses without wallet data are skipped. Each currency key and amount is handed to
            // the wallet, and the level is not recalculated here.
            if (data.WalletUpdate != null)
            {
                foreach (KeyValuePair<string, int> currencyKV in data.WalletUpdate)
                {
                    Wallet.UpdateWallet(currencyKV.Key, currencyKV.Value);
                }
            }
        }

        #endregion

        /// <summary>
        /// Treats allLevels as sorted by ascending XPMin. The level is the Value of the last entry
        /// whose XPMin XP reaches. Example: with XPMin 0, 100 and 250 and XP 120, the result is the
        /// 100 entry's Value, with current floor 100, next floor 250 and previous floor 0.
        /// </summary>
        private void CalculateLevel()
        {
            GameDataStore gameDataStoreInstance = GameDataStore.Instance;
            List<LevelDefinition> allLevels = gameDataStoreInstance.LevelsMap.Values.ToList();

            // The level stays 0 if the list is empty or the first XPMin is above XP. In that case
            // the current and previous floors keep their earlier values.
            int currentLevel = 0;
            int prevLevel = Level.Value;
            for (int i = 0; i < allLevels.Count; i++)
            {
                // nextLevelXPFloor is written before the break test, so it ends as the first XPMin
                // above XP. If XP reaches every entry, it ends equal to the last XPMin. Example:
                // with XPMin 0, 100 and 250 and XP 300, the current and next floors are both 250
                // and the previous floor is 100.
                nextLevelXPFloor = allLevels[i].XPMin;
                if (allLevels[i].XPMin > Wallet.XP)
                {
                    break;
                }

                currentLevel = allLevels[i].Value;
                currentLevelXPFloor = allLevels[i].XPMin;
                if (i == 0)
                {
                    prevLevelXPFloor = 0;
                }
                else
                {
                    prevLevelXPFloor = allLevels[i - 1].XPMin;
                }

            }

            //Only update our value if it has changed.
            if (prevLevel != currentLevel)
            {
                Level.Value = currentLevel;
                // The broadcast fires on any change of the level, including a drop.
                Messenger.Broadcast("PlayerLevelUpMsg", currentLevel);
            }
        }

        private void BuildFeatureLevelMap()
        {
            GameDataStore gameDataStoreInstance = GameDataStore.Instance;
            List<LevelDefinition> allLevels = gameDataStoreInstance.LevelsMap.Values.ToList();
            // Levels are visited in LevelsMap's value order, and ContainsKey keeps the first level
            // seen for each feature. It also keeps a repeated Initialize from throwing on a
            // duplicate key in Add.
            for (int i = 0; i < allLevels.Count; ++i)
            {
                LevelDefinition currLevel = allLevels[i];
                for (int j = 0; j < currLevel.UnlockedFeatureArray.Count; ++j)
                {
                    if(!featureLevelMap.ContainsKey(currLevel.UnlockedFeatureArray[j]))
                    {
                        featureLevelMap.Add(currLevel.UnlockedFeatureArray[j], currLevel.Value);
                    }
                }
            }

        }
    }
}
