/*
 * A snapshot of the fight state that input chains are matched against: the distance to the
 * opponent plus each fighter's battle core flag arrays. UpdateContext refreshes it from the live
 * player interfaces, and the copy constructor makes an independent snapshot for recorded events.
 */
using ZalviDor.BattleCore;
using ZalviDor.Common;
using UnityEngine;

namespace ZalviDor.GameSystem.FighterCloning
{
    public class InputContext
    {
        public float Distance;
        public bool[] StateFlags;
        public bool[] OpponentFlags;

        public InputContext()
        { }

        /// <summary>
        /// Array sizes are taken from other.StateFlags and other.OpponentFlags, so both arrays must be non-null.
        /// </summary>
        public InputContext(InputContext other)
        {
            // StateFlags is still null in a new instance here, so both arrays are always allocated
            // with other's lengths.
            if (StateFlags == null)
            {
                StateFlags = new bool[other.StateFlags.Length];
                OpponentFlags = new bool[other.OpponentFlags.Length];
            }

            Distance = other.Distance;
            // Values are copied, so later changes to other do not reach this snapshot.
            other.StateFlags.CopyTo(StateFlags, 0);
            other.OpponentFlags.CopyTo(OpponentFlags, 0);
        }

        public void UpdateContext(FighterContext fighter, FighterContext opponent)
        {
            // When either interface is missing, the previous values are kept.
            if (fighter.BattleCoreInterface == null || opponent == null || opponent.BattleCoreInterface == null)
                return;

            bool[] myFlags = fighter.BattleCoreInterface.getFlagArray();
            // StateFlags must already be non-null; the array is reallocated only when the length
            // changes and is otherwise reused.
            if (myFlags.Length != StateFlags.Length)
            {
                StateFlags = new bool[myFlags.Length];
            }
            myFlags.CopyTo(StateFlags, 0);

            bool[] opponentFlags = opponent.BattleCoreInterface.getFlagArray();
            if (opponentFlags.Length != OpponentFlags.Length)
            {
                OpponentFlags = new bool[opponentFlags.Length];
            }
            opponent.BattleCoreInterface.getFlagArray().CopyTo(OpponentFlags, 0);

            // The distance comes from this fighter's interface.
            Distance = fighter.BattleCoreInterface.getEnemyDistance();
        }
    }
}
