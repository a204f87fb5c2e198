/*
 * Condition that asks the story, dojo or live event service, chosen by fight origin, for its
 * attackers, and returns true when that call gives a non-null result. A missing service instance
 * or any other origin value returns false.
 */
using UnityEngine;
using NodeCanvas.Framework;
using HutongGames.PlayMaker;

namespace Jalrivia.GameSystem.UI
{
    public class HasLockedAttackersConditional : ConditionTask
    {
        /// <summary>
        /// Selects which service is asked; only Story, DojoChallenge and LiveEvent are handled.
        /// </summary>
        public ZalviDor.Common.BattleContext.FightOrigin Mode;

        protected override bool OnCheck()
        {
            switch (Mode)
            {
                case ZalviDor.Common.BattleContext.FightOrigin.Story:
                    {
                        if (Jalrivia.GameSystem.Services.StoryService.Instance == null)
                        {
                            return false;
                        }

                        var fighters = Jalrivia.GameSystem.Services.StoryService.Instance.GetAttackers();

                        // Only null is tested, so an empty but non-null attackers result still
                        // returns true.
                        return fighters != null;
                    }

                case ZalviDor.Common.BattleContext.FightOrigin.DojoChallenge:
                    {
                        if (Jalrivia.GameSystem.Services.DojoService.Instance == null)
                        {
                            return false;
                        }

                        var fighters = Jalrivia.GameSystem.Services.DojoService.Instance.GetAttackers();

                        return fighters != null;
                    }

                case ZalviDor.Common.BattleContext.FightOrigin.LiveEvent:
                    {
                        if (Jalrivia.GameSystem.Services.LiveEventsService.Instance == null)
                        {
                            return false;
                        }

                        var fighters = Jalrivia.GameSystem.Services.LiveEventsService.Instance.GetAttackers();

                        return fighters != null;
                    }
            }

            // Reached for any FightOrigin other than the three handled above.
            return false;
        }
    }
}
