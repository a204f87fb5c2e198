using UnityEngine;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Managers;

namespace Jalrivia.GameSystem
{
	/// <summary>
	/// The Transition Manager Model/Controller is a singleton class designed
	/// to control the behaviour of the Transition Panel Canvas. The
	/// Transition Canvas is intended to be used whenever the game needs
	/// to perform a transition between between real time 3D and 2D 
	/// UI Canvii. The primary use case is to transition between the 
	/// 2D UI and a special 3D animation (e.g. victory lap or super attack).
	/// </summary>
	public class TransitionManager : MonoBehaviour
	{
		/// <summary>
		/// Up to two show requests start a fade. A third returns early until the fade completes and
		/// resets the count to 0.
		/// </summary>
		private int showCallCount = 0;
		
		TransitionView transitionView = null;

		void Awake()
		{
			Messenger.AddListener(MessengerType.ShowTransitionScreenMsg.ToString(), OnShowTransitionScreen);
			Messenger.AddListener(MessengerType.HideTransitionScreenMsg.ToString(), OnHideTransitionScreen);
			
			// The panel is hidden at startup, so the overlay stays off until the first show
			// message.
			GameObject transitionPrefab = Singleton<ViewManager>.Instance.GetPanel(PanelNames.PTRANSITIONPANEL);
			transitionView = transitionPrefab.GetComponent<TransitionView>();
			transitionPrefab.SetActiveSafe(false);
		}

		void OnDestroy()
		{
			Messenger.RemoveListener(MessengerType.ShowTransitionScreenMsg.ToString(), OnShowTransitionScreen);
			Messenger.RemoveListener(MessengerType.HideTransitionScreenMsg.ToString(), OnHideTransitionScreen);
		}

		void OnShowTransitionScreen()
		{
			if (showCallCount > 1)
				return;

            showCallCount++;
			ShowTransitionScreen();
		}

		void OnHideTransitionScreen ()
		{
			// Only lowers the count, never below 0. The panel is hidden by the end of the fade,
			// not here.
			showCallCount = Mathf.Max(showCallCount - 1, 0);
		}
		
		private void ShowTransitionScreen()
		{
			Singleton<ViewManager>.Instance.ShowPanel(PanelNames.PTRANSITIONPANEL, null);

            // Keeps the starting color so completion can restore it. The alpha tweens from 1 to 0
            // over one second.
            Color initialColor = transitionView.Image.color;
			transitionView.Image.color = initialColor;

			LeanTween.value(transitionView.Image.gameObject, (val, ratio) => {
				transitionView.Image.color = new Color(initialColor.r,initialColor.g,initialColor.b,val);
			}, 1.0f, 0.0f, 1.0f).setEase(LeanTweenType.easeOutQuad).
			setOnComplete(() =>
			{
				Singleton<ViewManager>.Instance.HidePanel(PanelNames.PTRANSITIONPANEL);
				transitionView.Image.color = initialColor;
				showCallCount = 0;
			});
		}
	}
}
