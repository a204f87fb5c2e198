/*
 * Turns one mastery-node data record into a graph node definition. Its category, hierarchy and
 * effect fields are parsed from strings into enums, and the cost, tier, effect value and text
 * fields are copied from the record. As a graph node it carries Depth plus Parents and Children
 * lists, which the constructor only creates empty. The node image is loaded lazily and cached.
 * GetFormattedValue renders an effect value as display text according to the node's effect math.
 */
using System.Collections.Generic;
using ZalviDor.Common;

namespace Jalrivia.GameSystem.Definitions
{
    using DAL = Jalrivia.GameSystem.DataAccess.DAL.MasteryNode_DAL;

    public class MasteryNodeDefinition : Jalrivia.Shared.Views.Components.IGraphNode
    {
        public enum eNodeCategory
        {
            Basic,
            Waza,
            Utility,
            FighterTier
        }
        public enum eNodeHierarchyType
        {
            Node,
            SubNode,
            FighterTier
        }
        /// <summary>
        /// Members are matched by name against the record's effectCategory text, and Enum.Parse is
        /// case-sensitive here, so each name must match the data exactly.
        /// </summary>
        public enum eEffectCategory
        {
            AllBasicAtk,
            AllElemAtk,
            AllElemShards,
            AllRewards,
            AllWazaAtk,
            AllWazaCdr,
            AllWazaEffect,
            AllWazaEssence,
            BasicElemAtk,
            BoostItemReflect,
            ComboAtk,
            CrumpleWazaAtk,
            CrumpleWazaCdr,
            CrumpleWazaEffect,
            CrumpleWazaEssence,
            DAAtk,
            DAHp,
            DARewards,
            DDAtk,
            DDHp,
            DDRewards,
            DojoFragments,
            EarthElemShards,
            FireElemShards,
            GuardBrWazaAtk,
            GuardBrWazaCdr,
            GuardBrWazaEffect,
            GuardBrWazaEssence,
            HealItemReflect,
            HoldBasicAtk,
            HpUp,
            ItemDur,
            ItemEffect,
            ItemRecycle,
            LauncherWazaAtk,
            LauncherWazaCdr,
            LauncherWazaEffect,
            LauncherWazaEssence,
            LifeSteal,
            LightningElemShards,
            MMAtk,
            MMFragments,
            MMHp,
            MMRewards,
            OGRegen,
            PMHeal,
            RageAtk,
            RageTrigger,
            StrikeWazaAtk,
            StrikeWazaCdr,
            StrikeWazaEffect,
            StrikeWazaEssence,
            TapBasicAtk,
            ThrowWazaAtk,
            ThrowWazaCdr,
            WaterElemShards,
            WazaElemAtk,
            XHitComboAtk,
            XHitComboHeal,
            XHitComboCDR,
            XpUp
        }
        /// <summary>
        /// This selects how GetFormattedValue renders a value: Multiply is shown as a percent
        /// change, and the others as plain numbers.
        /// </summary>
        public enum eEffectMath
        {
            Add,
            Subtract,
            Multiply,
            Divide
        }

        /// <summary>
        /// This caches the result of GetImage and stays null until a lookup returns a sprite.
        /// </summary>
        private UnityEngine.Sprite nodeImage;

        public MasteryNodeDefinition(DAL dal)
        {
            Children = new List<Jalrivia.Shared.Views.Components.IGraphNode>();
            Parents = new List<Jalrivia.Shared.Views.Components.IGraphNode>();

            Id                      = dal._id;
            Name                    = dal.nodeName;
            // Enum.Parse throws on a name that is not a member, so a single unknown string in any
            // of the four enum fields fails the whole constructor.
            NodeCategory            = (eNodeCategory) System.Enum.Parse(typeof(eNodeCategory), dal.nodeCategory);
            HierarchyType           = (eNodeHierarchyType) System.Enum.Parse(typeof(eNodeHierarchyType), dal.nodeHierarchyType);
            NodeUnlockDependency    = dal.nodeUnlockDependency;
            NodeCost                = dal.nodeCost;
            NodeStarTier            = dal.nodeStarTier;
            EffectCategory          = (eEffectCategory) System.Enum.Parse(typeof(eEffectCategory), dal.effectCategory);
            EffectMath              = (eEffectMath) System.Enum.Parse(typeof(eEffectMath), dal.effectMath);
            EffectValue             = dal.effectValue;
            NodeLevelMultiplier     = dal.nodeLevelMultiplier;
            NodeImageName           = dal.nodeImageName;
            Description             = dal.description;
            ShortDescription        = dal.shortDescription;
            // isClientEnabled arrives as text. Anything bool.TryParse rejects, including null,
            // leaves the node disabled.
            bool enabled            = false;
            bool.TryParse(dal.isClientEnabled, out enabled);
            IsClientEnabled         = enabled;
            NodeMax                 = dal.nodeMax;
            NodeExclusivityId       = dal.nodeExclusivityId;
        }

        public int Depth { get; set; }
        public List<Jalrivia.Shared.Views.Components.IGraphNode> Parents { get; set; }
        public List<Jalrivia.Shared.Views.Components.IGraphNode> Children { get; set; }

        public int Id { get; set; }
        public string Name { get; set; }
        public eNodeCategory NodeCategory { get; set; }
        public eNodeHierarchyType HierarchyType { get; set; }
        public List<int> NodeUnlockDependency { get; set; }
        public int NodeCost { get; set; }
        public int NodeStarTier { get; set; }
        public eEffectCategory EffectCategory { get; set; }
        public eEffectMath EffectMath { get; set; }
        public float EffectValue { get; set; }
        public float NodeLevelMultiplier { get; set; }
        public string NodeImageName { get; set; }
        public string Description { get; set; }
        public string ShortDescription { get; set; }
        /// <summary>
        /// The constructor does not set SubNodes, so it stays null until assigned.
        /// </summary>
        public List<MasteryNodeDefinition> SubNodes { get; set; }
        public bool IsClientEnabled { get; set; }
        public int NodeMax { get; set; }
        public int NodeExclusivityId { get; set; }

        public UnityEngine.Sprite GetImage()
        {
            // A null lookup result is not cached, so a missing image is looked up again on every
            // call.
            if (nodeImage != null)
            {
                return nodeImage;
            }
            else
            {
                nodeImage = UIResourceService.Instance.GetItemImage(NodeImageName);
                return nodeImage;
            }
        }

        public string GetFormattedValue(float value)
        {
            // The plus sign is added only for values of zero or more, because negative values
            // already print their minus sign.
            string formattedString = value >= 0 ? "+" : string.Empty;
            switch (EffectMath)
            {
                // Add shows one decimal, so 2 becomes +2.0. Subtract and Divide use default
                // formatting, so 0.5 becomes +0.5.
                case eEffectMath.Add:
                    formattedString += string.Format("{0}", value.ToString("0.0"));
                    break;

                case eEffectMath.Subtract:
                    formattedString += string.Format("{0}", value.ToString());
                    break;

                case eEffectMath.Divide:
                    formattedString += string.Format("{0}", value.ToString());
                    break;

                case eEffectMath.Multiply:
                    // Multiply treats the value as a factor and shows the percent change, with the
                    // sign recomputed from the new value. For example, 1.25 gives +25.0% and 0.8
                    // gives -20.0%.
                    value = (value - 1) * 100;
                    formattedString = value >= 0 ? "+" : string.Empty;
                    formattedString += string.Format("{0}%", value.ToString("0.0"));
                    break;

                default:
                    break;
            }
            return formattedString;
        }
    }
}
