/*
 * Shows a value against a maximum using a filled foreground image, optional preview images and
 * text labels. Setting Value stores it, either tweens or jumps the foreground fill to value
 * divided by MaxValue, and updates the preview fills and labels immediately. Setting MaxValue
 * re-runs the Value setter so every display uses the new ratio.
 */
using System;
using Jalrivia.Shared.Base;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Jalrivia.Shared.Views.Components
{
	public class ProgressBar : BaseMonoBehaviour
	{
		public Image Foreground;

		public Image FillTargetImage;

		public Image FillTargetBorder;

		public Text CurrentValueText;

		public IncrementingNumericText IncrementingValueText;

		public Text MaxValueText;

		public float FillDuration = 1f;

		public bool TextAsPct;

		public bool JumpToValue;

		public Action FillCompleted;

		private float maxValue = 100;

		private float currentValue;

		public float Value
		{
			get
			{
				return currentValue;
			}
			set
			{
				currentValue = value;

				var pct = value / MaxValue;

				if (Foreground != null)
				{
					if (!JumpToValue)
					{
						// Any tween still running on the foreground is cancelled first, so an
						// older animation cannot overwrite the new fill.
						LeanTween.cancel(Foreground.gameObject);
						LeanTween
							.value(Foreground.gameObject, UpdateValue, Foreground.fillAmount, value / MaxValue, FillDuration)
							.setEase(LeanTweenType.easeOutSine)
							.setOnComplete(FillCompleted);
					}
					else
					{
						UpdateValue(pct);
					}
				}

				if (FillTargetImage != null)
					FillTargetImage.fillAmount = pct;

				if (FillTargetBorder != null)
					FillTargetBorder.fillAmount = pct;

				if (CurrentValueText != null)
				{
					if (TextAsPct)
					{
						// Rounds to a whole percent; e.g. a value of 45 with a maximum of 60 shows
						// "75%".
						CurrentValueText.text = $"{currentValue / MaxValue * 100:0}%";
					}
					else if (MaxValueText != null)
					{
						// When a separate max label exists, this label shows only the current
						// value.
						CurrentValueText.text = $"{currentValue}";
					}
					else
					{
						CurrentValueText.text = $"{currentValue} / {MaxValue}";
					}
				}

				if (MaxValueText != null)
				{
					MaxValueText.text = $"{MaxValue}";
				}

				if (IncrementingValueText != null)
				{
					IncrementingValueText.Value = currentValue;
				}
			}
		}

		public float MaxValue
		{
			get
			{
				return maxValue;
			}
			set
			{
				// A maximum of zero is replaced by 1, so the ratio in the Value setter never
				// divides by zero.
				value = value != 0 ? value : 1;

				maxValue = value;

				Value = Value; // To trigger a pct refresh
			}
		}

		private void UpdateValue(float newValue)
		{
			Foreground.fillAmount = newValue;
		}

		public void SetFillTargetPreview(float amount)
		{
			var pct = amount / MaxValue;
			// Adds the preview ratio to the current ratio; e.g. a current value of 30, an amount
			// of 20 and a maximum of 100 give 0.3 + 0.2 = 0.5.
			pct = Mathf.Min(currentValue / MaxValue + pct, MaxValue);

			if (FillTargetImage != null)
				FillTargetImage.fillAmount = pct;

			if (FillTargetBorder)
				FillTargetBorder.fillAmount = pct;
		}
	}
}
