/*
 * Turns a dojo team's fight record and power rating into a score, then shows the rank whose score
 * range contains it. Average damage per fight maps to a fixed contribution tier, wins add 0.02
 * each, and the team rating is scaled by that sum and by the win count. Reset clears the display
 * when no rank matches.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.Definitions;
using UnityEngine.UI;
using Jalrivia.GameSystem.DataAccess;
using ZalviDor.Common;
using Jalrivia.Shared.Views.Components;
using Jalrivia.Shared.Base;

namespace Jalrivia.GameSystem.UI
{
	public class DojoChallengeRankWidget : BaseMonoBehaviour
	{
		public Image RankImage;
		public Text RankName;
		public IncrementingNumericText RankValue;

		public void Refresh(int numFights, int numWins, int totalDamage, int teamRating)
		{
            float dmgContribution = CalculateAttackDmgContribution(totalDamage, numFights);
            float winsContribution = CalculateWinContribution(numWins);

            // Example: rating 1000, 3 wins, 5 fights, 5000 damage gives damage tier 4 and win part
            // 0.06, so ceil(1000 × 4.06 / 25) = 163, and 163 × 4 = 652.
            int defenseScore = Mathf.CeilToInt(teamRating * Mathf.Max(1f, winsContribution + dmgContribution) / 25f);
            int resultWithWins = defenseScore * (numWins + 1);
            // Ranges are inclusive at both ends; if several ranks contain the score, the first one
            // returned by the map is shown.
            List<DojoChallengeRankDefinition> sortedByClosestNumWinsFirst = Jalrivia.GameSystem.DataAccess.GameDataStore.Instance.DojoChallengeRankMap.Values.Where(r => r.MMRStart <= resultWithWins && r.MMREnd >= resultWithWins).ToList();

			if (sortedByClosestNumWinsFirst.Count < 1)
			{
				Reset();
				return;
			}

			RankImage.enabled = true;
			var dojoRank = sortedByClosestNumWinsFirst[0];
			RankImage.sprite = UIResourceService.Instance.GetItemImage(dojoRank.ImageName);
			RankName.text = dojoRank.RankName;
			RankValue.Value = resultWithWins;
		}
        
		public void Reset()
		{
			RankImage.enabled = false;
			RankName.text = string.Empty;
			RankValue.Value = 0f;
		}

        float CalculateAttackDmgContribution(float totalDamage, float numFights)
        {
            // Zero fights gives an average of 0 instead of dividing by zero; the average is
            // rounded up before the tiers are checked.
            float avgDamage = Mathf.Ceil(numFights == 0 ? 0 : totalDamage / numFights);
            float contribution = 0f;
            // Tiers: below 850 gives 2, below 2050 gives 4, below 4900 gives 6, exactly 4900 gives
            // 8, and anything higher gives 10.
            if (avgDamage < 850)
            {
                contribution = 2;
            }
            else if (avgDamage < 2050)
            {
                contribution = 4;
            }
            else if (avgDamage < 4900)
            {
                contribution = 6;
            }
            else if (avgDamage < 4901)
            {
                contribution = 8;
            }
            else
            {
                contribution = 10;
            }
            return contribution;
        }
        
        float CalculateWinContribution(float numWins)
        {
            return numWins * 0.02f;
        }
    }
}
