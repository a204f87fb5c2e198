/*
 * Shows numeric badges on UI elements for unread inbox messages, unclaimed achievements, ready
 * vault chests, fighter fragments and owned packs. Initialize must run before any Register,
 * because Register writes into CrumbObjs. Register stores the badge object and, for the five
 * handled types, subscribes an update handler to the matching data source. Each handler recomputes
 * its count, hides the badge at zero and otherwise shows it with the number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.Dlc;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.GameAPIService.Dlc;
using Jalrivia.Shared.GameAPIService.StoreAPI;
using Jalrivia.Shared.Network;
using Jalrivia.Shared.UI.Manager;
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.GameAPIService.InventoryAPI;

namespace Jalrivia.GameSystem.Services
{
    public class BreadcrumbsService : BaseMonoBehaviour, IBreadcrumbsService
    {
        private static BreadcrumbsService instance;

        /// <summary>
        /// Wraps a badge object and the first Text found among its components and children; First
        /// throws if there is none.
        /// </summary>
        [System.Serializable]
        public class CrumbObj {
            public Text Value;
            public GameObject GameObj;

            public CrumbObj(GameObject gameObj){
                GameObj = gameObj;

                Value = gameObj.GetComponentsInChildren<Text>().First();
            }
        }

        public static BreadcrumbsService Instance
        {
            get
            {
                if (instance == null)
                {
                    try
                    {
                        instance = ServiceLocator.Get<BreadcrumbsService>();
                    }
                    catch { }
                }

                return instance;
            }
        }
   
        public Dictionary<CrumbType, CrumbObj> CrumbObjs { get; private set; }


        [System.Serializable]
        public enum CrumbType
        {
            Default = 0,
            Inbox = 1,
            Achievements = 2,
            Fighters = 3,
            Vault = 4,
            FighterAndFragment = 5,
            PackInventory = 6
        }

        public void Initialize()
        {
            CrumbObjs = new Dictionary<CrumbType, CrumbObj>();
        }

        /// <summary>
        /// Registering a type again replaces its stored badge; Default and Fighters are stored but
        /// get no handler, so nothing updates them here.
        /// </summary>
        public void Register(CrumbType crumbType, GameObject gameObj)
        {
            CrumbObj crumbObj = new CrumbObj(gameObj);
            CrumbObjs[crumbType] = crumbObj;

            switch(crumbType)
            {
                case CrumbType.Inbox:
                    InboxSetup();
                    break;
                case CrumbType.Achievements:
                    AchievementsSetup();
                    break;
                case CrumbType.Vault:
                    VaultSetup();
                    break;
                case CrumbType.FighterAndFragment:
                    FragmentSetup();
                    break;
                case CrumbType.PackInventory:
                    PackInventorySetup();
                    break;
            }
        }

        void InboxSetup()
        {
            // Delegates to the same method on the same instance compare equal, so this drops any
            // earlier subscription and re-registering does not stack handlers.
            InboxService.Instance.InboxUpdated.Disconnect(new Action<bool>(InboxUpdated));
            InboxService.Instance.InboxUpdated.Connect(new Action<bool>(InboxUpdated), true);
        }

        void AchievementsSetup()
        {
            AchievementService.Instance.AchievementsUpdated.Disconnect(new Action<bool>(AchievementsUpdated));
            AchievementService.Instance.AchievementsUpdated.Connect(new Action<bool>(AchievementsUpdated), true);
        }

        void VaultSetup()
        {
            FightingService.Instance.PlayerInfo.Containers.Disconnect(new Action<List<ContainerInfo>>(VaultUpdated));
            FightingService.Instance.PlayerInfo.Containers.Connect(new Action<List<ContainerInfo>>(VaultUpdated), true);
        }

        void FragmentSetup()
        {
            FightingService.Instance.PlayerInfo.FighterFragments.Disconnect(new Action<List<FighterFragmentInfo>>(FragmentsUpdated));
            FightingService.Instance.PlayerInfo.FighterFragments.Connect(new Action<List<FighterFragmentInfo>>(FragmentsUpdated), true);
        }

        void PackInventorySetup()
        {
            FightingService.Instance.PlayerInfo.Inventory.Disconnect(new Action<Inventory>(PackInventoryUpdated));
            FightingService.Instance.PlayerInfo.Inventory.Connect(new Action<Inventory>(PackInventoryUpdated), true);
        }

        void InboxUpdated(bool updated){
            int inboxUnread = InboxService.Instance.NumberUnreadMessages();

            if (inboxUnread == 0) {
                CrumbObjs[CrumbType.Inbox].GameObj.SetActiveSafe(false);
                return;
            }

            CrumbObjs[CrumbType.Inbox].GameObj.SetActiveSafe(true);
            CrumbObjs[CrumbType.Inbox].Value.text = inboxUnread.ToString();
        }

        void AchievementsUpdated(bool updated){
            int unclaimedAchievements = AchievementService.Instance.NumberUnclaimedAchievements();

            if (unclaimedAchievements == 0) {
                CrumbObjs[CrumbType.Achievements].GameObj.SetActiveSafe(false);
                return;
            }

            CrumbObjs[CrumbType.Achievements].GameObj.SetActiveSafe(true);
            CrumbObjs[CrumbType.Achievements].Value.text = unclaimedAchievements.ToString();
        }

        /// <summary>
        /// A chest counts as ready once its remaining time at the current UTC moment is zero or
        /// less.
        /// </summary>
        void VaultUpdated(List<ContainerInfo> chests){
            int numberRewards = chests.Count(c => c.ContainerInventoryItem.GetSecondsRemaining(DateTime.UtcNow) <= 0);

            if (numberRewards == 0) {
                CrumbObjs[CrumbType.Vault].GameObj.SetActiveSafe(false);
                return;
            }

            CrumbObjs[CrumbType.Vault].GameObj.SetActiveSafe(true);
            CrumbObjs[CrumbType.Vault].Value.text = numberRewards.ToString();
        }

        /// <summary>
        /// A fragment of an unowned fighter counts once when its count reaches the definition's
        /// count; for an owned fighter, every fragment counts. Example: unowned 10/10 adds 1,
        /// unowned 4/10 adds 0, owned with 3 adds 3, total 4.
        /// </summary>
        void FragmentsUpdated(List<FighterFragmentInfo> fragments){
            int numberFragments = 0;
            PlayerInfo playerInfo = FightingService.Instance.PlayerInfo;
            for (int i = 0; i < fragments.Count; i++) {
                FighterFragmentInfo fragment = fragments[i];
                var fighter = playerInfo.Fighters.FirstOrDefault(x => x.FighterId == fragment.FighterInfo.FighterId);
                if (fighter == null && fragment.Count >= fragment.FragmentDefinition.Count)
                    ++numberFragments;
                else if (fighter != null)
                    numberFragments += (int)fragment.Count;
            }

            if (numberFragments == 0) {
                CrumbObjs[CrumbType.FighterAndFragment].GameObj.SetActiveSafe(false);
                return;
            }

            CrumbObjs[CrumbType.FighterAndFragment].GameObj.SetActiveSafe(true);
            CrumbObjs[CrumbType.FighterAndFragment].Value.text = numberFragments.ToString();
        }

        /// <summary>
        /// A null inventory leaves the badge as it was; otherwise the Count of every pack item is
        /// summed.
        /// </summary>
        void PackInventoryUpdated(Inventory inventory){
            if (inventory == null)
                return;
            
            List<PackContainerInventoryItem> packs = inventory.FindByType<PackContainerInventoryItem>().ToList();
            uint count = 0;
            for (int i = 0; i < packs.Count; i++)
            {
                count += packs[i].Count;
            }

            if (count == 0) {
                CrumbObjs[CrumbType.PackInventory].GameObj.SetActiveSafe(false);
                return;
            }

            CrumbObjs[CrumbType.PackInventory].GameObj.SetActiveSafe(true);
            CrumbObjs[CrumbType.PackInventory].Value.text = count.ToString();
        }
    }
}
