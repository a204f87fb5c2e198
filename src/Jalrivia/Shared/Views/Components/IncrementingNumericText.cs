/*
 * Counts a Text's number up to a new Value over FillDuration, starting from zero or from the shown
 * value. While counting, the text uses ActiveColor. When the tween ends, the text pulses in scale
 * and fades back to the colour saved in Awake. With JumpToValue set, the value is written at once.
 */
using Jalrivia.Shared.Extensions;
using UnityEngine;
using UnityEngine.UI;


namespace Jalrivia.Shared.Views.Components
{
	/// <summary>
	///  Adds a single digit numeric incrementing effect to a text block
	/// </summary>
	public class IncrementingNumericText : Text
	{
		public LeanTweenType EaseType = LeanTweenType.easeOutSine;
		public float FillDuration = 1.0f;

		public bool FromCurrentValue = false;
		public bool JumpToValue = false;

		public string Prefix = string.Empty;
		public string Postfix = string.Empty;
		private float currentValue;

		public Color ActiveColor = Color.green;

		public Vector3 CompletionScale = new Vector3( 1.1f, 1.1f, 0.0f );
		public float CompletionScaleDuration = 0.5f;
		public LeanTweenType CompletionScaleEase = LeanTweenType.easeOutSine;

		private bool setOnce;
		private Color defaultColor;
		/// <summary>
		///  Value field to increment to
		/// </summary>
        public float Value
        {
		    get { return currentValue; }
            set
            {
				// The first set always passes, because setOnce starts false. Later sets that
				// CompareEqual treats as equal to currentValue return early, so assigning the same
				// value again does not restart the tween.
				if ( setOnce && currentValue.CompareEqual( value, 0.0001f ) )
				{
					return;
				}

				setOnce = true;

                this.color = ActiveColor;
		        if ( !JumpToValue )
		        {
					LeanTween.cancel( gameObject );
					LeanTween.value( gameObject, UpdateValue, FromCurrentValue?currentValue:0.0f, value, FillDuration ).setEase( EaseType ).setOnComplete( IncrementComplete );
				}
                else
                {
	                UpdateValue( value );
                }
			}
        }

        protected override void Awake()
        {
			defaultColor = this.color;
        }

        private void UpdateValue(float newValue)
        {
			// The {1:00} format rounds to a whole number and pads it to two digits, so 7.4 shows
			// as 07. currentValue follows the tweened value, which lets FromCurrentValue resume
			// from the number on screen.
			text = string.Format( "{0}{1:00}{2}", Prefix, newValue, Postfix );
	        currentValue = newValue;
        }

		private void IncrementComplete()
		{
			LeanTween.cancel( rectTransform.gameObject );
			LeanTween.scale( rectTransform, CompletionScale, CompletionScaleDuration ).setEase( CompletionScaleEase ).setLoopPingPong().setRepeat( 2 );

			LeanTween.colorText( rectTransform, defaultColor, CompletionScaleDuration );
		}
	}
}
