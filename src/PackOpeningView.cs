/*
 * Holds the pack panel's UI references and prefabs, fades the background CanvasGroup with
 * LeanTween, and switches subpanels on and off. Initialize must run before ShowRewardInfoSubView,
 * because it creates the stored flag that hides the Collect All button the first time reward info
 * is shown.
 */
using System;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared;
using Jalrivia.Shared.MVC.Views;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Storage;
using UnityEngine;
using UnityEngine.UI;
using ZalviDor.Common;
using Jalrivia.Shared.EventSystem;

public class PackOpeningView : BaseUIView
{
    public GameObject RewardInfoSubpanel;
    public Button CollectAllButton;
    public CanvasGroup Background;
    public RewardSummaryView RewardSummarySubpanel;
    public RewardItemInfoSubView ItemInfoSubPanel;
    public GameObject PackOpeningScenePrefab;
    public PackOpeningDirector PackOpeningDirectorPrefab;
    public PackOpeningModel Model { get; private set; }
    /// <summary>
    /// Duration in seconds of each background fade.
    /// </summary>
    public float FadeTime = 0.5f;

    private PersistentValue<bool> isFirstRewardGranted;

    public void Initialize(PackOpeningModel model)
    {
        Model = model;
        isFirstRewardGranted = new PersistentValue<bool>("PACKOPENNING_FIRSTREWARDGRANTED", false);
        D.Log(string.Format("Initialized {0}", Model.ToString()));
    }

    public void FadeBackground(bool fadeIn, Action onComplete)
    {
        // The alpha is snapped to the starting value first, so every fade covers the full range. A
        // fade-in, for example, always goes from 0 to 1 over FadeTime, even if the background was
        // partly visible.
        Background.alpha = fadeIn ? 0 : 1;
        LeanTween.alphaCanvas(Background, fadeIn ? 1 : 0, FadeTime).setOnComplete(onComplete);
    }

    public void HideSubViews()
    {
        RewardInfoSubpanel.gameObject.SetActiveSafe(false);
        CollectAllButton.gameObject.SetActive(false);
        RewardSummarySubpanel.gameObject.SetActiveSafe(false);
        HideItemInfoSubPanel();
    }

    public void HideItemInfoSubPanel()
    {
        ItemInfoSubPanel.gameObject.SetActiveSafe(false);
    }

    public void ShowRewardInfoSubView()
    {
        RewardInfoSubpanel.gameObject.SetActiveSafe(true);
        ItemInfoSubPanel.RewardCount.gameObject.SetActiveSafe(false);
        CollectAllButton.gameObject.SetActive(true);
        // The stored flag starts false. The first call sets it and leaves the button hidden, and
        // every later call keeps the button shown.
        if(!isFirstRewardGranted.Value)
        {
            isFirstRewardGranted.Value = true;
            CollectAllButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The director uses this to show "TAP TO OPEN" in the item info subpanel.
    /// </summary>
    public void ShowCallToActionTextText(string action)
    {
        RewardInfoSubpanel.gameObject.SetActiveSafe(true);
        ItemInfoSubPanel.gameObject.SetActiveSafe(true);
        ItemInfoSubPanel.ShowCallToAction(action);
    }
}
