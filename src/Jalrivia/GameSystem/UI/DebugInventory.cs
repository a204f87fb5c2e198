/*
 * Debug panel that grants a chosen fighter to the player. On Start it labels every fighter from
 * GameDataStore by name, id and rarity, keeps a label-to-definition map, and fills the dropdown
 * with those labels; GrantFighter maps the selected label back and asks FightingService for the
 * debug grant.
 */
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Base;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.DataAccess;


namespace Jalrivia.GameSystem.UI
{
    using UnityEngine.UI;


    public class DebugInventory : BaseMonoBehaviour
    {
        public Dropdown FighterDropdown;

        private FightingService fightingService;

        /// <summary>
        /// Keyed by the exact dropdown label, so the selected option's text finds its fighter; two
        /// fighters with identical labels would make Add throw.
        /// </summary>
        private Dictionary<string, FighterDefinition> fighterLookup = new Dictionary<string, FighterDefinition>();

        private void Start()
        {
            Initialize();
        }

        public void GrantFighter()
        {

            FighterDefinition grantFighterDefinition = null;

            if (!fighterLookup.TryGetValue(FighterDropdown.options[FighterDropdown.value].text, out grantFighterDefinition))
            {
                D.Log("Couldn't find fighter for grant");
                return;
            }

            // The grant id is the fighter Id with a prefix, e.g. Id 12 is sent as FIGH-12; the
            // callback only logs.
            fightingService.GrantFighterDebugCall(string.Format("FIGH-{0}", grantFighterDefinition.Id), () =>
            {
                D.Log(string.Format("Fighter {0} granted", grantFighterDefinition.Name));
            });
        }

        public void GrantFighter_All()
        {
        }

        private void Initialize()
        {

            fighterLookup.Clear();

            fightingService = FightingService.Instance;

            List<FighterDefinition> fighters = GameDataStore.Instance.FighterMap.Values.ToList();

            foreach (FighterDefinition fighter in fighters)
            {
                this.fighterLookup.Add(string.Format("{0} - {1} - Rarity {2}", fighter.Name, fighter.Id, fighter.Rarity), fighter);
            }

            FighterDropdown.ClearOptions();
            FighterDropdown.AddOptions(this.fighterLookup.Keys.ToList());
        }
    }
}
