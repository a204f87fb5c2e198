/*
 * Copies one LiveEventDetails_DAL row into a record that points at a live event through
 * LiveEventId. It carries battle duration, fighter, deck and masteries template ids, HP bonus, AI
 * settings and stage name. All are stored as ids and raw values, with nothing resolved here.
 */
using Jalrivia.GameSystem.DataAccess.DAL;
using Jalrivia.GameSystem.DataAccess;

namespace Jalrivia.GameSystem.Definitions
{
	public class LiveEventDetailsDefinition
	{
        public LiveEventDetailsDefinition(LiveEventDetails_DAL dal)
        {
            Id = dal._id;
            LiveEventId = dal.liveEventId;
            BattleDuration = dal.battleDuration;
            FighterId = dal.fighterId;
            DeckTemplateId = dal.deckTemplateId;
            MasteriesTemplateId = dal.masteriesTemplateId;
            HpBonus = dal.hpBonus;
            AIDifficultyNormalized = dal.aiDifficultyNormalized;
            CloneName = dal.cloneName;
            ClassicAIManageId = dal.classicAIManageId;
            ClassicAIActionId = dal.classicAIActionId;
            StageName = dal.stage;
		}

        public int Id { get; set; }
        public int LiveEventId { get; set; }
        public float BattleDuration { get; set; }
        public int FighterId { get; set; }
        public int DeckTemplateId { get; set; }
        public int MasteriesTemplateId { get; set; }
        public int HpBonus { get; set; }
        /// <summary>
        /// Copied as is; nothing here clamps it to a range.
        /// </summary>
        public float AIDifficultyNormalized { get; set; }
        public string CloneName { get; set; }
        public int ClassicAIManageId { get; set; }
        public int ClassicAIActionId { get; set; }
        public string StageName { get; set; }
	}
}
