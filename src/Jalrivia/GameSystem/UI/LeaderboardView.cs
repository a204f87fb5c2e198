/*
 * Display half of the leaderboard screen: it shows the player's own row, the load icon, the two
 * selector labels with their collapsible panels, and a countdown to the next reset.
 * LeaderboardController pushes data in through the Update methods. The view itself only stores the
 * reset time, and it redraws the countdown every frame while its object is active. LeaderboardGrid
 * holds the table rows.
 */
using Jalrivia.Shared.MVC.Views;
using System;
using Jalrivia.GameSystem.Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.GameAPIService.StoreAPI;

namespace Jalrivia.GameSystem.UI
{
    public class LeaderboardView : BaseUIView
    {
        public GameObject LeaderboardPanel;

        public LeaderboardItemGrid LeaderboardGrid;

        public GameObject LoadIcon;

        public Text NextResetText;

        [Header("Player Info")]
        public Text PlayerRankText;
        public Image PlayerFighterPortraitImage;
        public Text PlayerNameText;
        public Text PlayerTopFighterText;
        public Text PlayerWinCount;

        [Header("Leaderboard Type Selector")]
        public Text CurrentSelectLeaderboardTypeText;
        public GameObject LeaderboardTypePanel;
        public GameObject LeaderboardTypeCollapse;
        public GameObject LeaderboardTypeExpand;

        [Header("Leaderboard Scope Selector")]
        public Text CurrentSelectLeaderboardScopeText;
        public GameObject LeaderboardScopePanel;
        public GameObject LeaderboardScopeCollapse;
        public GameObject LeaderboardScopeExpand;

        public LeaderboardModel Model { get; private set; }

        private bool isLoadingFinished = false;
        private DateTime resetTime;


        protected override void OnEnable()
        {
            base.OnEnable();
        }

        /// <summary>
        /// Redraws the countdown every frame, but only while this object is itself active.
        /// </summary>
        public void LateUpdate()
        {
            if (gameObject.activeSelf)
            {
                UpdateTimer();
            }
        }

        public void Initialize(LeaderboardModel model)
        {
            Model = model;

            D.Log(string.Format("Initialized {0}", Model.ToString()));
        }
        public void UpdatePlayerRank(LeaderboardPlayerInfo player)
        {
            PlayerFighterPortraitImage.sprite = player.FighterPortraitSprite;
            // Rank is shown one-based, the same as in LeaderboardItem.
            PlayerRankText.text = (player.PlayerRank + 1).ToString();
            PlayerNameText.text = player.PlayerName;
            PlayerTopFighterText.text = player.TopFighterName;
            PlayerWinCount.text = player.WinCount.ToString();
        }

        public void UpdateLeaderboardTypeText(string name)
        {
            CurrentSelectLeaderboardTypeText.text = name;
        }

        public void UpdateLeaderboardTypePanel(bool enable)
        {
            EnableLeaderboardTypePanel(enable);
        }

        public void ToggleLeaderboardTypePanel()
        {
            // Reads the panel's current active state and flips it; EnableLeaderboardTypePanel
            // keeps the arrow icons in step.
            EnableLeaderboardTypePanel(!LeaderboardTypePanel.activeSelf);
        }

        public void UpdateLeaderboardScopeText(string name)
        {
            CurrentSelectLeaderboardScopeText.text = name;
        }

        public void UpdateLeaderboardScopePanel(bool enable)
        {
            EnableLeaderboardScopePanel(enable);
        }

        public void ToggleLeaderboardScopePanel()
        {
            EnableLeaderboardScopePanel(!LeaderboardScopePanel.activeSelf);
        }

        public void UpdateLoadIcon(bool enable)
        {
            LoadIcon.SetActiveSafe(enable);
        }

        public void UpdateNextReset(DateTime nextReset)
        {
            // Only stored here; UpdateTimer turns it into text on the next LateUpdate.
            resetTime = nextReset;
        }

        public void UpdateTimer()
        {
            // Seconds until the reset measured against local time and truncated to whole seconds:
            // 90061 seconds displays as 01d:01h:01m:01s. Once the reset has passed, the value is
            // negative and each part shows with a minus sign.
            var timeLeft = (int)resetTime.Subtract(DateTime.Now).TotalSeconds; ;
            var timeToDisplay = TimeSpan.FromSeconds(timeLeft);

            NextResetText.text = string.Format("Time Left: {0:D2}d:{1:D2}h:{2:D2}m:{3:D2}s", 
                timeToDisplay.Days,
                timeToDisplay.Hours,
                timeToDisplay.Minutes,
                timeToDisplay.Seconds);
        }

        /// <summary>
        /// The collapse arrow shows only while the panel is closed, and the expand arrow only while
        /// it is open.
        /// </summary>
        private void EnableLeaderboardScopePanel(bool enable)
        {
            LeaderboardScopePanel.SetActive(enable);
            LeaderboardScopeCollapse.SetActive(!enable);
            LeaderboardScopeExpand.SetActive(enable);
        }

        /// <summary>
        /// Same three-way switch as the scope selector, applied to the type selector's objects.
        /// </summary>
        private void EnableLeaderboardTypePanel(bool enable)
        {
            LeaderboardTypePanel.SetActive(enable);
            LeaderboardTypeCollapse.SetActive(!enable);
            LeaderboardTypeExpand.SetActive(enable);
        }
    }
}
