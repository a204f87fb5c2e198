/*
 * Grid row for one leaderboard entry. On Initialize it reads the LeaderboardPlayerInfo bound as
 * its grid object and copies the portrait, rank, names and win count into its UI fields.
 */
using Jalrivia.GameSystem.VFX;
using Jalrivia.Shared.Animations;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.InputManager;
using Jalrivia.Shared.Managers;
using Jalrivia.Shared.Services;
using Jalrivia.Shared.SoundSystem;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
    public class LeaderboardItem : FillableGridItem
    {
        public Image FighterPortraitImage;
        public Text RankText;
        public Text PlayerNameText;
        public Text TopFighterNameText;
        public Text WinCountText;

        public LeaderboardPlayerInfo Info
        {
            get { return GridObject as LeaderboardPlayerInfo; }
        }

        public override void Initialize()
        {
            base.Initialize();

            FighterPortraitImage.sprite = Info.FighterPortraitSprite;
            // Positions are shown one-based, so a PlayerRank of 0 displays as 1 and 9 displays as
            // 10.
            RankText.text = (Info.PlayerRank + 1).ToString();
            PlayerNameText.text = Info.PlayerName;
            TopFighterNameText.text = Info.TopFighterName;
            WinCountText.text = Info.WinCount.ToString();
        }
    }
}
