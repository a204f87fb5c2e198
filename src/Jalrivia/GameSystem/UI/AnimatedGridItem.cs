/*
 * Grid item that, when placed with animation, hides itself and then flies in from below the screen
 * to its laid-out spot after a per-index delay. OnItemPlacedInLayout sets a countdown and a travel
 * time, and UpdateItem ticks the countdown on each call. AnimateIn runs the tween once the
 * countdown crosses zero.
 */
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;
using UnityEngine;

namespace Jalrivia.GameSystem.UI
{
    public class AnimatedGridItem : FillableGridItem
    {
        public GameObject AnimatedComponent;
        float destinationTravelTimeSec = 0.8f;
        /// <summary>
        /// Negative means idle, with no intro pending.
        /// </summary>
        float introCountownTimer = -1;
        float modifiedTravelDuration = 1f;
        float indexTimeScaleFactor = 0.3f;

        protected override void Awake()
        {
            base.Awake();
            if (AnimatedComponent == null)
            {
                AnimatedComponent = gameObject;
            }
        }

        public override void OnItemPlacedInLayout(bool animateIn)
        {
            base.OnItemPlacedInLayout(animateIn);

            introCountownTimer = -1;

            if (animateIn)
            {
                // Requires a FillableGrid<AnimatedGridItem> parent to supply the item count. With
                // 4 items at index 1, coeff is 0.5, the duration factor 0.85 and travel 0.68 s,
                // and the start comes after two frames plus 0.68 s. Later items start later but
                // travel faster.
                var grid = transform.GetComponentInParent<FillableGrid<AnimatedGridItem>>();
                int gridItemCount = grid.ItemCount;
                float indexCoeff = (float)(ItemIndex + 1) / (float)gridItemCount;
                float indexDurationCoeff = 1f - (indexCoeff * indexTimeScaleFactor);
                modifiedTravelDuration = indexDurationCoeff * destinationTravelTimeSec;
                // The two-frame pad gives index 0 a positive countdown, so it stays hidden before
                // it animates.
                introCountownTimer = 2 * Time.deltaTime + modifiedTravelDuration * ItemIndex;
                CanvasGroup.alpha = 0;
                AnimatedComponent.SetActiveSafe(false);
            }

        }

        public override void UpdateItem()
        {
            base.UpdateItem();
            if (introCountownTimer < 0)
            {
                return;
            }

            introCountownTimer -= Time.deltaTime;
            // Fires only on the update that crosses zero; the timer then stays negative, so the
            // intro runs once.
            if (introCountownTimer < 0)
            {
                CanvasGroup.alpha = 1f;
                AnimateIn();
            }
        }

        protected void AnimateIn()
        {
            float xCenter = Screen.width / 2;
            float xOrigin = xCenter - RectTransform.anchoredPosition.x;

            AnimatedComponent.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            // The current world position is the landing spot. The item is moved under the root
            // canvas so it can fly across other layout, and on completion it returns to its own
            // transform and shrinks from 1.1 to 1.
            var destination = AnimatedComponent.transform.position;
            AnimatedComponent.transform.SetParent(UICanvas.Instance.Canvas.transform);
            LeanTween.move(AnimatedComponent, destination, modifiedTravelDuration)
                .setOnUpdate(
                    (t) => {
                        // The item was deactivated at placement and is switched back on once the
                        // tween starts updating.
                        if (!AnimatedComponent.activeInHierarchy)
                        {
                            AnimatedComponent.SetActiveSafe(true);
                        }
                    })
                .setFrom(new Vector3(xOrigin, -2000, 0))
                .setOnComplete(() =>
                {
                    AnimatedComponent.transform.SetParent(transform);
                    LeanTween.scale(AnimatedComponent, Vector3.one, 0.2f)
                            .setEase(LeanTweenType.easeInCubic);
                });
        }

    }
}
