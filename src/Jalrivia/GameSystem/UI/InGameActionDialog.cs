/*
 * Shows progress toward a required number of actions as "count / required" text. On completion it
 * plays a tween that fades the dialog out while scaling it up, then invokes the caller's callback.
 */
namespace Jalrivia.GameSystem.UI {
	using Jalrivia.Shared.Views.Components;
	using UnityEngine.UI;
	using System;
	using UnityEngine;

	public class InGameActionDialog : Dialog {
		public Text ActionCount;
		public int RequiredCompletionCount = 1;
		public float CompleteDuration = 1.0f;
		public LeanTweenType CompletedEaseType = LeanTweenType.easeOutCubic;
		public CanvasGroup CanvasGroup;

		private bool completeActive;

		public void UpdateCompletionCount(int count) {
			ActionCount.text = string.Format("{0} / {1}", count, RequiredCompletionCount);
		}

		/// <summary>
		/// completeActive is private and never cleared, so each instance runs the completion tween,
		/// its callback and the sound at most once.
		/// </summary>
		public void ActionComplete(Action onComplete) {
			if (completeActive) {
				return; 
			}
			completeActive = true;
			LeanTween.value(gameObject, value => {
				CanvasGroup.alpha = (1.0f - value);
				// The tweened value runs 0 to 1, so alpha goes 1 to 0 while scale grows from 1 to
				// 2; at 0.5 the dialog is half transparent and 1.5 times its size.
				gameObject.transform.localScale = Vector3.one + (Vector3.one * value);
			}, 0.0f, 1f, CompleteDuration).setOnComplete(onComplete);
			Jalrivia.Shared.Base.Singleton<ZalviDor.Common.AudioService>.Instance.PlaySystemSE("nt_tap_03");
		}
	}
}
