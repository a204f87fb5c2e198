/*
 * Tutorial condition that is true when any of the three fighter selection widgets shows a fighter
 * who is knocked out (with CheckIsKOed) or below maximum HP (without it). Missing widgets and
 * widgets with no fighter are skipped, and the result is false when none match.
 */
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using ZalviDor.Common;
using NodeCanvas.Framework;
using UnityEngine;

namespace Jalrivia.GameSystem.UI
{
    public class SelectFighterNotFullHealthConditional : ConditionTask
    {
        /// <summary>
        /// When true, only the knocked-out flag counts and HP is ignored.
        /// </summary>
        public bool CheckIsKOed = false;

        protected override bool OnCheck()
        {
            uint teamCount = 3;
            for (uint i = 0; i < teamCount; ++i)
            {
                string name = string.Format("SelectFighterWidget_{0}", i);
                GameObject mobileWidget = GameObject.Find(name);
                if (mobileWidget == null)
                {
                    continue;
                }
                CharacterInfoWidget infoWidget = mobileWidget.GetComponent<CharacterInfoWidget>();
                if (infoWidget != null && infoWidget.FighterInfo != null)
                {
                    if(CheckIsKOed)
                    {
                        if(infoWidget.FighterInfo.FighterKnockedOut)
                        {
                            return true;
                        }
                    }
                    else if(infoWidget.FighterInfo.FighterHPCurrent < infoWidget.FighterInfo.FighterHPMax)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
