/*
 * Holds the account panel's inspector-assigned widgets, which the controller fills: the name
 * input, champion portrait, level and XP texts, progress bar and Facebook button. Initialize keeps
 * the controller's model and logs it.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared;
using Jalrivia.Shared.MVC.Views;
using Jalrivia.GameSystem.Model;
using Jalrivia.Shared.Base;
using Jalrivia.GameSystem.Views.Components;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Views.Components;

public class UserAccountPanelView : BaseUIView
{
	public Button FacebookButton;
	
	public InputField UserNameText;

	public Text PlayerID;

	public Text Rank;
	public Image TopFighter;

	public Text				AccountLevelText;

	public ProgressBar				UserLevelProgress;

	public Text				UserLevelText;

	public Text				UserXP;

	public Text				UserNextXP;

	/// <summary>
	/// The controller wires and restyles this button for Facebook linking.
	/// </summary>
	public Button FBButton;

	public UserAccountPanelModel Model 
	{
		get;
		private set;
	}

	public void Initialize( UserAccountPanelModel model  )
	{
		Model = model;
		D.Log( string.Format( "Initialized {0}", Model.ToString() ) );
	}
}
