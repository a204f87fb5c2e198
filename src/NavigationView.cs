/*
 * View for the navigation menu. Initialize stores the model given by NavigationController and logs
 * it; the view has no other behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Views.Components;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.MVC.Views;
using Jalrivia.Shared.Managers;


public class NavigationView : BaseUIView
{
	public NavigationView () : base()
	{}

	#region public_props

	public Jalrivia.GameSystem.Model.NavigationModel Model { get; private set; }
	#endregion

	#region public_methods

	public void Initialize(Jalrivia.GameSystem.Model.NavigationModel model)
	{
		Model = model;
		D.Log(string.Format("Initialized {0}", Model.ToString()));
	}
	#endregion
}
