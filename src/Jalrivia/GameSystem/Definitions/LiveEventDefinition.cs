/*
 * Holds one live event read from a LiveEvent_DAL row: fighter id, deck template id, AI difficulty,
 * clone name, win and attacker counts, description, rewards and recommended level, all copied
 * without conversion. GetImage resolves ImageName to a sprite through the UIResourceService
 * singleton.
 */
using System.Collections.Generic;

using Jalrivia.GameSystem.DataAccess.DAL;

using Jalrivia.GameSystem.DataAccess;
using UnityEngine;
using ZalviDor.Common;

namespace Jalrivia.GameSystem.Definitions
{
	public class LiveEventDefinition
	{
		public LiveEventDefinition(LiveEvent_DAL dal)
		{
			Id = dal._id;
			Name = dal.name;
            FighterId = dal.fighterId;
            ImageName = dal.imageName;
            DeckTemplateId = dal.deckTemplateId;
            AIDifficultyNormalized = dal.aiDifficultyNormalized;
            CloneName = dal.cloneName;
            NumberOfWins = dal.numberWins;
            NumberOfAttackers = dal.numberAttackers;
            Description = dal.description;
            Rewards = dal.rewards;
            RecommendedLevel = dal.recommendlevel;
		}

		public int Id { get; set; }
		public string Name { get; set; }
        public int FighterId { get; set; }
        public string ImageName { get; set; }
        public int DeckTemplateId { get; set; }
        public float AIDifficultyNormalized { get; set; }
        public string CloneName { get; set; }
        public int NumberOfWins { get; set; }
        public int NumberOfAttackers { get; set; }
        public string Description { get; set; }
        public int RecommendedLevel { get; set; }
        public List<string> Rewards { get; set; }

        /// <summary>
        /// Returns whatever the resource service gives for ImageName; the result is not checked
        /// here.
        /// </summary>
        public Sprite GetImage()
        {
            return ZalviDor.Common.UIResourceService.Instance.GetItemImage(ImageName);
        }
    }
}
