/*
 * Fills a completion panel after a battle in one of three modes, with the mode fixed by the Origin
 * field set in the inspector. Initialize picks one of three private setters. Each setter writes
 * the title, the score or exploration text, and the reward's sprite and name looked up in catalog
 * metadata, then shows or hides the FinalScore, Explored and Difficulty objects for that mode. For
 * story chapters, StoryAct has to be assigned before Initialize, because the difficulty text is
 * read from it.
 */
using System.Linq;
using Jalrivia.GameSystem;
using Jalrivia.Shared.Base;
using ZalviDor.Common;
using UnityEngine;
using UnityEngine.UI;

using BattleContext = ZalviDor.Common.BattleContext;

namespace Jalrivia.GameSystem.UI
{
    public class ObjectiveCompleteView : BaseMonoBehaviour
    {
        [Header("Objective type")]
        public BattleContext.FightOrigin Origin;

        [Header("Text")]
        public Text TitleText;
        public Text ScoreTitleText;
        public Text ScoreText;
        public Text DifficultyText;
        public Text ButtonText;
        public Text ItemNameText;
        public Text ExploredText;

        [Header("Sprite")]
        public Image ItemSprite;
        
        [Header("Gameobject")]
        public GameObject FinalScore;
        public GameObject Explored;
        public GameObject Difficulty;
        
        private StoryActGridItem StoryActItem;

        /// <summary>
        /// Read only by the story path, for the selected difficulty shown on the panel.
        /// </summary>
        public StoryActGridItem StoryAct {
            get { return StoryActItem; }
            set { StoryActItem = value; }
        }

        /// <summary>
        /// An Origin outside the three handled modes matches no case, so the panel keeps whatever
        /// text and visibility it already had.
        /// </summary>
        public void Initialize(BattleResults results, RewardInfo rewardInfo)
        {
            switch (this.Origin)
            {
                case BattleContext.FightOrigin.DojoChallenge:
                    this.SetDojoInfo(results, rewardInfo);
                    break;
                case BattleContext.FightOrigin.LiveEvent:
                    this.SetLiveEventInfo(results, rewardInfo);
                    break;
                case BattleContext.FightOrigin.Story:
                    this.SetStoryInfo(results, rewardInfo);
                    break;
            }
        }

        private void SetDojoInfo(BattleResults results, RewardInfo rewardInfo)
        {
            var battleCtx = results.Context;

            // Set Title.
            this.TitleText.text = "CHALLENGE COMPLETE";

            // Final score.
            int victories = battleCtx.ChallengeInfo.ChallengeResults.Count(r => r.Result == (int)BattleContext.Result.ATTACKERS);
            // Each challenge result counts as a victory or a defeat by comparing its integer
            // Result with the enum values, and a result equal to neither is counted in no total.
            // For results ATTACKERS, DEFENDERS, ATTACKERS the score reads "2-1".
            int defeats = battleCtx.ChallengeInfo.ChallengeResults.Count(r => r.Result == (int)BattleContext.Result.DEFENDERS);

            this.ScoreTitleText.text = "FINAL SCORE";
            this.ScoreText.text = string.Concat(victories, "-", defeats); // win to loss sring

            // Button
            this.ButtonText.text = "OPEN";

            // Item sprite.
            this.ItemSprite.sprite = UIResourceService.Instance.GetItemImage(FindRewardDefinition(rewardInfo.Containers[0].ProductID).SpriteName);
            
            // Item name.
            this.ItemNameText.text = FindRewardDefinition(rewardInfo.Containers[0].ProductID).DisplayName;

            // Set relevant gameobject.
            this.FinalScore.SetActive(true);
            this.Explored.SetActive(false);
            this.Difficulty.SetActive(false);

			// The analytics event, the sprite and the name above all describe the first reward
			// container, so any further containers are not shown here.
			Jalrivia.GameSystem.Analytics.ClydeEventBuilder.ChestsInSendEventCLYDE(rewardInfo.Containers[0]);

            ZalviDor.Common.AudioService.Instance.PlaySystemSE("compl_chap"); 
        }

        private void SetLiveEventInfo(BattleResults results, RewardInfo rewardInfo)
        {
            var battleCtx = results.Context;

            // Set Title.
            TitleText.text = "EVENT COMPLETE";

            // Damage dealt.
            ScoreTitleText.text = "DAMAGE DEALT";
            ScoreText.text = CalculateDamageDealt(results).ToString();

            // Button
            ButtonText.text = "OPEN";

            // Item sprite.
            if (rewardInfo.Bundles.Count > 0)
            {
                ItemSprite.sprite = UIResourceService.Instance.GetItemImage(FindRewardDefinition(rewardInfo.Bundles[0].ProductID).SpriteName);
            }
            else // rewardInfo bundles will always be one if the battle is won, If this item is missing from the catalog metadata something is wrong.
            {
                D.Error("[LiveEventReward] This live event reward does not exist in CatalogClientMetadata!");

                // With no bundle, the image is loaded under a fixed sprite name and the item name
                // below stays empty.
                ItemSprite.sprite = UIResourceService.Instance.GetItemImage("ItemPromoPack");
            }
            
            var itemName = string.Empty;
            if (rewardInfo.Bundles.Count > 0)
            {
                itemName = FindRewardDefinition(rewardInfo.Bundles[0].ProductID).DisplayName;
            }

            ItemNameText.text = itemName;

            // Set relevant gameobject.
            this.FinalScore.SetActive(true);
            this.Explored.SetActive(false);
            this.Difficulty.SetActive(false);
        }

        private void SetStoryInfo(BattleResults results, RewardInfo rewardInfo)
        {
            var battleCtx = results.Context;
            TitleText.text = "CHAPTER COMPLETE";
            
            ButtonText.text = "OPEN";

            // Unlike the other two modes, the reward shown comes from the chapter's own reward
            // definition, and rewardInfo is not read.
            var chInfo = results.Context.ChapterNode.ChapterInfo;

            ItemSprite.sprite = UIResourceService.Instance.GetItemImage(chInfo.GetRewardDefinition().SpriteName);
            ItemNameText.text = chInfo.GetRewardDefinition().DisplayName;

            DifficultyText.text = StoryActItem.SelectedDifficulty.ToString();
            ExploredText.text = chInfo.GetCompletedPctAsString();

            // Toggle gameobject.
            this.FinalScore.SetActive(false);
            // Story results show exploration and difficulty in place of a final score.
            this.Explored.SetActive(true);
            this.Difficulty.SetActive(true);

            ZalviDor.Common.AudioService.Instance.PlaySystemSE("compl_chap");
        }

        /// <summary>
        /// Scans every catalog metadata entry for a matching product id and returns the first match
        /// in the map's enumeration order, or null when none matches.
        /// </summary>
        private Jalrivia.GameSystem.Definitions.CatalogMetadataDefinition FindRewardDefinition(string rewardProductId)
        {
            var ProductId = Jalrivia.GameSystem.DataAccess.GameDataStore.Instance.CatalogMetaMap.Values.Where(n => n.ProductId == rewardProductId).ToList();
            if (ProductId.Count > 0)
            {
                return ProductId.First();
            }

            return null;
        }

        private int CalculateDamageDealt(BattleResults results)
        {
            // Takes the fighter at index 1 of the context's fighter list and subtracts its current
            // HP from its initial HP; 5000 initial and 3200 current gives 1800.
            FighterContext fighterContext = results.Context.Fighters[1];
            return fighterContext.FighterInitialHP - fighterContext.Fighter.FighterHPCurrent;
        }
    }
}
