/*
 * Provides a grid of input chains that reports selections through the ChainSelected callback. Its
 * grid item shows one chain, fills a nested event grid with the chain's touch data, and draws
 * playback progress as an image fill.
 */
using Jalrivia.Shared.Views.Components;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ZalviDor.GameSystem.FighterCloning
{
    public class InputChainUIGrid : FillableGrid<InputChainUIGridItem>
    {
        public Action<InputChainUIGridItem> ChainSelected
        {
            get;
            set;
        }

        protected override void OnItemSelected(FillableGridItem obj)
        {
            base.OnItemSelected(obj);
            // A null callback skips notification, and an item that is not an InputChainUIGridItem
            // is passed on as null.
            if (ChainSelected != null)
            {
                ChainSelected(obj as InputChainUIGridItem);
            }
        }
    }

    public class InputChainUIGridItem : FillableGridItem
    {
        public InputEventUIGrid EventGrid;
        public Image CompletionPctImage;
        public Text ChainIndexText;

        public InputChain Chain
        {
            get
            {
                return GridObject as InputChain;
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            // The event grid gets its chain before the refresh because its layout step reads the
            // chain length.
            EventGrid.InputChain = Chain;
            EventGrid.RefreshList(Chain.TouchData, () => { });
        }

        public void UpdateChainUI(float activePct)
        {
            // Values outside 0 to 1 are clamped, so 1.3 fills the image completely and -0.2
            // empties it.
            activePct = Mathf.Clamp01(activePct);
            CompletionPctImage.fillAmount = activePct;
        }
    }
}
