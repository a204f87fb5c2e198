/*
 * Shows which of two fighters is favoured. A slider tweens toward a combined advantage score,
 * markers fade in on the left or right side, and an element bonus text appears on the side whose
 * element deals more damage to the other. Weighting constants are read from the game data store in
 * Awake, so SetFighters must run after that. SetFighters first scores power, current HP and the
 * element matchup, then picks which element bonus label to show and fills it from the favoured
 * fighter's mastery nodes.
 */
using ZalviDor.Common;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.ManagerService;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.GameSystem.DataAccess;

namespace Jalrivia.GameSystem.UI
{
    /// <summary>
    /// Widget that controls the layout of the fighter comparison widget.
    /// </summary>
    public class FighterComparisonWidget : BaseMonoBehaviour
    {
        public Slider ComparisonSlider;

        public Image LeftAdvantage;
        public Image RightAdvantage;

        public Text LeftElementBonus;
        public Text RightElementBonus;

        /// <summary>
        /// Weights for the power, health and element terms, plus the bound used to scale the
        /// element damage differential; all are loaded once in Awake.
        /// </summary>
        private float comparisonPowerModifier;
        private float comparisonHealthModifier;
        private float comparisonElementMax;
        private float comparisonElementModifier;

        private const float comparisonAdvantageThreshold = 0;

        /// <summary>
        /// Seconds the slider takes to move to a new score.
        /// </summary>
        public float SliderChangeDuration = 1f;

        private void Awake()
        {
            this.comparisonPowerModifier = GameDataStore.Instance.ConstantsFloatMap["COMPARISON_POWER_MODIFIER"].Value;
            this.comparisonHealthModifier = GameDataStore.Instance.ConstantsFloatMap["COMPARISON_HEALTH_MODIFIER"].Value;
            this.comparisonElementMax = GameDataStore.Instance.ConstantsFloatMap["COMPARISON_ELEMENT_MAX"].Value;
            this.comparisonElementModifier = GameDataStore.Instance.ConstantsFloatMap["COMPARISON_ELEMENT_MODIFIER"].Value;
        }

        /// <summary>
        /// Sets the fighters to compare in the widget. 
        /// </summary>
        public void SetFighters(FighterInfo fighter1, FighterInfo fighter2)
        {
            CalculateAdvantage(fighter1, fighter2);
            CalculateElements(fighter1, fighter2);
        }

        /// <summary>
        /// Calculates the advantage between fighters.
        /// </summary>
        private void CalculateAdvantage(FighterInfo fighter1, FighterInfo fighter2)
        {
            // power adv calc
            float fighter1Power = fighter1.GetPowerRating();
            float fighter2Power = fighter2.GetPowerRating();
            float powerSum = fighter1Power + fighter2Power;
            // Each stat term is fighter1 minus fighter2, normalized against the range from minus
            // to plus their sum, so it reflects the relative gap rather than the raw size, and is
            // then weighted.
            float powerNormalized = fighter1Power - fighter2Power;
            float powerAdvantage = powerNormalized.Normalize(-powerSum, powerSum) * comparisonPowerModifier;

            // health adv calc
            float fighter1Health = fighter1.FighterHPCurrent;
            float fighter2Health = fighter2.FighterHPCurrent;
            float healthSum = fighter1Health + fighter2Health;
            float healthNormalized = fighter1Health - fighter2Health;
            float healthAdvantage = healthNormalized.Normalize(-healthSum, healthSum) * comparisonHealthModifier;

            // element calc
            float elementNormalized = GameDataStore.Instance.ElementMap[(int)fighter1.FighterDefinition.Element].GetDamageDifferential(fighter2.FighterDefinition.Element);
            float elementAdvantage = elementNormalized.Normalize(-comparisonElementMax, comparisonElementMax) * comparisonElementModifier;

            // The weighted sum is normalized against 0 up to the sum of the weights. SetAdvantage
            // treats 0.5 as even, so a value above it favours the left fighter and a value below
            // it favours the right.
            float totalNormalized = (powerAdvantage + healthAdvantage + elementAdvantage).Normalize(0, comparisonPowerModifier + comparisonHealthModifier + comparisonElementModifier);

            this.SetAdvantage(totalNormalized);
            // The slider tweens from its current value over SliderChangeDuration seconds instead
            // of jumping.
            LeanTween.value(ComparisonSlider.gameObject, (value) =>
              { ComparisonSlider.value = value; }, ComparisonSlider.value, totalNormalized, SliderChangeDuration);
        }

        /// <summary>
        /// Calculates the element that is advantaged between the two fighters.
        /// </summary>
        private void CalculateElements(FighterInfo fighter1, FighterInfo fighter2)
        {
            // Matching elements and a zero differential both hide both labels. Otherwise exactly
            // one label shows: the left one when fighter1's differential is positive, the right
            // one when it is negative.
            if (fighter1.FighterDefinition.Element == fighter2.FighterDefinition.Element)
            {
                this.LeftElementBonus.gameObject.SetActiveSafe(false);
                this.RightElementBonus.gameObject.SetActiveSafe(false);
                return;
            }

            var elementAdvantage = GameDataStore.Instance.ElementMap[(int)fighter1.FighterDefinition.Element].GetDamageDifferential(fighter2.FighterDefinition.Element);
            var playerAdvantaged = elementAdvantage > 0;

            if (elementAdvantage == 0)
            {
                this.LeftElementBonus.gameObject.SetActiveSafe(false);
                this.RightElementBonus.gameObject.SetActiveSafe(false);
                return;
            }

            this.LeftElementBonus.gameObject.SetActiveSafe(playerAdvantaged);
            this.RightElementBonus.gameObject.SetActiveSafe(!playerAdvantaged);
            this.CalculateElementalAdvantage(playerAdvantaged ? fighter1 : fighter2, playerAdvantaged ? this.LeftElementBonus : this.RightElementBonus);
        }

        private void SetAdvantage(float normalizedAdvantage)
        {
            // A score of exactly 0.5 leaves both markers faded out.
            var leftAdvantage = normalizedAdvantage > 0.5;
            var rightAdvantage = normalizedAdvantage < 0.5;
            
            this.TweenAlpha(leftAdvantage, this.LeftAdvantage);
            this.TweenAlpha(rightAdvantage, this.RightAdvantage);
        }

        private void TweenAlpha(bool fadeIn, Image image)
        {
            var alpha = fadeIn ? 1 : 0;
            if (fadeIn)
            {
                // The object is activated before fading in so the fade is visible; a fade out
                // deactivates it only when the 0.3 second tween completes.
                image.gameObject.SetActiveSafe(true);
            }

            // Cancels any running tween on the image first, so a fade in and a fade out never run
            // on it at the same time.
            LeanTween.cancel(image.gameObject);
            LeanTween.value(image.gameObject, (value) =>
              { image.color = new Color(image.color.r, image.color.g, image.color.b, value); },
            image.color.a, alpha, 0.3f).setOnComplete(() =>
            {
                image.gameObject.SetActiveSafe(fadeIn);
            });
        }

        private void CalculateElementalAdvantage(FighterInfo advantaged, Text advantageText)
        {
            // Sums the bonus of every owned AllElemAtk mastery node. For example, nodes with
            // effect values 1.05 and 1.10 add 0.05 + 0.10 = 0.15, shown as DMG +15%; with no nodes
            // the text shows +0%.
            var ownedAdvantageNodes = advantaged.GetMasteryNodesByCategory(MasteryNodeDefinition.eEffectCategory.AllElemAtk);
            var elementBonusStatSum = 0f;

            for (int i = 0; i < ownedAdvantageNodes.Count; i++)
            {
                elementBonusStatSum += ownedAdvantageNodes[i].Definition.EffectValue - 1; // the -1 is because the value returned is like 1.05 for 5%, -1 leaves the 5%
            }
            advantageText.text = string.Format("ELEMENT BONUS: DMG +{0:0}%", (elementBonusStatSum * 100));
        }
    }
}
