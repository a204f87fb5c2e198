/*
 * Fills the scroll-style fighter stat panel with damage and healing figures after masteries are
 * applied, and runs whenever the base widget is given a fighter. Each damage figure takes a base
 * value from the fighter definition and scales it by two bonuses: one from the fighter's
 * MasteriesEffectCalculator for the relevant effect categories, and one from the fighter's level
 * mastery nodes in the matching category. Rage rows are filled only for fighters with rarity above
 * 1 and hidden otherwise.
 */
using System;
using System.Linq;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Extensions;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI {
	public class CharacterInfoScrollView : CharacterInfoWidget {
		[Header("Scroll Info")]
		public Text PostMatchHealing;
		public Text ShortRangeTapCombo;
		public Text LongRangeTapCombo;
		public Text HoldDamage;
		public Text RageArtDamage;
		public Text RageArtTriggerThreshold;

		public GameObject PostMatchHealingParent;

		public GameObject RageArtTriggerParent;
		public GameObject RageArtDamageParent;

        MasteriesEffectCalculator calculator;

		protected override void OnFighterInfoSet() {
			base.OnFighterInfoSet();
			// Cached in a field so the Calculate helpers, which run later in this method, read the
			// same calculator.
			calculator = FighterInfo.MasteriesEffectCalculator;
			
			// Evaluated on a base of 0, so the result is the bonus amount itself; a zero bonus
			// hides the healing row.
			var pmhealth = calculator.GetBonusEffectForValue(0f, MasteryNodeDefinition.eEffectCategory.PMHeal);
			PostMatchHealingParent.SetActiveSafe(pmhealth != 0);
			PostMatchHealing.text = pmhealth.ToString("0.0");

			ShortRangeTapCombo.text = CalculateShortRangeTapCombo();
			LongRangeTapCombo.text = CalculateLongRangeTapCombo();
			HoldDamage.text = CalculateHoldDamage();

			RageArtDamageParent.SetActiveSafe(FighterInfo.FighterRarity > 1);
			RageArtTriggerParent.SetActiveSafe(FighterInfo.FighterRarity > 1);
			if(FighterInfo.FighterRarity > 1) {
				RageArtDamage.text = CalculateRageDamage();
				// The calculator's result for the definition threshold is multiplied by 100 and
				// shown with one decimal, so 0.25 displays as "25.0%HP".
				RageArtTriggerThreshold.text = string.Format("{0}%HP", (calculator.GetBonusEffectForValue(FighterInfo.FighterDefinition.RageArtTriggerThreshold, MasteryNodeDefinition.eEffectCategory.RageTrigger) * 100).ToString("0.0"));
			}
		}

		string CalculateShortRangeTapCombo() {
			var data = new float[FighterInfo.FighterDefinition.ShortRangeTapCombo.Length];

			// Subtracting 1 from each bonus turns it into an added fraction, and the two are
			// summed: 0.25 from each source gives a factor of 1 + 0.25 + 0.25 = 1.5.
			float basic = calculator.GetBonusEffectForValue(0f, MasteryNodeDefinition.eEffectCategory.AllBasicAtk, MasteryNodeDefinition.eEffectCategory.TapBasicAtk) - 1f;
			float basics = MasteriesEffectCalculator.GetBonusForListOfMasteries(0f, FighterInfo.LevelMasteryNodes.FindAll((node) => { return node.Definition.EffectCategory == MasteryNodeDefinition.eEffectCategory.AllBasicAtk; }).ToList()) - 1f;
			for (int i = 0; i < data.Length; i++) {
				// Each hit is rounded up on its own: a hit of 11 with a factor of 1.5 becomes 16.5
				// and shows as 17, and the hits are then joined with " + ".
				data[i] = Mathf.CeilToInt(FighterInfo.FighterDefinition.ShortRangeTapCombo[i] * (1f + basic + basics));
			}

			return string.Join(" + ", Array.ConvertAll(data, x => x.ToString("0")));
		}
		
		string CalculateLongRangeTapCombo() {
			var data = new float[FighterInfo.FighterDefinition.LongRangeTapCombo.Length];
			// Same scaling as the short-range combo, applied to the long-range hit list.
			float basic = calculator.GetBonusEffectForValue(0f, MasteryNodeDefinition.eEffectCategory.AllBasicAtk, MasteryNodeDefinition.eEffectCategory.TapBasicAtk) - 1f;
			float basics = MasteriesEffectCalculator.GetBonusForListOfMasteries(0f, FighterInfo.LevelMasteryNodes.FindAll((node) => { return node.Definition.EffectCategory == MasteryNodeDefinition.eEffectCategory.AllBasicAtk; }).ToList()) - 1f;
			for (int i = 0; i < data.Length; i++) {
				data[i] = Mathf.CeilToInt(FighterInfo.FighterDefinition.LongRangeTapCombo[i] * (1f + basic + basics));
			}

			return string.Join(" + ", Array.ConvertAll(data, x => x.ToString("0")));
		}

		string CalculateHoldDamage() {
			var holdDamage = FighterInfo.FighterDefinition.HoldDamage;
			// The hold hit uses the HoldBasicAtk and AllBasicAtk categories instead of
			// TapBasicAtk, while the level-node part is still limited to AllBasicAtk.
			float basic = calculator.GetBonusEffectForValue(0f, MasteryNodeDefinition.eEffectCategory.HoldBasicAtk, MasteryNodeDefinition.eEffectCategory.AllBasicAtk) - 1f;
			float basics = MasteriesEffectCalculator.GetBonusForListOfMasteries(0f, FighterInfo.LevelMasteryNodes.FindAll((node) => { return node.Definition.EffectCategory == MasteryNodeDefinition.eEffectCategory.AllBasicAtk; }).ToList()) - 1f;
			holdDamage = Mathf.CeilToInt(holdDamage * (1f + basic + basics));
			return holdDamage.ToString ("0");
		}

		string CalculateRageDamage()
		{
            float rageDamage = FighterInfo.FighterDefinition.RageArtDamage;
            // Rage damage takes only the RageAtk category from both sources, then rounds the
            // scaled value up.
            float rage = calculator.GetBonusEffectForValue(0f, MasteryNodeDefinition.eEffectCategory.RageAtk) - 1f;
            float rages = MasteriesEffectCalculator.GetBonusForListOfMasteries(0f, FighterInfo.LevelMasteryNodes.FindAll((node) => { return node.Definition.EffectCategory == MasteryNodeDefinition.eEffectCategory.RageAtk; }).ToList()) - 1f;
            rageDamage = Mathf.CeilToInt(rageDamage * (1f + rage + rages));
            return rageDamage.ToString("0");
		}

	}
}
