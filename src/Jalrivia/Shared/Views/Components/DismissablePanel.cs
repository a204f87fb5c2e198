/*
 * A Dialog that calls Dismiss when clicked, using the assigned DismissButton or else the Button
 * required on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.Shared.Views.Components
{
	[RequireComponent(typeof(Button))]
	public class DismissablePanel : Dialog
	{
		public Button DismissButton;

		void Awake () 
		{
			if (DismissButton == null)
				DismissButton = GetComponent<Button>();
			
			if (DismissButton != null)
			{
	            DismissButton.onClick.AddListener(() =>
				{
					Dismiss();   // hide self
				});
			}			
		}
	}
}
