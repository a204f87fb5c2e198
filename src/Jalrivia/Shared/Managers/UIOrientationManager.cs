/*
 * Works out a coarse orientation from the screen's shape whenever this object's RectTransform
 * reports a change, then broadcasts it. Update polls hasChanged and clears it, so each change
 * produces exactly one broadcast.
 */
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using UnityEngine;

namespace Jalrivia.Shared.Managers
{
	public class UIOrientationManager : Singleton<UIOrientationManager>
	{
		public DeviceOrientation CurrentOrientation { get { return currentOrientation; } }

		private RectTransform recTrans;

		private DeviceOrientation currentOrientation;

		private void Awake()
		{
			recTrans = GetComponent<RectTransform>();
		}

		protected virtual void Update()
		{
			UpdateOrientationWhenNeeded();
		}

		private void UpdateOrientationWhenNeeded()
		{
			if (recTrans.hasChanged)
			{
				recTrans.hasChanged = false;

				UpdateInputConfig();
			}
		}

		private void UpdateInputConfig()
		{
			// A square screen counts as portrait because width must be strictly greater than
			// height; e.g. 1920x1080 gives LandscapeLeft.
			var isLandscape = Screen.width > Screen.height;
			if (isLandscape)
			{
				currentOrientation = DeviceOrientation.LandscapeLeft;
			}
			else
			{
				currentOrientation = DeviceOrientation.Portrait;
			}

			Messenger.Broadcast("UIOrientationManager:UpdateOrientation", currentOrientation);
		}
	}
}
