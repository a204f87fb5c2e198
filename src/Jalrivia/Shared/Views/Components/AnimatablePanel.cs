/*
 * Moves a UI panel's RectTransform anchors, and optionally fades a CanvasGroup, between a start
 * state and an end state stored in AnimatablePanelParameters, using LeanTween value tweens. Awake
 * or SetParameters adds the CanvasGroup when alpha is enabled. Animate chooses the direction and
 * precomputes the active anchors and covered fractions. It then starts one tween per property,
 * which feed UpdatePosition or UpdateAlpha each frame, plus a timing tween that reports completion
 * through the stored callback.
 */
using System;
using UnityEngine;
using LitJson;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Util;
using Jalrivia.Shared.Views.Components;
using Jalrivia.Shared.Extensions;

namespace Jalrivia.Shared.Views.Components
{
    public class AnimatablePanel : Shared.Base.BaseMonoBehaviour
    {
        public AnimatablePanelParameters Parameters;

        public enum eAnimationAxis
        {
            X,
            Y,
            Both
        };

        /// <summary>
        /// Filled lazily by the property below. The setter lets a different transform be animated
        /// instead of the one on this object.
        /// </summary>
        private RectTransform rectTransform;

        public RectTransform RectTransform
        {
            get
            {
                if (rectTransform == null)
                {
                    rectTransform = GetComponent<RectTransform>();
                }
                return rectTransform;
            }

            set
            {
                rectTransform = value;
            }
        }

        /// <summary>
        /// These are the fractions of the parent's width and height that the panel covers at the
        /// start and end of the current animation, since anchors are normalized to the parent.
        /// Animate sets them and UpdatePosition interpolates between them.
        /// </summary>
        public float rectPctWidthStart { get; private set; }
        public float rectPctHeightStart { get; private set; }
        public float rectPctWidthEnd { get; private set; }
        public float rectPctHeightEnd { get; private set; }

        /// <summary>
        /// Each Animate call overwrites these anchors, and the position tween reads them on every
        /// frame.
        /// </summary>
        Vector3 activeAnimAnchorStartMin;
        Vector3 activeAnimAnchorStartMax;

        Vector3 activeAnimAnchorEndMin;
        Vector3 activeAnimAnchorEndMax;

        CanvasGroup canvasGroup;

        System.Action<AnimatablePanel> onAnimationCompleteCallback;

        void Awake()
        {
            if (Parameters != null)
            {
                ParametersSet();
            }
        }

        /// <summary>
        /// Captures the start anchor positions, which will change the Inspector values.
        /// </summary>
        public void SetStartAnchorPositions()
        {
            if (Parameters == null)
            {
                D.Log("Parameters not set");
                return;
            }
            var rect = RectTransform;
            Parameters.StartAnchorMin = rect.anchorMin;
            Parameters.StartAnchorMax = rect.anchorMax;
        }

        /// <summary>
        /// Captures the end anchor positions, which will change the Inspector values.   
        /// </summary>
        public void SetEndAnchorPositions()
        {
            if (Parameters == null)
            {
                D.Log("Parameters not set");
                return;
            }
            var rect = RectTransform;
            Parameters.EndAnchorMin = rect.anchorMin;
            Parameters.EndAnchorMax = rect.anchorMax;
        }

        /// <summary>
        /// Use prop panel animation.   
        /// </summary>
        public void Animate(bool reverse, System.Action<AnimatablePanel> onCompleteCallback = null)
        {
            if (Parameters == null)
            {
                D.Error("Parameters not set");
                return;
            }

            // ParametersSet only adds a CanvasGroup when UseAlpha was on at that time. Without
            // one, alpha animation is switched off on the shared Parameters object itself.
            if (canvasGroup == null)
            {
                Parameters.UseAlpha = false;
            }

            onAnimationCompleteCallback = onCompleteCallback;

            // Stops any tween still running on the animated object so that repeated calls don't
            // fight over the anchors. When RectTransform belongs to this object, this also drops
            // the pending completion tween, so the earlier callback never fires.
            LeanTween.cancel(RectTransform.gameObject);

            if (Parameters.UsePosition)
            {
                var rect = RectTransform;

                // Determine the start of the animation
                var animStartMin = reverse ? Parameters.EndAnchorMin : Parameters.StartAnchorMin;
                // With FromCurrentPosition the motion begins wherever the panel is now but still
                // ends at the configured anchors, because direction is measured from this start.
                activeAnimAnchorStartMin = Parameters.FromCurrentPosition ? rect.anchorMin : animStartMin;

                // Determine the end of the animation
                activeAnimAnchorEndMin = reverse ? Parameters.StartAnchorMin : Parameters.EndAnchorMin;

                // Determine the start of the animation
                var animStartMax = reverse ? Parameters.EndAnchorMax : Parameters.StartAnchorMax;
                activeAnimAnchorStartMax = Parameters.FromCurrentPosition ? rect.anchorMax : animStartMax;
                activeAnimAnchorEndMax = reverse ? Parameters.StartAnchorMax : Parameters.EndAnchorMax;

                // Determine how much rect area is covered
                rectPctWidthStart = activeAnimAnchorStartMax.x - activeAnimAnchorStartMin.x;
                rectPctHeightStart = activeAnimAnchorStartMax.y - activeAnimAnchorStartMin.y;

                rectPctWidthEnd = activeAnimAnchorEndMax.x - activeAnimAnchorEndMin.x;
                rectPctHeightEnd = activeAnimAnchorEndMax.y - activeAnimAnchorEndMin.y;

                // Example: start min (0,0) and end min (0.5,0) give direction (0.5,0,0). At
                // pctComplete 0.5 with a constant width of 0.5, anchorMin.x becomes 0.25 and
                // anchorMax.x becomes 0.75.
                var direction = activeAnimAnchorEndMin - activeAnimAnchorStartMin;

                // Make main transition
                LeanTween.value(RectTransform.gameObject, pctComplete =>
                {
                    UpdatePosition(pctComplete, activeAnimAnchorStartMin, activeAnimAnchorStartMax, direction);
                }, 0f, 1f, Parameters.PositionDuration).setEase(Parameters.LeanTweenType);
            }

            if (Parameters.UseAlpha)
            {
                var alphaStart = reverse ? Parameters.EndAlpha : Parameters.StartAlpha;
                if (Parameters.FromCurrentAlpha)
                {
                    alphaStart = canvasGroup.alpha;
                }

                // This tween runs over actual alpha values rather than 0 to 1, so UpdateAlpha
                // receives the alpha to apply, whatever its parameter name says.
                LeanTween.value(RectTransform.gameObject, pctComplete =>
                {
                    UpdateAlpha(pctComplete);
                }, alphaStart, reverse ? Parameters.StartAlpha : Parameters.EndAlpha, Parameters.AlphaDuration).setEase(Parameters.LeanTweenType);
            }

            // Dummy transition allows us to track when the animation as done, or spawn callbacks or whatever.
            var maxDuration = Parameters.UseAlpha ? Mathf.Max(Parameters.PositionDuration, Parameters.AlphaDuration) : Parameters.PositionDuration;
            // The completion tween lasts as long as the longest enabled tween: position 0.3 s and
            // alpha 0.5 s give 0.5 s. With alpha off, PositionDuration is used even if UsePosition
            // is false.
            LeanTween.value(gameObject, 0f, 1f, maxDuration).setOnComplete(OnAnimationComplete);
        }


        /// <summary>
        /// Sets the parameters and updates this.
        /// </summary>
        public void SetParameters(AnimatablePanelParameters parameters)
        {
            Parameters = parameters;
            ParametersSet();
        }

        /// <summary>
        /// Update the Rect's anchor given the pct complete.   
        /// </summary>
        void UpdatePosition(float pctComplete, Vector2 anchorMin, Vector2 anchorMax, Vector3 direction)
        {
            // Override to path behaviour.
            if (Parameters.OptionalPath != null && Parameters.UsePath)
            {
                // This axis is perpendicular to the travel direction in the XY plane. For
                // direction (1,0,0) the cross product with back is (0,-1,0), so a positive path
                // value pushes the panel downward. A zero direction gives a zero axis, and the
                // path then has no effect.
                var yAxis = Vector3.Cross(Vector3.back, direction.normalized);
                var yPath = Parameters.OptionalPath.Evaluate(pctComplete);
                // The curve value is added as an offset along yAxis to the straight-line position,
                // while anchorMax stays at the start value passed in.
                anchorMin = activeAnimAnchorStartMin + pctComplete * direction + yAxis * yPath;
            }
            else
            {
                // Axes that are not selected keep the start anchors passed in, so an X-only
                // animation leaves the vertical anchors at their start values.
                if (Parameters.AnimationAxis == eAnimationAxis.X || Parameters.AnimationAxis == eAnimationAxis.Both)
                {
                    var anchorX = activeAnimAnchorStartMin + pctComplete * direction;
                    anchorMin.x = anchorX.x;
                    // anchorMax is rebuilt from the new anchorMin plus the interpolated width, so
                    // the size changes smoothly when the start and end widths differ.
                    anchorMax.x = anchorMin.x + Mathf.Lerp(rectPctWidthStart, rectPctWidthEnd, pctComplete);
                }

                if (Parameters.AnimationAxis == eAnimationAxis.Y || Parameters.AnimationAxis == eAnimationAxis.Both)
                {
                    anchorMin.y = (activeAnimAnchorStartMin + pctComplete * direction).y;
                    anchorMax.y = anchorMin.y + Mathf.Lerp(rectPctHeightStart, rectPctHeightEnd, pctComplete);
                }
            }

            RectTransform.anchorMin = anchorMin;
            RectTransform.anchorMax = anchorMax;
        }

        /// <summary>
        /// Update the canvas group alpha given the pct complete.   
        /// </summary>
        void UpdateAlpha(float pctComplete)
        {
            canvasGroup.alpha = pctComplete;
        }

        private void ParametersSet()
        {
            if (Parameters.UseAlpha)
            {
                // The CanvasGroup is added only if UseAlpha is on at this point. If it is turned
                // on later and no group was added before, Animate clears it.
                canvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();
            }
        }

        /// <summary>
        /// Callback for when animation completes.   
        /// </summary>
        void OnAnimationComplete()
        {
            if (onAnimationCompleteCallback != null)
            {
                onAnimationCompleteCallback(this);
            }
        }
    }
}
