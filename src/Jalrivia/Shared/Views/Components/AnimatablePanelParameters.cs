/*
 * Holds the settings for one panel's animation: its target, axis, easing type, start and end
 * anchors, an optional curve path, and the position and alpha options with their durations. The
 * Set methods copy anchors from a RectTransform, and the MoveTo methods write them back onto one.
 */
using System;
using Jalrivia.Shared.Base;
using UnityEngine;


namespace Jalrivia.Shared.Views.Components
{
	public class AnimatablePanelParameters : BaseMonoBehaviour
	{
		/// <summary>
		/// NonSerialized fields are not saved with the object, so they are false after every load.
		/// </summary>
		[NonSerialized] 
		public bool ShowManipulators;
		[NonSerialized] 
		public bool ShowDetails;

		/// <summary>
		/// The choreographer uses this panel as the key for these parameters.
		/// </summary>
		public AnimatablePanel	TargetPanel;


        //
        // BLOCK: Path
        //
		public AnimatablePanel.eAnimationAxis	AnimationAxis;
		public LeanTweenType					LeanTweenType = LeanTweenType.linear;

		public Vector2					StartAnchorMin;
		public Vector2					StartAnchorMax;

		public Vector2					EndAnchorMin;
		public Vector2					EndAnchorMax;

		public bool 					UsePath;
		public AnimationCurve 			OptionalPath;


		//
		// POSITION OPTIONS
		//
		[Header("Position")]
		public bool						UsePosition				= true;
		public float					PositionDuration		= 0.4f;
		public bool						FromCurrentPosition		= true;



        //
        // ALPHA OPTIONS
        //
		[Header("Alpha")]
		public bool						UseAlpha;
		public bool						FromCurrentAlpha		= true;
		public float					AlphaDuration			= 0.4f;

		/// <summary>
		/// Range only limits the inspector slider to 0 through 1; code can still set other values.
		/// </summary>
		[Range(0, 1)]
		public float					StartAlpha;

		[Range(0, 1)]
		public float					EndAlpha				= 1f;


		/// <summary>
		/// Captures the rect's current anchors as the start pose. SetEndAnchorPositions does the
		/// same for the end pose.
		/// </summary>
		public void SetStartAnchorPositions(RectTransform rect)
		{
			StartAnchorMin = rect.anchorMin;
			StartAnchorMax = rect.anchorMax;
		}

		public void SetEndAnchorPositions(RectTransform rect)
		{
			EndAnchorMin = rect.anchorMin;
			EndAnchorMax = rect.anchorMax;
		}

		public void MoveToStartAnchorPositions(RectTransform rect)
		{
			rect.anchorMin = StartAnchorMin;
			rect.anchorMax = StartAnchorMax;
		}

		public void MoveToEndAnchorPositions(RectTransform rect)
		{
			rect.anchorMin = EndAnchorMin;
			rect.anchorMax = EndAnchorMax;
		}
	}
}
