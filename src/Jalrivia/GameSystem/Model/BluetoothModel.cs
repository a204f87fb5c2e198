/*
 * Holds the Bluetooth screen state: the current mode, whether the modes are set up, and whether
 * dummy data replaces the real account. With IsDummyUsed set, the user name and id come from
 * locally saved debug values, and the fighter list is built from the first debug character table.
 * Otherwise all three come from the account and fighting services.
 */
namespace Jalrivia.GameSystem.Model
{
    using static ZalviDor.Common.BattleContext;
    using Definitions;
    using Services;
    using Shared.Base;
    using Shared.GameAPIService.PlayerAPI;
    using Shared.GameAPIService.InventoryAPI;
    using Shared.Utilities;
    using System.Collections.Generic;
    using UnityEngine;
    using ZalviDor.ElbeTo;

    public class BluetoothModel : BaseModel
    {

        private BluetoothMode mode;
        public BluetoothMode Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
            }
        }
        public List<BattleTestMenuRoot.BluetoothCharacterDB> bluetoothDB = new List<BattleTestMenuRoot.BluetoothCharacterDB>();
        public bool ModesInitialized { get; set; }
        public bool IsDummyUsed { get; set; }

        public string GetUserName()
        {
            if (IsDummyUsed == true)
            {
                // PlayerPrefs.GetString returns an empty string when the key has never been saved.
                return PlayerPrefs.GetString(InputBluetoothDebugName.BLUETOOTH_DEBUG_NAME_KEY);
            }

            return UserAccountService.Instance.UserName.Value;
        }

        public string GetUserId()
        {
            if (IsDummyUsed == true)
            {
                return PlayerPrefs.GetString(InputBluetoothDebugName.BLUETOOTH_DEBUG_USER_ID_KEY);
            }

            return ServiceLocator.Get<IPlayer>().UserId;
        }

        public ObservableList<FighterInfo> GetFighterInfos()
        {
            if (IsDummyUsed == true)
            {
                var fighterInfos = new ObservableList<FighterInfo>();

                // Only the first table is read, so bluetoothDB needs at least one entry in dummy
                // mode.
                foreach (var data in bluetoothDB[0].bluetoothCharacterDB)
                {
                    // Each debug fighter is level 1, marked unlockable and given the table's
                    // element. It takes its clone name as its short name and gets an empty
                    // inventory item.
                    var fighter = BattleCoreMain.GenerateFighterInfo(data.chara_id, data.hp, data.rarity, 1, "userName");
                    fighter.FighterDefinition.Unlockable = true;
                    fighter.FighterDefinition.Element = (ElementDefinition.ElementType)data.element;
                    fighter.FighterDefinition.DisplayNameShort = fighter.GetCloneName();
                    fighter.InventoryItem = new InventoryItem();
                    fighterInfos.Add(fighter);
                }

                return fighterInfos;
            }

            return FightingService.Instance.PlayerInfo.Fighters;
        }
    }
}
