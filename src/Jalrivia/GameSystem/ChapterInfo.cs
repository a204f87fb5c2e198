/*
 * Models one chapter as a graph of map nodes with lock and completion state. The constructor
 * collects node infos for every MapNodeMap entry with this chapter's id. After loading,
 * ResolveDefinitions reattaches definitions, links each node to its next nodes and rebuilds the
 * parent, child and depth data. Unlocking opens the first node, and each completed node unlocks
 * its next nodes through NotifyChildComplete until a node with none, the boss, completes the
 * chapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Views.Components;
using ZalviDor.Common;
using UnityEngine;

namespace Jalrivia.GameSystem
{
    public class ChapterInfo : LockableInfoBase
    {
        /// <summary>
        /// Reward entry on a boss node that marks it as giving nothing; GetTopTierReward skips it.
        /// </summary>
        public const string NoRewards = "no_rewards";

        public ChapterInfo() { }

        public ChapterInfo( ChapterDefinition definition )
        {
            this.Id             = definition.Id;
            this.Definition     = definition;
            this.Completed      = false;
            this.Locked         = true;
            this.Nodes          = new List<ChapterNodeInfo>();

            // Nodes keep the order in which MapNodeMap yields its values, and Unlock opens
            // Nodes[0], so that order picks the first playable node.
            List<MapNodeDefinition> nodeDefs = GameDataStore.Instance.MapNodeMap.Values.Where( n => n.ChapterId == this.Id ).ToList();

            for( int i = 0; i < nodeDefs.Count; ++i )
            {
                ChapterNodeInfo nodeInfo = new ChapterNodeInfo( nodeDefs[ i ] );
                this.Nodes.Add( nodeInfo );
            }
        }

        public int Id { get; set; }

        public List<ChapterNodeInfo> Nodes { get; set; }

        public ChapterDefinition Definition { get; set; }

        public int BossFighterId
        {
            get
            {
                // IsBossFight reads NextNodes, which is null until ResolveDefinitions runs. A
                // chapter with no boss node makes FirstOrDefault return null, so this throws in
                // either case.
                return this.Nodes.FirstOrDefault( n => n.IsBossFight ).Definition.FighterId;
            }
        }

        public ChapterNodeInfo BossNode
        {
            get
            {
                return this.Nodes.FirstOrDefault( n => n.IsBossFight );
            }
        }

        public int ActiveDepth { get; set; }

        public int Depth { get; set; }

        public void ResolveDefinitions( GameDataStore gds, IList<FighterInfo> userFighters )
        {
            ChapterDefinition chapterDefinition;

            if( gds.ChapterMap.TryGetValue( this.Id, out chapterDefinition ) )
            {
                this.Definition	= chapterDefinition;
            }
            else 
            {
                D.Error( string.Format( "Couldn't find definition in metadata for chapter with Id {0}", this.Id ) );
            }

            // Order within each pass matters: the node's definition is replaced before
            // AssignNextNodes reads its NextNodes ids. Parents is emptied before BuildTree adds to
            // it, so a repeated call does not stack duplicate parents.
            for( int i = 0; i < this.Nodes.Count; ++i )
            {
                Nodes[ i ].Owner = this;

                this.Nodes[ i ].ResolveDefinitions( gds, this );

                this.Nodes[ i ].AssignNextNodes( this.Nodes );

                this.Nodes[ i ].Definition.Parents.Clear();
            }

            this.BuildTree();
        }

        public override void SetComplete( bool complete, bool setChildrenComplete = false )
        {
            base.SetComplete( complete, setChildrenComplete );

            if( setChildrenComplete )
            {
                for( int i = 0; i < this.Nodes.Count; ++i )
                {
                    this.Nodes[ i ].SetComplete( complete, setChildrenComplete );
                }
            }
        }

        public override void Unlock()
        {
            base.Unlock();

            // Only the first node opens; the rest are unlocked one step at a time as their
            // predecessors complete.
            if( this.Nodes.Count > 0 )
            {
                Nodes[ 0 ].Unlock();
            }
        }

        public override void Lock()
        {
            base.Lock();

            for( int i = 0; i < this.Nodes.Count; ++i )
            {
                this.Nodes[ i ].Lock();
            }
        }

        public Sprite GetFullPortrait()
        {
            Sprite img	= UIResourceService.Instance.GetItemImage( this.Definition.FullPortraitName );
            if( img    == null )
            {
                D.Warn( String.Format( "Unable to load chapter image {0}", this.Definition.FullPortraitName ) );
            }
            return img;
        }

        public bool WasPreviouslyCompleted()
        {
            ChapterNodeInfo node    = this.BossNode;

            if( node      == null )
            {
                return false;
            }

            return node.Completed || node.WasCompletedInPreviousSession;
        }

        public float CompletePct()
        {
            // Counts nodes flagged WasCompletedInPreviousSession, which SetComplete(true) sets on
            // a node. 3 of 8 gives 0.375, shown by GetCompletedPctAsString as 38% Explored, and a
            // chapter with no nodes gives NaN.
            int completedCnt    = this.Nodes.Count( ( n ) => n.WasCompletedInPreviousSession );
            float pct           = (float)completedCnt / (float)this.Nodes.Count;

            return pct;
        }

        public void CreateAIFighters()
        {
            for( int i = 0; i < this.Nodes.Count; ++i )
            {
                ChapterNodeInfo nodeInfo    = this.Nodes[ i ];

                // Nodes that already have a fighter are left as they are. Otherwise FighterId is
                // taken from the definition, and a FighterId of 0 leaves FighterInfo null.
                if( nodeInfo.FighterInfo != null )
                {
                    continue;
                }

                nodeInfo.FighterId	= nodeInfo.Definition.FighterId;
                nodeInfo.ResolveFighterDefinition( GameDataStore.Instance );
            }
        }

        public CatalogMetadataDefinition GetRewardDefinition()
        {
            // Provides the reward definition from the boss fight node
            string reward = this.GetTopTierReward();

            // Logs an error and returns null both when the chapter has no top-tier reward and when
            // no catalog entry has that ProductId; with several matches the first is used.
            if( reward != null )
            {
                List<CatalogMetadataDefinition> definitions = GameDataStore.Instance.CatalogMetaMap.Values.Where( n => n.ProductId == reward ).ToList();

                if( definitions.Count > 0 )
                {
                    return definitions.First();
                }
            }

            D.Error( "[ChapterInfo] We don't have reward information about this chapter in Metadata!" );

            return null;
        }

        public ChapterNodeInfo GetNodeById( int nodeId )
        {
            for( int i = 0; i < this.Nodes.Count; ++i )
            {
                if( this.Nodes[ i ].Id == nodeId )
                {
                    return this.Nodes[ i ];
                }
            }

            return null;
        }

        public string GetCompletedPctAsString()
        {
            return string.Format( "{0:0}% Explored", this.CompletePct() * 100f );
        }

        public string GetTopTierReward()
        {
            for( int i = 0; i < this.Nodes.Count; ++i )
            {
                if( this.Nodes[ i ].IsBossFight )
                {
                    // Only the first reward of a boss node is considered, and an empty Rewards
                    // list throws. If it is the no-reward marker, the loop moves on to any further
                    // boss node.
                    string bossReward   = this.Nodes[ i ].Definition.Rewards.First();

                    if( bossReward      != ChapterInfo.NoRewards)
                    {
                        return bossReward;
                    }
                }
            }

            return null;
        }

        protected override void NotifyChildComplete( LockableInfoBase child )
        {
            ChapterNodeInfo nodeInfo    = child as ChapterNodeInfo;
            List<ChapterNodeInfo> nodes = nodeInfo.NextNodes;
            int unlockedNodeCnt         = 0;

            // Every next node is unlocked and counted, so the count equals NextNodes.Count and is
            // 0 exactly when the completed node is a boss. Completing a depth 2 node with two next
            // nodes unlocks both and sets ActiveDepth to 3.
            for( int i = 0; i < nodes.Count; ++i )
            {
                ChapterNodeInfo node    = nodes[ i ];

                ++unlockedNodeCnt;

                node.Unlock();
            }

            bool allComplete            = unlockedNodeCnt == 0;

            if( allComplete )
            {
                this.SetComplete( true );
            }
            else
            {
                this.ActiveDepth        = nodeInfo.Definition.Depth + 1;
            }
        }

        void BuildTree()
        {
            int i;

            // Links come first because start nodes are found by having no parents.
            for( i = 0; i < this.Nodes.Count; ++i )
            {
                this.BuildNode( this.Nodes[ i ].Definition );
            }

            var startNodes	= this.Nodes.Where( n => n.Definition.Parents.Count == 0 ).ToList();

            for( i = 0; i < startNodes.Count; ++i )
            {
                this.SetNodeDepth( startNodes[ i ].Definition, 0);
            }
        }

        void BuildNode( MapNodeDefinition definition )
        {
            definition.Children = this.Nodes.Where( n => definition.NextNodes.Contains( n.Id ) ).Select<ChapterNodeInfo, IGraphNode>( n => n.Definition ).ToList();
            for( int i = 0; i < definition.Children.Count; ++i )
            {
                definition.Children[ i ].Parents.Add( definition );
            }
        }

        void SetNodeDepth( MapNodeDefinition definition, int depth )
        {
            // Recurses once per path, so a node reached by several paths keeps the depth of the
            // last path walked, and Depth ends as the largest depth assigned. The graph must have
            // no cycles, or this recursion does not end.
            definition.Depth = depth;

            if( depth > this.Depth )
            {
                this.Depth = depth;
            }

            for( int i = 0; i < definition.Children.Count; ++i )
            {
                this.SetNodeDepth( ( definition.Children[ i ] ) as MapNodeDefinition, depth + 1 );
            }
        }
    }
}
