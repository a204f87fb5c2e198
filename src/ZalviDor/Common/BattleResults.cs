using Newtonsoft.Json;
using Jalrivia.GameSystem;

using ZalviDor.BattleCore;

namespace ZalviDor.Common
{
    public class BattleResults
    {
        public enum ResultType
        {
            None = -1,
            Win = 0,
            Loss,
            Draw,

            NumResults
        }

        /// <summary>
        /// Kept out of JSON; the result is serialized through ResultAsInt instead.
        /// </summary>
        [JsonIgnore]

        public ResultType TypeOfResult = ResultType.None;

        public int ResultAsInt
        {
            get
            {
                return (int)TypeOfResult;
            }

            set
            {
                TypeOfResult = (ResultType)value;
            }
        }

        public BattleContext Context
        {
            get;
            set;
        }

        public GamePlayLog BattleLog
        {
            get;
            set;
        }

        public float BattleDuration
        {
            get;
            set;
        }

        public BattleResults(BattleContext context, GamePlayLog battleLog)
        {
            Context = context;
            BattleLog = battleLog;
        }

        public bool WasForced
        {
            get;
            set; 
        }

        public void CalculateResults()
        {
            // The winner is the fighter with strictly the highest HP. If the highest HP is shared,
            // or no HP is above zero, the result is a draw. For example, 50 vs 50 gives Draw.
            int winnerIndex = -1;
            int highestHP = 0;

            for (int i = 0; i < Context.Fighters.Count; i++)
            {
                FighterInfo fighter = Context.Fighters[i].Fighter;

                if (fighter.FighterHPCurrent > highestHP)
                {
                    highestHP = fighter.FighterHPCurrent;
                    winnerIndex = i;
                }
                else if (fighter.FighterHPCurrent == highestHP)
                {
                    winnerIndex = -1;
                }
            }

            // A forced result overrides the HP comparison.
            if (Context.ForcedResultType != ResultType.None)
            {
                TypeOfResult = Context.ForcedResultType;
            }
            else if (winnerIndex == 0)
			{
                TypeOfResult = ResultType.Win;
            }
			else if (winnerIndex == 1)
			{
                TypeOfResult = ResultType.Loss;
            }
			else
			{
                // Reached when the highest HP is shared or not above zero, or a fighter after index 1 has it.
                TypeOfResult = ResultType.Draw;
            }
        }
    }

}
