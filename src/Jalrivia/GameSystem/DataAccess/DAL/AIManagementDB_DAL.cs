/*
 * Holds one row of CPU fight tuning, mostly integer odds, counter odds and an HP threshold for a
 * management group, and turns it on request into an AIManagementDBDefinition built from the whole
 * row. Both the interface Id() and the typed Id() key the row by the integer id.
 */
using System;
using UnityEngine;
using Jalrivia.Shared.DataAccess;
using Jalrivia.GameSystem.Definitions;

namespace Jalrivia.GameSystem.DataAccess.DAL
{
    [Serializable]
    public class AIManagementDB_DAL : DALObject
    {
        public string GOOGLEFU_ID;
        public int id = 0;
        public int cpu_management_group_id = 0;
        public int threshold_hp = 0;
        public int odds_normal_attack = 0;
        public int odds_tap_combo = 0;
        public int odds_hold = 0;
        public int odds_card = 0;
        public int odds_finish_blow = 0;
        public int odds_special_attack = 0;
        public int opponent_down_ai_group_id = 0;
        public int counter_attack_by_guard_odds = 0;
        public int counter_hold_odds = 0;
        public int counter_card_odds = 0;
        public int counter_special_attack_by_guard_odds = 0;
        public int counter_back = 0;
        public int biattack_air = 0;
        public int biattack_stun = 0;
        public int biattack_guard_stun = 0;
        public int counter_attack_by_card_odds = 0;
        public int standup_guard_odds = 0;

        #region implemented members of DALObject

        /// <summary>
        /// The DALObject members are explicit so they can return object while the public Id() and
        /// Instantiate() below return typed values, since C# cannot overload on return type alone.
        /// </summary>
        object DALObject.Instantiate()
        {
            return Instantiate();
        }

        /// <summary>
        /// The int is boxed here, so callers comparing keys through the interface must compare by
        /// value, not by reference.
        /// </summary>
        object DALObject.Id()
        {
            return id;
        }

        #endregion


        public int Id()
        {
            return id;
        }

        public AIManagementDBDefinition Instantiate()
        {
            return new AIManagementDBDefinition (this);
        }

    }
}
