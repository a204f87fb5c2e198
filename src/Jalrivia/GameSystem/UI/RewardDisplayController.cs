/*
 * Ties the reward display's Continue button to a callback. Initalize stores the callback and binds
 * the button, and a click hides this panel through ViewManager before calling it.
 */
using UnityEngine;
using System;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;

namespace Jalrivia.GameSystem.UI
{
	public class RewardDisplayController : MonoBehaviour
	{
		public RewardDisplayView View{get;private set;}

		private Action OnFinishedDisplay;

		void Awake()
		{
			View = GetComponent<RewardDisplayView>();
		}

		public void Initalize(RewardInfo info, Action onClickFinished)
		{
			OnFinishedDisplay = onClickFinished;

			// Removing before adding keeps a single listener when Initalize runs more than once.
			View.ContinueButton.onClick.RemoveListener(FinishDisplay);
			View.ContinueButton.onClick.AddListener(FinishDisplay);
		}

		private void FinishDisplay()
		{
			CloseDisplay();

			if(OnFinishedDisplay != null)
			{
				OnFinishedDisplay();
			}
		}

		private void CloseDisplay()
		{
			Singleton<ViewManager>.Instance.HidePanel(gameObject);
		}
	}
}
