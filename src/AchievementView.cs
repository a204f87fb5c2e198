/*
 * Achievement screen view that holds the item panel and grid, which AchievementController fills.
 * UpdateItem redraws one row after recomputing its collected state.
 */
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.MVC.Views;
using Jalrivia.Shared.Views;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;
using UnityEngine;
using Jalrivia.Shared;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Views.Components;
using ZalviDor.Common;

public class AchievementView : BaseUIView {
    public AchievementModel Model { get; private set; }
    
    public GameObject ItemPanel;
    public AchievementsItemGrid ItemGrid;
    
    #region MonoBehaviour Methods
    protected override void OnEnable () {
        base.OnEnable ();
    }
    #endregion

    #region Public Methods

    public void Initialize () {
            
    }

    public void UpdateItem(AchievementItemView item)
    {
        // update view
        item.Achievement.UpdateCollected();
        // UpdateCollected must run first, so that the redraw shows or hides the claim button using
        // the new collected flag.
        item.InitializeAchievement();
    }
    
    #endregion
}
