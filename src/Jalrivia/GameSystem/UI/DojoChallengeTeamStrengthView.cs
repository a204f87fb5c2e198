/*
 * Shows a dojo team's strength: assigning Team recomputes the team's power rating, asks
 * FighterInfo for a projected maximum and a level, plays a charge sound, and pushes the numbers
 * into the progress bar and two text fields. Each UI reference is optional and skipped when
 * unassigned.
 */
using Jalrivia.Shared.Views.Components;
using ZalviDor.Common;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.EventSystem;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Managers;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Model;
using Jalrivia.GameSystem.Services;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class DojoChallengeTeamStrengthView : Jalrivia.Shared.Base.BaseMonoBehaviour
    {
        #region Editor

        public ProgressBar ProgressBar;
        public Text PowerRatingText;
        public Text LevelText;

        #endregion

        #region Properties

        public List<FighterInfo> Team
        {
            get
            {
                return team;
            }
            set
            {
                team = value;
                
                // Any assignment, including the same list again, recalculates and replays a sound.
                Recalculate();
            }
        }

        #endregion

        #region Internal

        List<FighterInfo> team;
        
        private void Recalculate()
        {
            int currPowerRating = FighterInfo.GetTeamPowerRating(Team);
            // Seeded with the current rating so the bar's maximum equals it if
            // GetMaxPowerRatingFromCurrent leaves the ref untouched; level likewise starts at 0.
            int predictedPowerRating = currPowerRating;

            int level = 0;
            FighterInfo.GetMaxPowerRatingFromCurrent(currPowerRating, ref predictedPowerRating, ref level);

            if (ProgressBar != null)
            {
                // Reads the bar's previous value before it is overwritten below: going from 500 to
                // 450 plays the dojo_charge_ng sound, while 450 to 500 or an unchanged value plays
                // dojo_charge_ps.
                if (ProgressBar.Value > currPowerRating)
                {
                    AudioService.Instance.PlaySystemSE("dojo_charge_ng");
                }
                else
                {
                    AudioService.Instance.PlaySystemSE("dojo_charge_ps");
                }

                ProgressBar.MaxValue = predictedPowerRating;
                ProgressBar.Value = currPowerRating;
            }

            if (PowerRatingText != null)
            {
                PowerRatingText.text = currPowerRating.ToString();
            }
            if (LevelText != null)
            {
                LevelText.text = level.ToString();
            }       
             
        }
        #endregion
    }
}
