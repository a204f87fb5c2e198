/*
 * View for the match results screen: result banner, battle stats, fighter widgets, experience bar,
 * leaderboard rank and a reward grid with particle effects. MatchResultsController calls it to
 * lock and unlock sections, set the result and fill rewards and experience. DisplayXPEarned stores
 * the starting and gained experience, and EnableLevelUpPanel reuses them to redraw the bar against
 * the new level after the level-up dialog opens. DoesConsumeBackBtn lets a back press close that
 * dialog first.
 */
using ZalviDor.Common;
using Jalrivia.GameSystem;
using Jalrivia.GameSystem.Arbitration;
using Jalrivia.GameSystem.Services;
using Jalrivia.GameSystem.UI;

using UnityEngine;
using Jalrivia.Shared.MVC.Views;
using Jalrivia.Shared.Views.Components;
using System;
using Jalrivia.Shared.Base;
using System.Collections.Generic;

using UnityEngine.UI;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Managers;

public class MatchResultsView : BaseUIView
{
	public MatchResultsView() : base()
	{ }

	#region public_vars
	[Header("Stats Text")]
	public Image WinImage;
	public Image LossImage;

	public Text MatchResultText;
	public IncrementingNumericText DamageOutputText;
	public IncrementingNumericText DamageReceivedText;
	public Text TimeTakenText;
	public IncrementingNumericText MaxComboText;

	[Header("Character Widget")]
	public CharacterInfoWidget SelfWidget;
	public CharacterInfoWidget OpponentWidget;

	public Color WinTextColor;
	public Color LossTextColor;

	public Color WinShadowColor = Color.black;
	public Color LossShadowColor = Color.white;



	[Header("Level / Exp")]
	public Text CurrentLevelText;
	public ProgressBar ExpProgressBar;
	public Image FighterPortrait;

	[Header("Dojo Rank")]
	public Text CurrentDojoRankText;

	[Header("Leaderboard")]
	public GameObject LeaderboardObject;
	public Text LeaderboardText;

	[Header("Item Grid")]
	public MatchResultItemGrid MatchResultItemGrid;

	[Header("VFX")]
	public GameObject HCTarget;
	public GameObject SCTarget;

	/// <summary>
	/// Particle prefabs and their target objects for HC and SC currency rewards; SetReward and
	/// SetCurrencyReward attach them to matching grid entries.
	/// </summary>
	public MoveParticleToPos HCParticles;
	public MoveParticleToPos SCParticles;
	public ParticleContainer RewardIntroParticles;

	[Header("Loading Icon")]
	public GameObject ResultLoadingIcon;

	[Header("Containers")]
	public GameObject ExpContainer;
	public GameObject ItemGridContainer;

	[Header("Tunables")]
	public float ExitDuration = 0.4f;
	#endregion
	#region public_props
	public Jalrivia.GameSystem.Model.MatchResultsModel Model { get; private set; }

    public AnimatablePanelChoreographer Choreographer { get; set; }
	#endregion
	#region life_cycle


	protected override void OnEnable ()
	{
		base.OnEnable ();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}
	#endregion
	public void Initialize(Jalrivia.GameSystem.Model.MatchResultsModel model)
	{
		Choreographer = GetComponent<AnimatablePanelChoreographer>();
		Model = model;
		D.Log(string.Format("Initialized {0}", Model.ToString()));
	}

	/// <summary>
	/// Returns true after dismissing an open level-up dialog, so the controller does not navigate
	/// away on that press.
	/// </summary>
	public bool DoesConsumeBackBtn()
	{
		if (levelUpDialogInstance != null)
		{
			levelUpDialogInstance.Dismiss();
			levelUpDialogInstance = null;
			return true;
		}
		return false;
	}

	#region public_methods
	
	#region UI_Methods
	public void SetExpLoadingProcess(bool isLoading)
	{
		// Hidden while loading and shown once experience is ready.
		ExpContainer.SetActive(isLoading == false);
	}

	public void SetRewardLoadingProcess(bool isLoading)
	{
		// The loading icon and the item grid are always in opposite states.
		ResultLoadingIcon.SetActive(isLoading);
		ItemGridContainer.SetActive(isLoading == false);
	}


	/// <summary>
	/// Stores the dialog so a back press can dismiss it, and clears it again on dismiss. Once the
	/// dialog shows, the bar is redrawn from the stored StartExp and GainedExp with isLevelUp
	/// false, so it uses the current level's bounds.
	/// </summary>
	public void EnableLevelUpPanel(int newLevel)
	{
		Singleton<ViewManager>.Instance.ShowDialog("Dialogs/MatchResultLevelUpDialog", dialog => {
			
			levelUpDialogInstance = dialog;

			var controller = dialog.GetComponent<MatchResultLevelUpDialog>();

			controller.Initialize(newLevel);
			controller.gameObject.SetActive(true);

			SetLevel(StartExp, GainedExp, false);

			dialog.OnDismiss = disDialog =>
			{
				levelUpDialogInstance = null;
			};
		});
	}

	/// <summary>
	/// Scales the bar to one level's span and animates from the start to the end experience within
	/// that span. Without a level-up: min 100, max 250, startExp 130, gained 50 gives maxValue 150,
	/// start 30 and end 80. With a level-up the span is currentLevelMin minus prevLevelMax: 250 and
	/// 100 with startExp 200 and gained 80 give max 150, start 100 and end 180, clamped to 150.
	/// </summary>
	public void SetLevel(int startExp, int gainedExp, bool isLevelUp)
	{
		int currentLevelMin = 0;
		int currentLevelMax = 0;
		int prevLevelMax = 0;

		UserAccountService.Instance.GetXPBounds(ref currentLevelMin, ref currentLevelMax, ref prevLevelMax);

		float maxValue = 0.0f;
		float startValue = 0.0f;
		float endValue = 0.0f;

		if (isLevelUp == true)
		{
			maxValue   = currentLevelMin - prevLevelMax;
			startValue = startExp - prevLevelMax;
		}
		else
		{
			maxValue   = currentLevelMax - currentLevelMin;
			startValue = startExp - currentLevelMin;
		}

		ExpProgressBar.MaxValue = maxValue;

		// The start value is set while JumpToValue is on; it is turned off before endValue is
		// assigned.
		ExpProgressBar.JumpToValue = true;
		ExpProgressBar.Value = startValue;
		ExpProgressBar.JumpToValue = false;

		endValue = startValue + gainedExp;

		if (endValue > maxValue)
		{
			endValue = maxValue;
		}

		ExpProgressBar.Value = endValue;

		SetLevelUp(UserAccountService.Instance.Level.Value);
	}

	public void SetLevelUp(int newLevel)
	{
		CurrentLevelText.text = "Lvl: " + newLevel;
	}

	public void SetLeaderboard(LeaderboardPlayer player)
	{
		LeaderboardText.text = "#" + player.PositionValue;
	}

	/// <summary>
	/// Builds one grid entry each from consumables, containers, key containers and currency
	/// bundles, in that order. Only bundles whose currency code is exactly "HC" or "SC" get a
	/// particle effect. The refresh callback plays the effect on every grid item.
	/// </summary>
	public void SetReward(RewardInfo rewardInfo)
	{
		var itemList = new List<MatchResultItemInfo>();

		for (int i = 0; i < rewardInfo.Consumables.Count; ++i)
		{
			var item = rewardInfo.Consumables[i];

			var info = new MatchResultItemInfo(
				item.ProductID,
				item.GetImage(),
				(int)item.Count);

			itemList.Add(info);
		}

		for (int i = 0; i < rewardInfo.Containers.Count; ++i)
		{
			var item = rewardInfo.Containers[i];

			var info = new MatchResultItemInfo(
				item.ProductID,
				item.GetImage(),
				(int)item.Count);

			itemList.Add(info);
		}

		for (int i = 0; i < rewardInfo.KeyContainers.Count; ++i)
		{
			var item = rewardInfo.KeyContainers[i];

			var info = new MatchResultItemInfo(
				item.ProductID,
				item.GetImage(),
				(int)item.Count);

			itemList.Add(info);
		}

		for (int i = 0; i < rewardInfo.CurrencyBundles.Count; ++i)
		{
			var item = rewardInfo.CurrencyBundles[i];

			var info = new MatchResultItemInfo(
				item.ProductID,
				item.GetImage(),
				(int)item.Quantity);

			var currency = item.CurrencyCode;

			switch (currency)
			{
				case "HC":
					info.ParticleToSpawn = HCParticles;
					info.ParticleTarget = HCTarget;
					break;
					
				case "SC":
					info.ParticleToSpawn = SCParticles;
					info.ParticleTarget = SCTarget;
					break;
			}
			
			itemList.Add(info);
		}

		MatchResultItemGrid.RefreshList (itemList, ()=> { for(int i = 0; i < MatchResultItemGrid.GridItems.Count; i++) { MatchResultItemGrid.GridItems[i].PlayVFX(); } });
	}

	public void SetProtrait(Sprite portrait)
	{
		FighterPortrait.sprite = portrait;
	}

	/// <summary>
	/// Builds one entry per currency key, with no product id and the amount as the count. The key
	/// is uppercased before matching, so "hc" and "HC" both get the HC particles.
	/// </summary>
	public void SetCurrencyReward(Dictionary<string, int> currencyRewards)
	{
		var itemList = new List<MatchResultItemInfo>();

		foreach (var entry in currencyRewards)
		{
			var info = new MatchResultItemInfo(
				string.Empty,
				UIResourceService.Instance.GetItemImage (entry.Key),
				entry.Value);

			string currencyUpperCase = entry.Key.ToUpper();
			switch(currencyUpperCase)
			{
				case "HC":
					info.ParticleToSpawn = HCParticles;
					info.ParticleTarget = HCTarget;
					break;
					
				case "SC":
					info.ParticleToSpawn = SCParticles;
					info.ParticleTarget = SCTarget;
					break;
			}

			itemList.Add(info);
		}

		MatchResultItemGrid.RefreshList (itemList, ()=> { for(int i = 0; i < MatchResultItemGrid.GridItems.Count; i++) { MatchResultItemGrid.GridItems[i].PlayVFX(); } });
	}
	
	public void ClearRewardList()
	{   
		MatchResultItemGrid.ClearGrid();
	}

	public void SetResult(BattleResults results)
	{
		// A null result clears the stats, widgets and banner images instead.
		if(results == null)
		{
			ClearResults();
			return;
		}

		var result = results.TypeOfResult;
		var resultString = string.Empty;
		// Result types other than Win or Loss keep an empty string and yellow text; the shadow
		// colour chosen here is not applied to any component.
		var textColor = Color.yellow;
		var shadowColor = Color.black;

		switch (result)
		{
			case BattleResults.ResultType.Win:
				resultString = "YOU WIN!";
				textColor = WinTextColor;
				shadowColor = WinShadowColor;
				break;
				
			case BattleResults.ResultType.Loss:
				resultString = "YOU LOSE!";
				textColor = LossTextColor;
				shadowColor = LossShadowColor;
				break;
		}

		bool isWinner = result == BattleResults.ResultType.Win;
		
		WinImage.gameObject.SetActiveSafe(isWinner);
		// Any result other than Win shows the loss image.
		LossImage.gameObject.SetActiveSafe(!isWinner);
		
		MatchResultText.text = resultString;
		MatchResultText.color = textColor;
		
		var timeSpan = TimeSpan.FromSeconds(results.BattleDuration);
		
		// Whole minutes and two-digit seconds: 125 seconds shows "2:05".
		TimeTakenText.text = string.Format ("{0}:{1:00}", (int)timeSpan.TotalMinutes, timeSpan.Seconds);
		
		// Fighter 1 is the opponent; damage output is the HP it lost from its initial value.
		if (results.Context.Fighters.Count > 1)
		{
			var rightFighter = results.Context.Fighters[1];
			
			OpponentWidget.FighterInfo = rightFighter.Fighter;
			
			DamageOutputText.Value = rightFighter.FighterInitialHP - rightFighter.Fighter.FighterHPCurrent;
		}

		// Fighter 0 is the player; damage received is the HP it lost.
		if (results.Context.Fighters.Count > 0)
		{
			var leftFighter = results.Context.Fighters[0];
			
			SelfWidget.FighterInfo = leftFighter.Fighter;
			
			DamageReceivedText.Value = leftFighter.FighterInitialHP - leftFighter.Fighter.FighterHPCurrent;
		}
		
		MaxComboText.Value = results.Context.Fighters [0].InGameMaxChain;
	}
	
	/// <summary>
	/// A null grant leaves the bar untouched. Gained experience is the "XC" entry, or 0 when that
	/// key is missing. Both values are kept for EnableLevelUpPanel.
	/// </summary>
	public void DisplayXPEarned(Dictionary<string, int> expResults, int startExp, bool isLevelUp)
	{
		if (expResults == null)
		{
			return;
		}

		int xcExp = 0;

		if (expResults.ContainsKey("XC"))
		{
			xcExp = expResults["XC"];
		}

		StartExp = startExp;
		GainedExp = xcExp;

		SetLevel(startExp, xcExp, isLevelUp);
	}

	/// <summary>
	/// Resets the widgets, images, time text and counters for a screen with no result.
	/// </summary>
	private void ClearResults()
	{
		SelfWidget.FighterInfo = null;
		OpponentWidget.FighterInfo = null;

		WinImage.gameObject.SetActiveSafe(false);
		LossImage.gameObject.SetActiveSafe(false);

		TimeTakenText.text = string.Empty;

		DamageOutputText.Value = 0f;
		DamageReceivedText.Value = 0f;

		MaxComboText.Value = 0f;
	}
	#endregion

	#endregion
	#region delegates
	#endregion
	#region private_data_members
	/// <summary>
	/// Set by DisplayXPEarned and read by EnableLevelUpPanel to redraw the bar after a level-up.
	/// </summary>
	private int StartExp;
	private int GainedExp;

	/// <summary>
	/// Non-null only while the level-up dialog is open; DoesConsumeBackBtn and the dialog's dismiss
	/// callback clear it.
	/// </summary>
	private Dialog levelUpDialogInstance;
	#endregion
}
