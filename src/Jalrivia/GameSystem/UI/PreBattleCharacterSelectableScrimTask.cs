/*
 * Tutorial step that picks, among up to three pre-battle widgets named SelectFighterWidget_0 to
 * SelectFighterWidget_2, the first whose fighter rarity equals SelectableCharacterRarity. It makes
 * that widget the selectable target with a click or toggle listener and builds the scrim with the
 * view manager's GUI camera. The search is skipped once a target exists, and when no widget
 * matches, no scrim is made.
 */
using UnityEngine;
using NodeCanvas.Framework;
using HutongGames.PlayMaker;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Views;
using Jalrivia.Shared.Views.Widgets;
using UnityEngine.UI;
using PlayMaker;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;
using Jalrivia.Shared.Utilities;

namespace Jalrivia.GameSystem.UI
{
    public class PreBattleCharacterSelectableScrimTask : SelectableScrimTask
    {
        public int SelectableCharacterRarity;

        protected override void CheckCreateScrim()
        {
            FindSelectableRarity();
            if (SelectableObject != null)
            {
                CreateScrim(Singleton<ViewManager>.Instance.GUICamera);
            }
        }

        protected void FindSelectableRarity()
        {
            if (SelectableObject == null)
            {
                for (uint i = 0, len = 3; i < len; ++i)
                {
                    string name = string.Format("SelectFighterWidget_{0}", i);
                    // GameObject.Find returns only active objects, so a hidden widget is skipped
                    // as if it were missing.
                    GameObject newSelectableGameobject = GameObject.Find(name);
                    if (newSelectableGameobject == null)
                    {
                        continue;
                    }

                    CharacterInfoWidget fighterWidgetComponent = newSelectableGameobject.GetComponent<CharacterInfoWidget>();
                    // Widgets without the component or without fighter info never match, so an
                    // empty slot is never picked, even at rarity 0.
                    if (fighterWidgetComponent != null && fighterWidgetComponent.FighterInfo != null && fighterWidgetComponent.FighterInfo.FighterRarity == SelectableCharacterRarity)
                    {
                        SelectableName = name;
                        SelectableObject = newSelectableGameobject;
                        // A Button wins over a Toggle; a match with neither is still targeted but
                        // gets no listener.
                        button = SelectableObject.GetComponent<Button>();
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
                        break;
                    }
                }
            }
        }
    }
}
