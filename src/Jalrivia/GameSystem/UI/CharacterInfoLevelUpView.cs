/*
 * Fills a fighter's level-up panel from the fighter, the level and mastery tables in
 * GameDataStore, and the player's wallet, then handles the purchase button. UpdateFighterInfo has
 * to run before OnTryPurchaseLevel, because it caches the current and next level definitions and
 * the wallet balance that the purchase checks read. The panel has a collapsed view showing the
 * current level and an expanded view previewing the next one, and Open switches between them. A
 * confirmed purchase is reported to the caller through the stored callback; this view does not
 * refresh itself.
 */
using System;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Views.Components;
using Jalrivia.Shared.Views.Modals;
using Ssg;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI {
	public class CharacterInfoLevelUpView : BaseMonoBehaviour {
		FighterInfo fighterInfo;
		int currencyAmount;
		FighterLevelsDefinition nextDef;
		FighterLevelsDefinition currentDef;

		/// <summary>
		/// Set by UpdateFighterInfo and invoked only after the progression service confirms the
		/// level purchase.
		/// </summary>
		Action OnPurchaseSuccessAction;

		[Header("Open")]
		public GameObject OpenContainer;
		public ProgressBar OpenBar;
		public Text OpenLevelTitle;
		public Text PowerBase;
		public Text PowerBonus;
		public Text BasicBase;
		public Text BasicBonus;
		public Text WazaBase;
		public Text WazaBonus;
		public Text HPBase;
		public Text HPBonus;
		public GameObject RageContainer;
		public Text RageBase;
		public Text RageBonus;

		public Text Cost;
		public Text WalletAmount;
		public Image CostIcon;
		public Image WalletIcon;

		[Header("Closed")]
		public GameObject CloseContainer;
		public ProgressBar ClosedBar;
		public Text ClosedLevelTitle;

		[Header("External")]
		public GameObject AvailablePointcontainer;
		public Text AvailablePoints;

		[Header("VFX")]
		public ParticleSystem LevelUpVFX;

		public void UpdateFighterInfo(FighterInfo fighter, Action purchaseSuccessCallback) {
			OnPurchaseSuccessAction = purchaseSuccessCallback;

			fighterInfo = fighter;
			var maxLevel = fighterInfo.MaxFighterLevel;
			// Clamped to the max level, so a fighter already at max previews its own level and
			// both definitions below come from the same table entry.
			var nextLevel = Mathf.Min(fighterInfo.FighterLevel + 1, maxLevel);
			var currLevel = fighterInfo.FighterLevel;
			var dataStore = GameDataStore.Instance;
			nextDef = dataStore.FighterLevelsMap[nextLevel];
			currentDef = dataStore.FighterLevelsMap[currLevel];

			OpenLevelTitle.text = nextLevel.ToString ();
			ClosedLevelTitle.text = currLevel.ToString ();

			OpenBar.MaxValue = maxLevel;
			OpenBar.Value = nextLevel;
			ClosedBar.MaxValue = maxLevel;
			ClosedBar.Value = currLevel;

			PowerBase.text = fighter.GetPowerRating().ToString();
			PowerBonus.text = "+" + (fighter.GetPowerRatingForLevel(fighter.FighterLevel + 1) - fighter.GetPowerRating()).ToString();


			var currMaster = dataStore.MasteryNodeMap[currentDef.BasicAttackMasteryId];
			var nextMaster = dataStore.MasteryNodeMap[nextDef.BasicAttackMasteryId];
			// Effect values are shown as their excess over 1 in percent: an EffectValue of 1.25
			// displays "25%", and a next-level value of 1.35 gives a bonus of "+10%".
			BasicBase.text = ((currMaster.EffectValue - 1) * 100).ToString ("0") + "%";
			BasicBonus.text = "+" + ((nextMaster.EffectValue - currMaster.EffectValue) * 100).ToString ("0") + "%";

			currMaster = dataStore.MasteryNodeMap[currentDef.WazaAttackMasteryId];
			nextMaster = dataStore.MasteryNodeMap[nextDef.WazaAttackMasteryId];
			WazaBase.text = ((currMaster.EffectValue - 1) * 100).ToString ("0") + "%";
			WazaBonus.text = "+" + ((nextMaster.EffectValue - currMaster.EffectValue) * 100).ToString ("0") + "%";

			// MaxHPBonus is indexed by the fighter's rarity, so each rarity reads its own HP value
			// from the same level definition.
			HPBase.text = ((currentDef.MaxHPBonus [fighterInfo.FighterRarity] - 1) * 100).ToString ("0") + "%";
			HPBonus.text = "+" + ((nextDef.MaxHPBonus [fighterInfo.FighterRarity] - currentDef.MaxHPBonus [fighterInfo.FighterRarity]) * 100).ToString ("0") + "%";


			// Rage stats apply only to rarity above 1; lower rarities hide the row and skip the
			// rage mastery lookups entirely.
			RageContainer.SetActiveSafe(fighterInfo.FighterRarity > 1);
			if (fighterInfo.FighterRarity > 1) {
				currMaster = dataStore.MasteryNodeMap [currentDef.RageDamageMasteryId];
				nextMaster = dataStore.MasteryNodeMap [nextDef.RageDamageMasteryId];
				RageBase.text = ((currMaster.EffectValue - 1) * 100).ToString ("0") + "%";
				RageBonus.text = "+" + ((nextMaster.EffectValue - currMaster.EffectValue) * 100).ToString ("0") + "%";
			}


			var walletIcon = WalletIcon;
			{
				var currencyIcon = ElementDefinition.GetCurrencyImageForFighter(fighterInfo.FighterDefinition);
				CostIcon.sprite = currencyIcon;
				walletIcon.sprite = currencyIcon;
				// The balance is read for the currency mapped to the fighter's element and cached
				// for the affordability check in OnTryPurchaseLevel.
				currencyAmount = (int)UserAccountService.Instance.Wallet.Currencies[ElementDefinition.ElementCurrencyMap[fighterInfo.FighterDefinition.Element]];
				// The price of reaching the next level is stored on the current level's
				// definition, not the next one.
				Cost.text = currentDef.UnlockCost.ToString();
				WalletAmount.text = currencyAmount.ToString();
				AvailablePointcontainer.gameObject.SetActiveSafe(fighterInfo.SkillPoints > 0);
				AvailablePoints.text = fighterInfo.SkillPoints.ToString();
				// Every refresh leaves the panel collapsed.
				Open(false);
			}
		}

		public void Open(bool open) {
			OpenContainer.SetActiveSafe(open);
			CloseContainer.SetActiveSafe(!open);
		}

		public void OnTryPurchaseLevel() {
			// Both checks use values cached by UpdateFighterInfo; when either fails, a dialog is
			// shown and the progression service is never called.
			if (currentDef.Level >= fighterInfo.MaxFighterLevel) {
				DialogModel.ShowGenericOkDialog ("MAXIMUM POWER", "YOUR POWER IS MAXIMUM", "Ok", null);
				return;
			}
			if (currencyAmount < currentDef.UnlockCost) {
				DialogModel.ShowGenericOkDialog (string.Format("Not enough {0} Shards", fighterInfo.FighterDefinition.Element.ToString()),
					string.Format("You need {0} {1} Shards to level up", currentDef.UnlockCost, fighterInfo.FighterDefinition.Element.ToString()), "Ok", null);
				return;
			}

			// Success and failure arrive through these two lambdas; on failure only the service's
			// error text is shown.
			FighterProgressionService.Instance.UnlockFighterLevel (fighterInfo,
				() => {
					if (OnPurchaseSuccessAction != null)
					{
						OnPurchaseSuccessAction();
						// The level-up sound plays only when a success callback was supplied.
						ZalviDor.Common.AudioService.Instance.PlaySystemSE("level_up");
					}
				},
				(string error) => {
					DialogModel.ShowTryAgainLaterDialog(error);
				});
		}
	}
}
