/*
 * Fades one background canvas in or out with LeanTween. It activates the canvas before a fade-in
 * and, when the fade ends, sets its active state to match the target.
 */
using UnityEngine;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;

namespace Jalrivia.GameSystem.UI
{
    public class EffectCanvasItem : BaseMonoBehaviour
    {
        public CanvasGroup CanvasGroup;
        public float FadeInDuration = 1.25f;
        public float FadeOutDuration = 1.25f;
        public LeanTweenType EaseType = LeanTweenType.easeInExpo;

        public void ShowCanvas(bool show)
        {
            if (show)
            {
                this.gameObject.SetActiveSafe(true);
            }

            float fromAlpha = CanvasGroup.alpha;
            // Cancelling first and starting from the current alpha lets a request reversed
            // mid-fade continue smoothly, instead of two tweens fighting over the alpha.
            LeanTween.cancel(CanvasGroup.gameObject);
            LeanTween.value(CanvasGroup.gameObject, (value) =>
            {
                CanvasGroup.alpha = value;
            }, fromAlpha, show ? 1 : 0, show ? FadeInDuration : FadeOutDuration)
            .setEase(EaseType)
            .setOnComplete(() =>
            {
                gameObject.SetActiveSafe(show);
            });
        }
    }
}
