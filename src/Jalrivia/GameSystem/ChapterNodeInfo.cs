/*
 * One node of a chapter map, pairing a map node definition with its resolved next nodes, an
 * optional AI fighter and completion flags. ChapterInfo.ResolveDefinitions drives
 * ResolveDefinitions and AssignNextNodes, and a node with no next nodes counts as the boss fight.
 */
using System.Collections.Generic;
using System.Linq;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.Shared.Views.Components;

namespace Jalrivia.GameSystem
{
    public class ChapterNodeInfo : LockableInfoBase
    {
        /// <summary>
        /// Marks an empty slot among a definition's NextNodes ids; AssignNextNodes skips it.
        /// </summary>
        public static int InvalidNodeId = -1;

        public ChapterNodeInfo() { }

        public ChapterNodeInfo( MapNodeDefinition definition )
        {
            this.Id         = definition.Id;
            this.Definition = definition;
            this.Locked     = true;
        }

        public int Id { get; set; }

        public int FighterId { get; set; }

        /// <summary>
        /// Throws until AssignNextNodes has set NextNodes.
        /// </summary>
        public bool IsBossFight { get { return NextNodes.Count == 0; } }

        public bool WasCompletedInPreviousSession { get; set; }

        public FighterInfo FighterInfo { get; set; }

        public ChapterInfo ChapterInfo { get; set; }

        public MapNodeDefinition Definition { get; set; }

        public List<ChapterNodeInfo> NextNodes { get; set; }

        public void ResolveDefinitions( GameDataStore gds, ChapterInfo chapterInfo )
        {
            this.ChapterInfo    = chapterInfo;

            MapNodeDefinition nddef;

            if( gds.MapNodeMap.TryGetValue( this.Id, out nddef ) )
            {
                this.Definition	= nddef;
            }
            else
            {
                D.Error( string.Format( "Couldn't find definition in metadata for map node with Id {0}", this.Id ) );
            }

            // FighterId is whatever the node already holds here; ChapterInfo.CreateAIFighters
            // copies it from the definition before calling ResolveFighterDefinition.
            this.ResolveFighterDefinition( gds );
        }

        public void ResolveFighterDefinition( GameDataStore gds )
        {
            // FighterId 0 means no fighter, and an existing FighterInfo is kept. A FighterId
            // missing from FighterMap also leaves FighterInfo null without a log.
            if( this.FighterId == 0 || this.FighterInfo != null)
            {
                return;
            }

            FighterDefinition definition;

            if( gds.FighterMap.TryGetValue( this.FighterId, out definition ) )
            {
                this.FighterInfo = FighterInfo.CreateFighterAI( definition, this.Definition.DeckTemplateId, this.Definition.MasteriesTemplateId, this.Definition.HpBonus);
            }
        }

        public void AssignNextNodes( List<ChapterNodeInfo> nodes )
        {
            this.NextNodes      = new List<ChapterNodeInfo>();

            for( int i = 0; i < this.Definition.NextNodes.Count; ++i )
            {
                int nextId      = this.Definition.NextNodes[ i ];

                if( nextId == ChapterNodeInfo.InvalidNodeId )
                {
                    continue;
                }

                // Ids with no matching node in the given list are dropped without a log.
                ChapterNodeInfo nodeInfo    = nodes.FirstOrDefault( n => n.Id == nextId );

                if( nodeInfo                == null )
                {
                    continue;
                }

                this.NextNodes.Add( nodeInfo );
            }
        }

        public override void SetComplete( bool complete, bool setChildrenComplete = false )
        {
            base.SetComplete( complete, setChildrenComplete );

            // The flag is set on completion, but SetComplete(false) does not clear it, so
            // ChapterInfo progress keeps counting the node.
            if( complete )
            {
                this.WasCompletedInPreviousSession  = true;
            }
        }
    }
}
