/*
 * Root view of the Bluetooth menu. CreatePanels builds one shared frame, message window and bottom
 * button, then one page per prefab, each hidden and initialized with the controller. SwitchPage
 * then shows exactly one page, chosen by casting the BluetoothMode to an index into viewList;
 * pages reach the shared widgets through this view's fields. Fade runs a canvas alpha tween. When
 * a fade-out ends it leaves the menu, either starting a debug battle in dummy mode or hiding the
 * panel.
 */
namespace Jalrivia.GameSystem.UI {
    using static ZalviDor.Common.BattleContext;
    using ZalviDor.Common.FighterDefinition;
    using ZalviDor.Common.FighterStateMachine;
    using ZalviDor.Common.UIResourceManagement;
    using Jalrivia.GameSystem.Definitions;
    using Jalrivia.GameSystem.Extensions;
    using Jalrivia.GameSystem.Services;
    using Jalrivia.Shared.Base;
    using Jalrivia.Shared.DefinitionServices;
    using Jalrivia.Shared.Extensions;
    using Jalrivia.Shared.GameAPIService.InventoryAPI;
    using Jalrivia.Shared.GameData;
    using Jalrivia.Shared.MVC.Controllers;
    using Jalrivia.Shared.MVC.Dispatches;
    using Jalrivia.Shared.MVC.Events;
    using Jalrivia.Shared.MVC.Models;
    using Jalrivia.Shared.MVC.Views.BaseUIViews;
    using Jalrivia.Shared.Utilities;
    using Jalrivia.Shared.Views.Components;
    using DefinitonServices;
    using Economy.Server.Shared.Definitions.MasterDefinitions;
    using RSG;
    using RTL.Extensions.Collections.Generic;
    using RTL.Utilities;
    using RTLUtilities;
    using System;
    using UnityEngine;
    using UnityEngine.Events;

    public class BluetoothView : Jalrivia.Shared.MVC.Views.BaseUIView
    {
        public class BluetoothFrameCreateDesc
        {
            public string text;
            public string subTitleText = string.Empty;
            public int TimeCount = -1;
            public Action onCountDownFinished;
        }

        public class BluetoothBottomButtonCreateDesc
        {
            public string buttonText;
            public bool buttonActive;
            public UnityAction callback;
        }

        public class BluetoothWindowCreateDesc
        {
            public string text;
        }

        public GameObject bluetoothFramePrefab;
        public GameObject bluetoothWindowPrefab;
        public GameObject bluetoothBottomButtonPrefab;

        public BluetoothMode CurrentMode = BluetoothMode.None;
        /// <summary>
        /// Prefab i must be the page for the BluetoothMode whose value is i, and parents and
        /// viewList need at least as many entries. CreatePanels and SwitchPage index all three
        /// arrays with the same i.
        /// </summary>
        public BluetoothViewBase[] prefabs;
        public RectTransform[] parents;
        public BluetoothViewBase[] viewList;

        /// <summary>
        /// Marked NonSerialized because these three are filled at runtime by CreateCommonUI.
        /// </summary>
        [NonSerialized]
        public BluetoothFrame bluetoothFrame;

        [NonSerialized]
        public BluetoothWindow bluetoothWindow;

        [NonSerialized]
        public BluetoothBottomButton bottomButton;

        public Action FadeCompleteCallback { get; set; }
        public CanvasGroup FadeCanvas;
        public LeanTweenType PortraitAnimationEase = LeanTweenType.easeOutQuad;
        public float FadeInDuration = 0.3f;
        public float FadeOutDuration = 1f;
        public LeanTweenType FadeType = LeanTweenType.easeOutExpo;

        public void CreatePanels(BluetoothController controller)
        {
            // The shared widgets are created first, so they exist before any page is initialized
            // or focused.
            this.CreateCommonUI(controller);
            for (int i = 0; i < this.prefabs.Length; i++)
            {
                this.viewList[i] = this.CreatePanel<BluetoothViewBase>(this.prefabs[i], this.parents[i]);
                this.viewList[i].Initialize(controller);
            }
        }

        private void CreateCommonUI(BluetoothController controller)
        {
            GameObject frame = GameObject.Instantiate(this.bluetoothFramePrefab);
            frame.transform.SetParent(this.transform, false);
            this.bluetoothFrame = frame.GetComponent<BluetoothFrame>();

            GameObject window = GameObject.Instantiate(this.bluetoothWindowPrefab);
            window.transform.SetParent(this.transform, false);
            this.bluetoothWindow = window.GetComponent<BluetoothWindow>();

            GameObject bottomButton = GameObject.Instantiate(this.bluetoothBottomButtonPrefab);
            bottomButton.transform.SetParent(this.transform, false);
            this.bottomButton = bottomButton.GetComponent<BluetoothBottomButton>();
        }

        T CreatePanel<T>(T panelPrefab, RectTransform parentTransform) where T : Component
        {
            T panel = (T)Instantiate(panelPrefab);
            panel.transform.SetParent(parentTransform, false);
            // Pages start inactive, so none shows until SwitchPage selects it.
            panel.gameObject.SetActiveSafe(false);

            return panel;
        }

        public void SwitchPage(BluetoothMode mode, int index = 0)
        {
            // Any open generic dialog is dismissed on every page change.
            var dialog = Jalrivia.Shared.Base.Singleton<Jalrivia.Shared.Managers.ViewManager>.Instance.GetDialog("Dialogs/pGenericDialog");

            if (dialog != null)
            {
                dialog.Dismiss();
            }

            // The page being left gets its fade-out call before the loop deactivates it; while
            // CurrentMode is None, nothing is faded.
            if (this.CurrentMode != BluetoothMode.None && this.viewList[(int)this.CurrentMode] != null)
            {
                this.viewList[(int)this.CurrentMode].FadeOut();
            }

            this.CurrentMode = mode;

            for (int i = 0; i < this.prefabs.Length; i++)
            {
                if (this.viewList[i] != null)
                {
                    // Every page except the target is deactivated. For example,
                    // SwitchPage(BluetoothMode.Connection, 1) activates the connection page and
                    // passes 1 to its OnFocused, which reads it as InvitationAccept. Switching to
                    // the mode already shown fades that page out, then focuses it and fades it in
                    // again.
                    this.viewList[i].gameObject.SetActiveSafe((int)mode == i);
                    if ((int)mode == i)
                    {
                        this.viewList[i].OnFocused(index);
                        this.viewList[i].FadeIn();
                    }
                }
            }
        }

        public void Fade(bool fadeIn)
        {
            // The alpha starts at the opposite end. Fading in goes from 0 to 1 over FadeInDuration
            // (0.3 by default); fading out goes from 1 to 0 over FadeOutDuration (1 by default).
            this.FadeCanvas.alpha = fadeIn ? 0 : 1;

            float duration = fadeIn == false ? this.FadeOutDuration : this.FadeInDuration;
            LeanTween.alphaCanvas(this.FadeCanvas,
                                    fadeIn == false ? 0 : 1,
                                    duration)
                .setEase(this.FadeType)
                .setOnComplete(() =>
                {
                    // Only a finished fade-out acts here; a finished fade-in does nothing.
                    if (fadeIn == false)
                    {
                        if (BluetoothController.Instance.Model.IsDummyUsed)
                        {
                            GameObject rootBNSF = GameObject.Find("RootScene");
                            if (rootBNSF != null)
                            {
                                rootBNSF.GetComponent<ZalviDor.ElbeTo.RootScene>().SetupDebugBluetoothBattle();
                            }

                            gameObject.transform.parent.gameObject.SetActive(false);
                            // Alpha is set back to 1 after the menu is hidden, so the canvas is
                            // not left transparent when the menu is shown again.
                            FadeCanvas.alpha = 1.0f;
                        }
                        else
                        {
                            UICanvas.Instance.ShowBackground(false);
                            Singleton<Jalrivia.Shared.Managers.ViewManager>.Instance.HidePanel("pBluetoothPanel");
                            FadeCanvas.alpha = 1.0f;
                        }

                        if (this.FadeCompleteCallback != null)
                        {
                            // The callback runs only at the end of a fade-out, after the menu has
                            // been hidden.
                            this.FadeCompleteCallback();
                        }
                    }
                });
        }
    }
}
