using UnityEngine;
using UnityEngine.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.MVC.Views;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Patterns;
using Jalrivia.Shared.Patterns.Observable;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Audio;
using Jalrivia.Shared.Views.Components;
using Jalrivia.Shared.Tweeners;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;

public class AccountInfoView : BaseUIView 
{
	#region Model Reference
	public AccountInfoModel Model { get; private set; }
	public void Initialize(AccountInfoModel model)
	{
		Model = model;
		D.Log("Initialized " + Model.ToString());
	}
	#endregion

	#region Top Bar
	public Image TopFighterImage;

	//button row
	public Button HomeButton;
	public Button BackButton;
	public Button AchievementButton;

	// currencies
	public IncrementingNumericText HardCurrencyText;// buys physical in-game gatchapon
	public IncrementingNumericText SoftCurrencyText;// buys items in shop

	// user name
	public Text UserNameText;
	
	// user level
	public ProgressBar UserLevelProgress;
	public Text UserLevelText; 
	#endregion

	#region Social
	[Header("Social")]
	public Button SocialButton;
	#endregion

	#region Update View
	public void UpdateBackButton(bool inMainMenu)
	{
		// the back button is default hidden and will be shown by activation
		// the achievements replace it in the top menu
		// this function just takes care of showing them correctly
		BackButton.gameObject.SetActiveSafe(!inMainMenu);
		AchievementButton.gameObject.SetActiveSafe(inMainMenu);
		HomeButton.gameObject.SetActiveSafe(!inMainMenu);
		SocialButton.gameObject.SetActiveSafe(inMainMenu);

	}

	public void UpdateWalletView()
	{
		// simply change the value of the text using the incrementing text helper component
		HardCurrencyText.Value = (float)Model.AccountService.Wallet.HardCurrency;
		SoftCurrencyText.Value = (float)Model.AccountService.Wallet.SoftCurrency;
	}

	public void UpdateEXPView()
	{
		// Example: with start 1000, next 1500 and XP 1200, the bar has a maximum of 500 and sweeps
		// to 200, which is 40%. If next equals start, the maximum is 0.
		int start = 0;
		int next = 0;
		int level = 0;
		// find our current level bound and next level bound
		UserAccountService.Instance.GetXPBounds(ref start, ref next, ref level);
		// determine level up bracket
		float maxTotalXP = next - start;
		// save current display state to prevent one way transitions
		float fromTotal = UserLevelProgress.Value;
		// determine current progress in bracket
		float curTotalXP = (UserAccountService.Instance.Wallet.XP - start);
		// first we fast forward to the 'from' position
		// setting JumpToValue causes it to skip the 'sweep' animation
		UserLevelProgress.MaxValue = maxTotalXP; 
		UserLevelProgress.JumpToValue = true;
		UserLevelProgress.Value = fromTotal;

		// then we reset the JumpToValue flag and do our normal update
		// causing it to sweep to the 'to' position
		UserLevelProgress.JumpToValue = false;
		UserLevelProgress.Value = curTotalXP;
	}
	#endregion
}
