/*
 * Tutorial step that looks among the scene's character info widgets whose object names contain
 * SelectablePartialName for the first one that satisfies every entry in Constraints. It registers
 * that widget as the selectable target with a click or toggle listener, then builds the scrim with
 * the view manager's GUI camera. The search runs only while no target is set, so once a widget is
 * found, later calls keep it. Constraints combine as AND, and the rarity and index tests read the
 * RarityLevel and Index fields.
 */
using System;
using System.Collections.Generic;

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
using System.Linq;
using Jalrivia.Shared.Utilities;

namespace Jalrivia.GameSystem.UI
{
    public class FighterGridSelectableScrimTask : SelectableScrimTask
    {
        /// <summary>
        /// NotFullHealth, RarityLevel and IsKOed all require FighterInfo to be present, so an empty
        /// slot never passes them.
        /// </summary>
        public enum eSelectionConstraint
        {
            None = -1,
            NotFullHealth = 0,
            FighterIsNull = 1,
            FighterNotNull = 2,
            RarityLevel = 3,
            Index = 4,
            IsKOed = 5
        }

        public int RarityLevel;
        public int Index;
        public string SelectablePartialName = "SelectFighterWidget_";
        public List<eSelectionConstraint> Constraints = new List<eSelectionConstraint>();

        protected override void CheckCreateScrim()
        {
            CheckConstraint();
            // If no widget matches, no scrim is created on this call.
            if (SelectableObject != null)
            {
                CreateScrim(Singleton<ViewManager>.Instance.GUICamera);
            }
        }

        protected void CheckConstraint()
        {
            if (SelectableObject == null)
            {
                // FindObjectsOfType returns only active widgets, in no guaranteed order, so when
                // several match, this code does not fix which one becomes the target.
                CharacterInfoWidget[] fighters = GameObject.FindObjectsOfType<CharacterInfoWidget>();

                for (uint i = 0; i < fighters.Length; ++i)
                {
                    CharacterInfoWidget fighter = fighters[i];
                    if (!fighter.name.Contains(SelectablePartialName))
                    {
                        continue;
                    }

                    // Starts false, so an empty Constraints list makes no widget selectable; add
                    // None to accept any widget whose name matches.
                    bool isSelectable = false;
                    for (int c = 0; c < Constraints.Count; ++c)
                    {
                        switch (Constraints[c])
                        {
                            case eSelectionConstraint.None:
                                {
                                    isSelectable = true;
                                    break;
                                }
                            case eSelectionConstraint.FighterIsNull:
                                {
                                    isSelectable = (fighter.FighterInfo == null);
                                    break;
                                }
                            case eSelectionConstraint.FighterNotNull:
                                {
                                    isSelectable = (fighter.FighterInfo != null);
                                    break;
                                }
                            case eSelectionConstraint.NotFullHealth:
                                {
                                    isSelectable = fighter.FighterInfo != null && fighter.FighterInfo.FighterHPCurrent < fighter.FighterInfo.FighterHPMax;
                                    break;
                                }
                            case eSelectionConstraint.RarityLevel:
                                {
                                    isSelectable = fighter.FighterInfo != null && fighter.FighterInfo.FighterRarity == RarityLevel;
                                    break;
                                }
                            case eSelectionConstraint.Index:
                                {
                                    isSelectable = fighter.ItemIndex == Index;
                                    break;
                                }
                            case eSelectionConstraint.IsKOed:
                                {
                                    isSelectable = fighter.FighterInfo != null && fighter.FighterInfo.FighterKnockedOut;
                                    break;
                                }
                            // Values outside the enum leave isSelectable as the previous
                            // constraint set it. As the first entry, such a value leaves it false,
                            // so the widget is rejected.
                            default:
                                {
                                    break;
                                }
                        }

                        // The first failing constraint stops the check. For example,
                        // [FighterNotNull, RarityLevel] with RarityLevel 3 accepts only filled
                        // slots of rarity 3.
                        if (!isSelectable)
                        {
                            break;
                        }
                    }

                    if (isSelectable)
                    {
                        SelectableName = fighter.name;
                        SelectableObject = fighter.gameObject;
                        // A Button is preferred, and a Toggle is looked up only when there is no
                        // Button. A widget with neither still becomes the target but gets no
                        // listener.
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
