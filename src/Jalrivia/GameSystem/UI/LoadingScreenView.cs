/*
 * Drives the loading screen between screens: fighter portraits, an expanding ghost copy of each
 * portrait, a replayable Flux sequence, a random tip, and a full-screen fade. Initialize must run
 * first because it stores the model and the tip table that ActivateToolTip draws from. Fade in
 * raises the canvas alpha from 0 to 1; fade out lowers it from 1 to 0 over a duration from game
 * constants, then hides this panel and the UI background and calls FadeCompleteCallback.
 */
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Extensions;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class LoadingScreenView : Shared.MVC.Views.BaseUIView
    {
        public Jalrivia.GameSystem.Model.LoadingScreenModel Model { get; private set; }

        public CharacterInfoWidget Fighter1Widget;
        public CharacterInfoWidget Fighter2Widget;
        public Image Player1AnimatedPortrait;
        public Image Player2AnimatedPortrait;
        public Text TipText;
        public CanvasGroup FadeCanvas;
        public Image VSImage;
        
        public float TextAlphaInDuration = 0.5f;
        public Vector3 PortraitScaleTarget = new Vector3(1.5f, 1.5f, 1);
        public float PortraitAnimationDuration = 1.5f;
        public LeanTweenType PortraitAnimationEase = LeanTweenType.easeOutQuad;
        public Flux.FSequence FluxSequence;
        public float FadeInDuration = 0.3f;
        public float FadeOutDuration = 1.0f;
        public LeanTweenType FadeType = LeanTweenType.easeOutExpo;
        public System.Action FadeCompleteCallback {get; set;}

        private Dictionary<int, Jalrivia.GameSystem.Definitions.LoadingScreenTipsDefinition> tips;

        public void Initialize(Jalrivia.GameSystem.Model.LoadingScreenModel model)
        {
            Model = model;

            tips = GameDataStore.Instance.LoadingScreenTipsMap;
        }

        public void ShowPortraits(bool show)
        {
            Fighter1Widget.gameObject.SetActiveSafe(show);
            Fighter2Widget.gameObject.SetActiveSafe(show);
        }

        public void AnimatePortraits(Image player1, Image player2)
        {
            // A null source image hides its animated portrait instead of animating it.
            Player1AnimatedPortrait.enabled = player1 != null;
            if (Player1AnimatedPortrait.enabled)
            {
                AnimatePortrait(Player1AnimatedPortrait, player1);
            }
            
            Player2AnimatedPortrait.enabled = player2 != null;
            if (Player2AnimatedPortrait.enabled)
            {
                AnimatePortrait(Player2AnimatedPortrait, player2);
            }
        }

        public void GetReadySequence()
        {
            // Stopping before playing from time 0 restarts the sequence even if it is still
            // running.
            FluxSequence.Stop(true);
            FluxSequence.Play(0);
        }

        public void AnimatePortrait(Image animatedPortrait, Image mainImage)
        {
            animatedPortrait.sprite = mainImage.sprite;
            // The copy starts at 30% alpha and normal scale, then fades to 0 while growing to
            // PortraitScaleTarget over PortraitAnimationDuration.
            animatedPortrait.color = new Color(animatedPortrait.color.r, animatedPortrait.color.g, animatedPortrait.color.b, 0.3f);
            animatedPortrait.rectTransform.localScale = Vector3.one;
            LeanTween.alpha(animatedPortrait.rectTransform, 0, PortraitAnimationDuration);
            LeanTween.scale(animatedPortrait.rectTransform, PortraitScaleTarget, PortraitAnimationDuration);
        }

        public void ActivateToolTip(bool show)
        {
            if (show)
            {
                TipText.gameObject.SetActiveSafe(true);
                TipText.text = RandomService.Instance.RandomValue(tips.Values.ToList()).Description;

                Color textColor = TipText.color;
                // The tip starts fully transparent and fades to opaque over TextAlphaInDuration.
                TipText.color = new Color(textColor.r, textColor.g, textColor.b, 0.0f);
                LeanTween.alphaText(TipText.rectTransform, 1.0f, TextAlphaInDuration);
            }
            else
            {
                TipText.gameObject.SetActiveSafe(false);
            }
        }
        
        public void Fade(bool fadeIn)
        {
            // Alpha is snapped to the start value first so the tween always runs the full range.
            FadeCanvas.alpha = fadeIn ? 0 : 1;
            var duration = !fadeIn ? 
                (float) GameDataStore.Instance.ConstantsFloatMap["LOADING_SCREEN_FADE_OUT_DURATION_SEC"].Value : 
                FadeInDuration;
            
            // Fading out clears the effect background at the start of the fade.
            if (!fadeIn) Messenger.Broadcast("ShowBGTypeMsg", EffectCanvas.eBackgroundType.None);

            LeanTween.alphaCanvas(FadeCanvas, !fadeIn ? 0 : 1, duration).setEase(FadeType).setOnComplete(() =>
            {
                // Only fading out finishes with hiding the panel and the callback; a fade in just
                // ends at alpha 1.
                if (!fadeIn)
                {
                    Singleton<Shared.Managers.ViewManager>.Instance.HidePanel("pLoadingScreen");
                    UICanvas.Instance.ShowBackground(false);
                    if (FadeCompleteCallback != null)
                        FadeCompleteCallback();
                }
            });
        }
    }
}
