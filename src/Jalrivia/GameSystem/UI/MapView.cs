using Jalrivia.GameSystem;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.UI;
using ZalviDor.Common;

namespace Jalrivia.GameSystem.UI
{
    /// <summary>
    /// The view class for MapArea.
    /// </summary>
    public class MapView : Jalrivia.Shared.MVC.Views.BaseUIView
    {
        #region Inspector-Managed Fields
        /// <summary>
        /// Whether the mode select prompt reports that there are not enough fighters.
        /// </summary>
        public bool ModeSelectPromptNotEnoughFighters;

        #region Prefabs
        //These are the view panels for each mode...
        /// <summary>
        /// The story view prefab.
        /// </summary>
        public StoryView StoryViewPrefab;

        /// <summary>
        /// The dojo challenge view prefab.
        /// </summary>
        public DojoChallengeView DojoChallengeViewPrefab;

        /// <summary>
        /// The live event view prefab.
        /// </summary>
        public LiveEventView LiveEventViewPrefab;
        #endregion
        #region Parents
        /// <summary>
        /// The story parent.
        /// </summary>
        public RectTransform StoryParent;

        /// <summary>
        /// The dojo challenge parent.
        /// </summary>
        public RectTransform DojoChallengeParent;

        /// <summary>
        /// The live event parent.
        /// </summary>
        public RectTransform LiveEventParent;
        #endregion

        #region Filters
        /// <summary>
        /// The filters parent.
        /// </summary>
        public GameObject FiltersParent;

        //These are the map view filters that templatize the different modes
        /// <summary>
        /// The live event filter.
        /// </summary>
        public MapViewFilter LiveEventFilter;

        /// <summary>
        /// The dojo challenge filter.
        /// </summary>
        public MapViewFilter DojoChallengeFilter;

        /// <summary>
        /// The story filter.
        /// </summary>
        public MapViewFilter StoryFilter;
        #endregion

        #region Animation
        /// <summary>
        /// The choreographer.
        /// </summary>
        public AnimatablePanelChoreographer Choreographer;
        #endregion
        #endregion

        #region Fields
        #endregion

        #region Accessors
        /// <summary>
        /// Gets the model.
        /// </summary>
        /// <value>The model.</value>
        public MapModel Model { get; private set; }
        /// <summary>
        /// Gets the story view.
        /// </summary>
        /// <value>The story view.</value>
        public StoryView StoryView { get; private set; }
        /// <summary>
        /// Gets the dojo challenge view.
        /// </summary>
        /// <value>The dojo challenge view.</value>
        public DojoChallengeView DojoChallengeView { get; private set; }
        /// <summary>
        /// Gets the live event view.
        /// </summary>
        /// <value>The live event view.</value>
        public LiveEventView LiveEventView { get; private set; }
        #endregion

        #region Methods
        #region Monobehaviours
        /// <summary>
        /// Detaches the handler added in Initialize so the model no longer calls into this view
        /// once it is destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            this.Model.ModeSet -= Model_ModeSet;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Creates the panels.
        /// </summary>
        public void CreatePanels()
        {
            // Must run before Initialize, because GenerateFilter reads these three views and their
            // game objects.
            StoryView = CreatePanel<StoryView>(this.StoryViewPrefab, this.StoryParent);
            DojoChallengeView = CreatePanel<DojoChallengeView>(this.DojoChallengeViewPrefab, this.DojoChallengeParent);
            LiveEventView = CreatePanel<LiveEventView>(this.LiveEventViewPrefab, this.LiveEventParent);
        }

        /// <summary>
        /// Initializes the specified model.
        /// </summary>
        /// <param name="model">The model.</param>
        public void Initialize(MapModel model)
        {
            Model = model;
            D.Log(string.Format("Initialized {0}", Model.ToString()));
            
            // Each ModeSet turns on the filter for the chosen mode and turns the other two off.
            Model.ModeSet += Model_ModeSet;

            // All three origins must be registered here, since HideAllModes and Model_ModeSet look
            // up every FightOrigin value from 0 to 2 in MapFilters.
            Model.AddFilter(BattleContext.FightOrigin.LiveEvent, GenerateFilter(BattleContext.FightOrigin.LiveEvent, LiveEventFilter));
            Model.AddFilter(BattleContext.FightOrigin.DojoChallenge, GenerateFilter(BattleContext.FightOrigin.DojoChallenge, DojoChallengeFilter));
            Model.AddFilter(BattleContext.FightOrigin.Story, GenerateFilter(BattleContext.FightOrigin.Story, StoryFilter));
            
        }
        /// <summary>
        /// Viewfilters the sub panel activated.
        /// </summary>
        /// <param name="isActive">If set to <c>true</c> is active.</param>
        public void ViewFilterSubPanelActivated(bool isActive)
        {
            // The filters bar is hidden while a mode's sub screen is open and shown again when it
            // closes.
            this.FiltersParent.SetActiveSafe(!isActive);
            this.Choreographer.Animate(isActive);
            if (!isActive)
            {
                // Closing a sub screen deactivates every mode and rebuilds each abandon button and
                // locked fighter grid.
                HideAllModes();
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Generates the filter.
        /// </summary>
        /// <returns>The filter.</returns>
        /// <param name="origin">Origin.</param>
        /// <param name="newFilter">New filter.</param>
        private MapViewFilter GenerateFilter(BattleContext.FightOrigin origin, MapViewFilter newFilter)
        {
            // Each origin binds the filter to the view created by CreatePanels and to the
            // AnimatablePanel on that view's parent.
            switch (origin)
            {
                case BattleContext.FightOrigin.Story:
                    newFilter.ViewFilter = StoryView;
                    newFilter.Panel = this.StoryView.gameObject;
                    newFilter.AnimatablePanel = this.StoryParent.GetComponent<AnimatablePanel>();
                    break;
                case BattleContext.FightOrigin.DojoChallenge:
                    newFilter.ViewFilter = this.DojoChallengeView;
                    newFilter.Panel = this.DojoChallengeView.gameObject;
                    newFilter.AnimatablePanel = this.DojoChallengeParent.GetComponent<AnimatablePanel>();
                    break;
                case BattleContext.FightOrigin.LiveEvent:
                    newFilter.ViewFilter = this.LiveEventView;
                    newFilter.Panel = this.LiveEventView.gameObject;
                    newFilter.AnimatablePanel = this.LiveEventParent.GetComponent<AnimatablePanel>();
                    break;
            }
            // Routes the view's sub screen open and close events back here, so opening one hides
            // the filters bar.
            newFilter.ViewFilter.SubScreenActivated = ViewFilterSubPanelActivated;
            newFilter.ViewFilter.InitializeView();
            return newFilter;
        }

        /// <summary>
        /// Creates the panel.
        /// </summary>
        /// <returns>The panel.</returns>
        /// <param name="panelPrefab">Panel prefab.</param>
        /// <param name="parentTransform">Parent transform.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        private T CreatePanel<T>(T panelPrefab, RectTransform parentTransform) where T : Component
        {
            T newPanel = Instantiate<T>(panelPrefab);
            // Passing false keeps the prefab's local layout relative to the new parent instead of
            // preserving its world position.
            newPanel.transform.SetParent(parentTransform, false);

            return newPanel;
        }

        private void HideAllModes()
        {
            // Covers FightOrigin values 0, 1 and 2 and expects each of them to have a filter in
            // MapFilters.
            for (int i = 0; i < 3; i++)
            {
                BattleContext.FightOrigin mode = (BattleContext.FightOrigin)i;

                MapViewFilter filter = this.Model.MapFilters[mode];
                filter.ActivateFilter(false);
                filter.SetUpAbandon();
            }
        }
        #endregion

        #region Callbacks

        /// <summary>
        /// Model_S the mode set.
        /// </summary>
        /// <param name="mode">Mode.</param>
        private void Model_ModeSet(BattleContext.FightOrigin mode)
        {
            // Leaves exactly one filter active, the one matching mode. A mode outside 0 to 2 turns
            // all three off.
            for (int i = 0; i < 3; i++)
            {
                BattleContext.FightOrigin currentMode = (BattleContext.FightOrigin)i;

                MapViewFilter filter = this.Model.MapFilters[currentMode];
                filter.ActivateFilter(i == (int)mode);
            }
        }
        #endregion
        #endregion
    }
}
