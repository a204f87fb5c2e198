/*
 * Describes one node of a chapter map built from a MapNode_DAL row, holding its fighter, deck, AI
 * settings, rewards and on-screen placement. It also implements IGraphNode. NextNodes keeps the
 * following node ids from the data, while Parents, Children and Depth are object links that the
 * constructor leaves empty or zero. Those three are excluded from Json.NET serialization.
 */
using System.Collections.Generic;
using Jalrivia.GameSystem.DataAccess;

using Jalrivia.GameSystem.DataAccess.DAL;
using Jalrivia.Shared.Views.Components;

using Newtonsoft.Json;

namespace Jalrivia.GameSystem.Definitions
{
    public class MapNodeDefinition : IGraphNode
    {
        public int Id;
        public int ChapterId;
        public List<int> NextNodes;

        public string LevelIndex;
        public string StageName;
        public string Description;
        public int FighterId;
        public int DeckTemplateId;
        public int MasteriesTemplateId;
        public int HpBonus;
        public float AIChapterDifficultyModifier;
        public string CloneName;
        public int ClassicAIManageId;
        public int ClassicAIActionId;

        public float PlacementXPct;
        public float PlacementYPct;
        public float AbsoluteYHeight;

        public List<string> Rewards;

        /// <summary>
        /// These start as empty lists, so a node with no links reads as having none rather than
        /// null. The setters can still replace them, including with null.
        /// </summary>
        private List<IGraphNode> parents = new List<IGraphNode>();
        private List<IGraphNode> children = new List<IGraphNode>();

        /// <summary>
        /// JsonIgnore keeps these links out of serialized output. Because parents and children
        /// refer to each other, including them would make the output loop back on itself.
        /// </summary>
        [JsonIgnore]
        public int Depth { get; set; }

        [JsonIgnore]
        public List<IGraphNode> Parents
        {
            get { return parents; }
            set { parents = value; }
        }

        [JsonIgnore]
        public List<IGraphNode> Children
        {
            get { return children; }
            set { children = value; }
        }

        public MapNodeDefinition(MapNode_DAL dal)
        {
            Id = dal._id;
            ChapterId = dal.chapterId;
            // Holds ids only; this constructor does not turn them into Parents or Children.
            NextNodes = dal.nextNodes;
            LevelIndex = dal.levelIndex;
            StageName = dal.stage;
            Description = dal.description;
            FighterId = dal.fighterId;
            DeckTemplateId = dal.deckTemplateId;
            MasteriesTemplateId = dal.masteriesTemplateId;
            HpBonus = dal.hpBonus;
            AIChapterDifficultyModifier = dal.aiChapterDifficultyModifier;
            CloneName = dal.cloneName;
            ClassicAIManageId = dal.classicAIManageId;
            ClassicAIActionId = dal.classicAIActionId;

            PlacementXPct = dal.placementXPct;
            PlacementYPct = dal.placementYPct;
            AbsoluteYHeight = dal.absoluteYHeight;

            Rewards = dal.rewards;
        }
    }
}
