/*
 * Lays out an input chain's events as bars on a timeline and shows the details of one event. After
 * each refresh, the grid positions every item by its input and release frames relative to the
 * chain length and forwards selections to EventSelected. Each item colors itself by whether its
 * event carries a card id. Its details show the first action name matching the key bits, plus the
 * input and release times.
 */
using Jalrivia.Shared.Views.Components;
using Jalrivia.GameSystem;
using ZalviDor.Common;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ZalviDor.GameSystem.FighterCloning
{
    public class InputEventUIGrid : FillableGrid<InputEventUIItem>
    {
        public InputChain InputChain { get; set; }

        public Action<InputEventUIItem> EventSelected
        {
            get;
            set;
        }

        protected override void OnListRefreshed()
        {
            base.OnListRefreshed();

            // InputChain must be set before a refresh, because its length is read here for every
            // item.
            uint chainLength = InputChain.ChainLength;
            for (int i = 0; i < GridItems.Count; ++i)
            {
                GridItems[i].PerformLayout(chainLength);
            }
        }

        protected override void OnItemSelected(FillableGridItem obj)
        {
            base.OnItemSelected(obj);

            if (EventSelected != null)
            {
                EventSelected(obj as InputEventUIItem);
            }
        }
    }

    public class InputEventUIItem : FillableGridItem
    {
        public Text InputKey;
        public Text StartFrame;
        public Text EndFrame;
        public Image Background;
        public Color RegularColor;
        public Color CardColor;

        public InputChain.InputEvent InputEvent
        {
            get
            {
                return GridObject as InputChain.InputEvent;
            }
        }

        public void PerformLayout(uint chainLength)
        {
            InputChain.InputEvent inputEvent = InputEvent;

            // Events whose card id equals InvalidCardId get the regular color, and all others get
            // the card color.
            Background.color = inputEvent.OutgameId == CardInfo.InvalidCardId ? RegularColor : CardColor;
            InitializeDetails(inputEvent);
            // The anchors span the event's share of the chain. With a length of 120, frames 30 to
            // 60 give anchors from 0.25 to 0.5, and zeroing the position makes the bar fill
            // exactly that span.
            float leftPct = (float)inputEvent.InputFrame / chainLength;
            float rightPct = (float)inputEvent.ReleaseFrame / chainLength;
            RectTransform.anchorMin = new Vector2(leftPct, 0);
            RectTransform.anchorMax = new Vector2(rightPct, 1);
            RectTransform.anchoredPosition = new Vector2(0, 0);
        }

        public void InitializeDetails(InputChain.InputEvent inputEvent)
        {
            // Null blanks the labels. The frame labels are optional and are written only when both
            // exist.
            if (inputEvent == null)
            {
                InputKey.text = string.Empty;
                if (StartFrame != null && EndFrame != null)
                {
                    StartFrame.text = string.Empty;
                    EndFrame.text = string.Empty;
                }
                return;
            }

            bool actionFound = false;
            // This checks the first ten actions in enum order against the key value of this item's
            // own event and shows the first action whose key bits overlap, so when several match,
            // the lowest action wins.
            for (int i = 0; i < 10; ++i)
            {
                uint buttonKey = (uint)FighterActionEnum.KeyFromAction((FighterActionEnum.eAction)i);
                if ((buttonKey & InputEvent.KeyValue) != 0)
                {
                    InputKey.text = ((FighterActionEnum.eAction)i).ToString();
                    actionFound = true;
                    break;
                }
            }

            if (!actionFound)
            {
                // With no match, the raw key value is shown as a number.
                InputKey.text = InputEvent.KeyValue.ToString();
            }

            if (StartFrame != null && EndFrame != null)
            {
                // Times print with two decimals, so 1.5 shows as 1.50.
                StartFrame.text = inputEvent.InputTime.ToString("f2");
                EndFrame.text = inputEvent.ReleaseTime.ToString("f2");
            }
        }
    }
}
