/*
 * Achievement grid that puts a title row in front of every run of achievements sharing a category.
 * RefreshList expects the list to be sorted by category; it records the index where each run
 * starts, then hands off to the base grid. When the base reports the list refreshed,
 * OnListRefreshed inserts a TitlePrefab item at each recorded index.
 */
using Jalrivia.Analytics;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;
using System;
using System.Collections.Generic;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.UI;

namespace Jalrivia.GameSystem.UI
{
    public class AchievementsItemGrid : FillableGrid<AchievementItemView> {
        public AchievementItemView TitlePrefab;

        /// <summary>
        /// Start positions of category runs from the last RefreshList call, consumed by
        /// OnListRefreshed.
        /// </summary>
        List<int> InsertionIndices;

        protected override void Awake () {
            base.Awake ();
            InsertionIndices = new List<int>();
        }

        public override void RefreshList<ObjectType> (List<ObjectType> objects, Action onRefreshComplete, AchievementItemView gridItemPrefab = null, int fillCount = -1, bool clearGrid = true) {
            InsertionIndices.Clear();

            if (objects.Count > 0) {
                AchievementCategory lastCategory;
                // Every object must be an AchievementInfo, since its type is read through the cast
                // without a null check.
                AchievementCategory currentCategory = (objects[0] as AchievementInfo).AchievementDefinition.Type;
                InsertionIndices.Add(0);
                // Compares each item with the next one. With types A, A, B, C the indices are 0, 2
                // and 3.
                for (int i = 0; i < objects.Count - 1; ++i) {
                    lastCategory = currentCategory;
                    currentCategory = (objects[i + 1] as AchievementInfo).AchievementDefinition.Type;
                    if (lastCategory != currentCategory) {
                        InsertionIndices.Add(i + 1);
                    }
                }
            }

            base.RefreshList(objects, onRefreshComplete, gridItemPrefab, fillCount, clearGrid);
        }

        protected override void OnListRefreshed () {
            base.OnListRefreshed();
            int count = GridItems.Count;
            // Inserts from the highest index down so earlier insertions do not shift positions
            // still to be used; with 0, 2, 3 the title at 3 goes in first.
            for (int i = InsertionIndices.Count - 1; i >= 0; --i) {
                // An index at or past the current item count gets a title with no achievement;
                // otherwise the title takes the achievement of the item it precedes.
                AddItem(TitlePrefab, InsertionIndices[i] >= count ? null : GridItems[InsertionIndices[i]].Achievement, InsertionIndices[i]);
            }
        }
    }
}
