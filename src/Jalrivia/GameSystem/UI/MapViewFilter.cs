using System.Collections.Generic;

using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;

using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    /// <summary>
    /// Template class for the different map modes.
    /// </summary>
    public class MapViewFilter : BaseMonoBehaviour
    {
        #region Inspector-Managed Fields
        /// <summary>
        /// The fight origin.
        /// </summary>
        public ZalviDor.Common.BattleContext.FightOrigin FightOrigin;
        /// <summary>
        /// The abandon button container.
        /// </summary>
        public GameObject AbandonButtonContainer;
        /// <summary>
        /// The abandon button.
        /// </summary>
        public Button AbandonButton;
        /// <summary>
        /// The locked fighter grid.
        /// </summary>
        public SelectFighterGrid LockedFighterGrid;
        #endregion

        #region Fields
        /// <summary>
        /// The filter active.
        /// </summary>
        bool filterActive;
        /// <summary>
        /// The abandon setup in progress.
        /// </summary>
        bool abandonSetupInProgress;
        #endregion

        #region Accessors
        /// <summary>
        /// Gets or sets the panel.
        /// </summary>
        /// <value>The panel.</value>
        public GameObject Panel { get; set; }
        /// <summary>
        /// Gets or sets the view filter.
        /// </summary>
        /// <value>The view filter.</value>
        public IMapViewFilter ViewFilter { get; set; }
        /// <summary>
        /// Gets or sets the animatable panel.
        /// </summary>
        /// <value>The animatable panel.</value>
        public AnimatablePanel AnimatablePanel { get; set; }
        #endregion

        #region Methods
        #region Monobehaviours
        /// <summary>
        /// Awake this instance.
        /// </summary>
        private void Awake()
        {
            // Paired with the RemoveListener in OnDestroy.
            AbandonButton.onClick.AddListener(AbandonMode);
        }

        /// <summary>
        /// Raises the destroy event.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            AbandonButton.onClick.RemoveListener(AbandonMode);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Activates the filter.
        /// </summary>
        /// <param name="value">If set to <c>true</c> value.</param>
        public void ActivateFilter(bool value)
        {
            // Panel visibility follows value on every call, whichever branch runs below.
            this.Panel.SetActiveSafe(value);

            //If it's the same then just activate it and we are done...
            if (this.filterActive == value)
            {
                //Only if we are active return the view filter...
                if (value)
                {
                    // A repeated activation plays no animation but still calls Activated so the
                    // view can refresh.
                    this.ViewFilter.Activated();
                }
            }
                //Otherwise use the animation...
            else
            {
                // Without an AnimatablePanel, a change of state only toggles Panel. Activated is
                // not called and PanelShown is not broadcast.
                if (this.AnimatablePanel != null)
                {
                    if (value)
                    {
                        this.ViewFilter.Activated();
                        // Broadcast only when the filter goes from inactive to active, carrying
                        // the origin's name.
                        Shared.EventSystem.Messenger.Broadcast<string>("PanelShown", FightOrigin.ToString());
                    }

                    // Showing plays the animation forward; hiding plays it in reverse.
                    this.AnimatablePanel.Animate(!value);
                }
            }
            // Stored last, so the next call compares against this call's value.
            this.filterActive = value;
        }

        /// <summary>
        /// Sets up abandon.
        /// </summary>
        public void SetUpAbandon()
        {
            // The button stays hidden until the locked list has been checked.
            AbandonButtonContainer.SetActiveSafe(false);

            // A call made while a grid refresh is still pending only clears the flag and returns;
            // the call after that does the full setup.
            if (abandonSetupInProgress)
            {
                abandonSetupInProgress = false;

                return;
            }

            List<FighterInfo> lockedFighters = this.ViewFilter.GetLockedAttackers();
            // Both a null list and an empty list count as nothing locked, which hides the button
            // and the grid.
            bool hasLocked = lockedFighters != null && lockedFighters.Count > 0;
            this.AbandonButtonContainer.gameObject.SetActiveSafe(hasLocked);

            this.LockedFighterGrid.gameObject.SetActiveSafe(hasLocked);

            if (!hasLocked)
            {
                return;
            }

            // Set before RefreshList and cleared in its completion callback.
            abandonSetupInProgress = true;
            this.LockedFighterGrid.RefreshList(lockedFighters, () =>
            {
                abandonSetupInProgress = false;
            });
        }

        /// <summary>
        /// Abandons the mode.
        /// </summary>
        public void AbandonMode()
        {
            // Progress is reset only after OK. On success the abandon UI is rebuilt from the new
            // locked list; on error a try-again dialog is shown and the UI is left as it was.
            DialogModel.ShowGenericYesNoDialog("Abandon Mode", "Abandoning will unlock your fighters, but will reset your progress", "OK", "Cancel", (yes) =>
            {
                if (yes)
                {
                    ViewFilter.AbandonMode(() =>
                    {
                        SetUpAbandon();
                    }, (error) =>
                    {
                        DialogModel.ShowTryAgainLaterDialog(error);
                    });
                }
            });
        }
        #endregion
        #endregion
    }
}
