/*
 * Scrim tutorial step whose target is the first fighter selection widget, of SelectFighterWidget_0
 * to _2, whose fighter is below its maximum HP. The search repeats on every base update until a
 * match is found. On a match it hooks the widget's Button click, or its Toggle change if there is
 * no Button, to Selected, and the scrim is built around that widget.
 */
using UnityEngine;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using ZalviDor.Common;
using NodeCanvas.Framework;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    //Determines whether or not any of the modal cards are not full health
    public class NotFullHealthSelectableScrimTask : SelectableScrimTask
    {
        /// <summary>
        /// Replaces the base name lookup; unlike the base path, no tap-delay timer is started and
        /// input is not disabled.
        /// </summary>
        protected override void CheckCreateScrim()
        {
            FindNotFullHealth();

            if (SelectableObject != null)
            {
                CreateScrim(ViewManager.Instance.GUICamera);
            }
        }

        protected void FindNotFullHealth()
        {
            if (SelectableObject == null)
            {
                // Three widgets are checked, with index suffixes 0, 1 and 2.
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
                    // For example, a fighter at 80 of 100 HP qualifies, while one at 100 of 100 is
                    // skipped.
                    if (infoWidget != null && infoWidget.FighterInfo.FighterHPCurrent < infoWidget.FighterInfo.FighterHPMax)
                    {
                        SelectableName = name;
                        SelectableObject = mobileWidget;
                        button = SelectableObject.GetComponent<Button>();
                        // A Button takes precedence; a Toggle is used only when no Button is
                        // present, which matches the order in which the base OnStop removes
                        // listeners.
                        if (button != null)
                        {
                            button.onClick.AddListener(Selected);
                        }
                        else
                        {
                            toggle = SelectableObject.GetComponent<Toggle>();
                            if (toggle != null)
                            {
                                toggle.onValueChanged.AddListener(Selected);
                            }
                        }
                        // The search stops at the first match, so later widgets are not examined.
                        return;
                    }
                }
            }
        }
    }
}
