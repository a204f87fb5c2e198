/*
 * Defines the fighter actions, five cards, two moves, charge, block and basic attack, and maps
 * each to a battle-core input key value and to a motion name. Both maps are static and built on
 * the first lookup, then reused for every later call.
 */
namespace ZalviDor.Common
{
    public class FighterActionEnum
    {
        public enum eAction
        {
            Card1 = 0,
            Card2,
            Card3,
            Card4,
            Card5,
            MoveLeft,
            MoveRight,
            Charge,
            Block,
            BasicAttack,

            /// <summary>
            /// Count marker, not an action; it has no entry in either map, so looking it up throws
            /// KeyNotFoundException.
            /// </summary>
            NumActions
        }

        private static System.Collections.Generic.Dictionary<eAction, ZalviDor.BattleCore.CharacterInput.KeyValueEnum> actionKeyMap = null;
        private static System.Collections.Generic.Dictionary<eAction, string> actionMotionNameMap = null;
        public static ZalviDor.BattleCore.CharacterInput.KeyValueEnum KeyFromAction(eAction action)
        {
            // Built on first lookup; afterwards the same dictionary is reused.
            if(actionKeyMap == null)
                BuildKeyDictionary();
            return actionKeyMap[action];
        }

        public static string MotionNameFromAction(eAction action)
        {
            if(actionMotionNameMap == null)
                BuildMotionDictionary();
            return actionMotionNameMap[action];
        }

        public static bool IsCard(eAction action)
        {
            // Relies on Card1 to Card5 being the contiguous values 0 to 4 at the start of the
            // enum; inserting an action among them would change this range.
            return action >= FighterActionEnum.eAction.Card1 && action <= FighterActionEnum.eAction.Card5;
        }

        private static void BuildKeyDictionary()
        {
            actionKeyMap = new System.Collections.Generic.Dictionary<eAction, ZalviDor.BattleCore.CharacterInput.KeyValueEnum>();

            actionKeyMap.Add(eAction.MoveLeft, ZalviDor.BattleCore.CharacterInput.KeyValueEnum.kLeft);
            actionKeyMap.Add(eAction.MoveRight, ZalviDor.BattleCore.CharacterInput.KeyValueEnum.kRight);
            actionKeyMap.Add(eAction.Block, ZalviDor.BattleCore.CharacterInput.KeyValueEnum.kBlock);
            // Charge and BasicAttack map to the same combined flags, attack plus charging, so the
            // key value alone cannot tell them apart.
            actionKeyMap.Add(eAction.Charge, ZalviDor.BattleCore.CharacterInput.KeyValueEnum.kAtack1 | ZalviDor.BattleCore.CharacterInput.KeyValueEnum.kCharging);
            actionKeyMap.Add(eAction.BasicAttack, ZalviDor.BattleCore.CharacterInput.KeyValueEnum.kAtack1 | ZalviDor.BattleCore.CharacterInput.KeyValueEnum.kCharging);
            // Card N maps to big attack N, so Card3 sends kBigAttack3.
            actionKeyMap.Add(eAction.Card1, ZalviDor.BattleCore.CharacterInput.KeyValueEnum.kBigAttack1);
            actionKeyMap.Add(eAction.Card2, ZalviDor.BattleCore.CharacterInput.KeyValueEnum.kBigAttack2);
            actionKeyMap.Add(eAction.Card3, ZalviDor.BattleCore.CharacterInput.KeyValueEnum.kBigAttack3);
            actionKeyMap.Add(eAction.Card4, ZalviDor.BattleCore.CharacterInput.KeyValueEnum.kBigAttack4);
            actionKeyMap.Add(eAction.Card5, ZalviDor.BattleCore.CharacterInput.KeyValueEnum.kBigAttack5);
        }

        private static void BuildMotionDictionary()
        {
            actionMotionNameMap = new System.Collections.Generic.Dictionary<eAction, string>();

            actionMotionNameMap.Add(eAction.MoveLeft,       "Swipe_step_backward");
            actionMotionNameMap.Add(eAction.MoveRight,      "Swipe_step_forward");
            actionMotionNameMap.Add(eAction.Block,          "guard_start_LeftPanel");
            actionMotionNameMap.Add(eAction.Charge,         "Hold_dash_attack");
            actionMotionNameMap.Add(eAction.BasicAttack,    "attack_short_combo");
            // All five cards share the same "skill_" string, so this map alone does not
            // distinguish one card from another.
            actionMotionNameMap.Add(eAction.Card1,          "skill_");
            actionMotionNameMap.Add(eAction.Card2,          "skill_");
            actionMotionNameMap.Add(eAction.Card3,          "skill_");
            actionMotionNameMap.Add(eAction.Card4,          "skill_");
            actionMotionNameMap.Add(eAction.Card5,          "skill_");
        }
    }
}
