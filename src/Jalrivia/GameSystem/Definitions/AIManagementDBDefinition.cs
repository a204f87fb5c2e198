/*
 * Holds one AI management row as public integer fields, each copied unchanged from the same-named
 * member of the data-access object. The group ids cpu_management_group_id and
 * opponent_down_ai_group_id are kept as raw integers, and nothing here looks them up in other
 * tables. The class only stores values, so any meaning or limit for the HP threshold, odds and
 * counter fields is left to the code that reads them.
 */
using Jalrivia.GameSystem.DataAccess.DAL;

namespace Jalrivia.GameSystem.Definitions
{
    public class AIManagementDBDefinition
    {
        public int id;
        public int cpu_management_group_id;
        public int threshold_hp;
        /// <summary>
        /// The odds_ fields are copied as-is; nothing here scales them, clamps them or checks that
        /// they add up to any total.
        /// </summary>
        public int odds_normal_attack;
        public int odds_tap_combo;
        public int odds_hold;
        public int odds_card;
        public int odds_finish_blow;
        public int odds_special_attack;
        public int opponent_down_ai_group_id;
        public int counter_attack_by_guard_odds;
        public int counter_hold_odds;
        public int counter_card_odds;
        public int counter_special_attack_by_guard_odds;
        public int counter_back;
        public int biattack_air;
        public int biattack_stun;
        public int biattack_guard_stun;
        public int counter_attack_by_card_odds;
        public int standup_guard_odds;

        /// <summary>
        /// Assignment order does not matter, because each field reads only its own member of dal
        /// and no field depends on another.
        /// </summary>
        public AIManagementDBDefinition(AIManagementDB_DAL dal)
        {
            id = dal.id;
            cpu_management_group_id = dal.cpu_management_group_id;
            threshold_hp = dal.threshold_hp;
            odds_normal_attack = dal.odds_normal_attack;
            odds_tap_combo = dal.odds_tap_combo;
            odds_hold = dal.odds_hold;
            odds_card = dal.odds_card;
            odds_finish_blow = dal.odds_finish_blow;
            odds_special_attack = dal.odds_special_attack;
            opponent_down_ai_group_id = dal.opponent_down_ai_group_id;
            counter_attack_by_guard_odds = dal.counter_attack_by_guard_odds;
            counter_hold_odds = dal.counter_hold_odds;
            counter_card_odds = dal.counter_card_odds;
            counter_special_attack_by_guard_odds = dal.counter_special_attack_by_guard_odds;
            counter_back = dal.counter_back;
            biattack_air = dal.biattack_air;
            biattack_stun = dal.biattack_stun;
            biattack_guard_stun = dal.biattack_guard_stun;
            counter_attack_by_card_odds = dal.counter_attack_by_card_odds;
            standup_guard_odds = dal.standup_guard_odds;
        }
    }
}
