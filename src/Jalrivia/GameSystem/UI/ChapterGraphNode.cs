using System;
using ZalviDor.Common;
using Jalrivia.GameSystem.Definitions;
using Jalrivia.GameSystem.DataAccess;
using Jalrivia.GameSystem.Services;
using Jalrivia.Shared.Extensions;
using Jalrivia.Shared.Views.Components;
using TemplateProject.SharedScripts.Utils;
using UnityEngine;
using UnityEngine.UI;
using Jalrivia.GameSystem.UI;
using ZalviDor.Scenarios.Actions;

namespace Jalrivia.GameSystem.UI
{
	/// <summary>
	///   Represents one node on the chapter graph
	/// </summary>
	public class ChapterGraphNode : GraphCanvasNode
	{
		/// <summary>
		///   Enum of the different states of a node
		/// </summary>
		public enum eNodeState
		{
			Locked,
			Unlocked,
			NotTaken,
			Complete,
			/// <summary>
			/// A count of the states above, not a state itself.
			/// </summary>
			NumStates
		}

		/// <summary>
		/// AssignFighter multiplies the widget scale by this on every call, so two calls give 1.21.
		/// </summary>
		private const float BOSS_FIGHT_SCALING = 1.1f;

		/// <summary>
		/// A private delegate backs the event so OnMouseUpAsButton can check for null and invoke
		/// it.
		/// </summary>
		private Action<ChapterGraphNode> NodeClickedActionTarget;

		/// <summary>
		///   Action for when the node is clicked on (for selecting it)
		/// </summary>
		public event Action<ChapterGraphNode> NodeClicked
		{
			add{ NodeClickedActionTarget += value; }
			remove	{ NodeClickedActionTarget -= value; }
		}

		/// <summary>
		///   Getter for the node's node info object
		/// </summary>
		public ChapterNodeInfo NodeInfo
		{
			get { return NodeObject as ChapterNodeInfo; }
		}

		public CharacterInfoWidget FighterWidget;

		/// <summary>
		///   Getter for the node's graph definition
		/// </summary>
		public override IGraphNode GraphObject
		{
			get { return NodeInfo.Definition; }
		}

		public Animator NodeAnimator;

		/// <summary>
		///   Getter/Setter for the chapter graph
		/// </summary>
		public ChapterDetailsView ParentGraph { get; set; }

		/// <summary>
		///   Getter/Setter for setting the node state
		/// </summary>
		public eNodeState NodeState;

		/// <summary>
		///   Getter/Setter for Is Clickable
		/// </summary>
		public bool IsClickable { get; set; }

		[Header("Images")]
		public Image LockedPadlock;
		public Image LockedPortraitOverlay;
		public Image CompleteCheckMark;

		[Header("Bases")]
		public GameObject ActiveBase;
		public GameObject CompleteBase;
		public GameObject NotTakenBase;
		public GameObject BossBase;

		[Header("Particles")]
		public GameObject LockedParticle;
		public GameObject JustCompletedParticle;
		public GameObject CompleteParticle;
		public GameObject JustActivatedParticle;
		public GameObject ActiveParticle;
		public GameObject BossActiveParticle;
		public GameObject BossParticle;

		/// <summary>
		///   Called when object is initialized
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			IsClickable = true;
		}

		/// <summary>
		///   Event handler for when node is clicked (and selected)
		/// </summary>
		private void OnMouseUpAsButton()
		{
			// Unity calls this only when press and release both land on this object's collider.
			// Only Unlocked nodes react.
			if (NodeState == eNodeState.Unlocked)
			{
				if(NodeClickedActionTarget != null && IsClickable)
				{
					NodeClickedActionTarget(this);
					// The tap sound plays only when a handler actually ran.
					ZalviDor.Common.AudioService.Instance.PlaySystemSE("ps_tap_01");
				}
			}
		}

		/// <summary>
		///   Initializes the node
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
		}

		/// <summary>
		/// 	Sets node's state "locked"
		/// </summary>
		public void InitializeState()
		{
			// Every node resets to Locked here; the real state comes from SelectState.
			SetNodeState(eNodeState.Locked);

			// Read before the children are reset; a node counts as visible whenever it is not
			// locked.
			bool wasVisible = !NodeInfo.Locked;
			FighterWidget.FighterInfo = NodeInfo.FighterInfo;

			for(int childIndex = 0; childIndex < Children.Count; ++childIndex)
			{
				(Children[childIndex] as ChapterGraphNode).InitializeState();
			}

			//the node was visible to the user before this update. Edges pointing at it from visible nodes must have faded in.
			if(wasVisible)
			{
				// Only each parent's edges that end at this node are switched on; other edges are
				// untouched.
				for(int parentIndex = 0; parentIndex < Parents.Count; ++parentIndex)
				{
					ChapterGraphNode parent = Parents[parentIndex] as ChapterGraphNode;

					for (int edgeIndex = 0; edgeIndex < parent.Edges.Count; ++edgeIndex)
					{
						if (parent.Edges[edgeIndex].End == this)
							parent.Edges[edgeIndex].gameObject.SetActiveSafe(true);
					}
				}
			}
		}

		/// <summary>
		///   Sets the node state based upon it's status
		/// </summary>
		/// <param name="canvas">The whole chapter graph canvas object</param>
		public void SelectState(ChapterDetailsView canvas)
		{
			MapNodeDefinition parent;
			ChapterNodeInfo takenNode = null;
						
			// Look for a completed parent that already has another completed child; that makes
			// this node the branch not chosen.
			for (int parentIndex = 0; parentIndex < NodeInfo.Definition.Parents.Count; ++parentIndex)
			{
				parent = NodeInfo.Definition.Parents[parentIndex] as MapNodeDefinition;
				var parentNode = canvas.ChapterInfo.GetNodeById(parent.Id);
			
				if (parentNode != null && parentNode.Completed)
				{
					for (int siblingIndex = 0; siblingIndex < parentNode.Definition.Children.Count; ++siblingIndex)
					{
						MapNodeDefinition sibling = parentNode.Definition.Children[siblingIndex] as MapNodeDefinition;
						var siblingNode = canvas.ChapterInfo.GetNodeById(sibling.Id);

						if (siblingNode.Id != NodeInfo.Id && siblingNode.Completed)
							takenNode = siblingNode;
					}
				}
			}

			// Priority is Locked, then Complete, then NotTaken, then Unlocked. A completed node
			// stays Complete even if a sibling was completed too.
			if (NodeInfo.Locked)
			{
				SetNodeState(eNodeState.Locked);
			}
			else if (NodeInfo.Completed)
			{
				SetNodeState(eNodeState.Complete);
			}
			else if (takenNode != null)
			{
				SetNodeState(eNodeState.NotTaken);
			}
			else
			{
				SetNodeState(eNodeState.Unlocked);
			}
			
			NodeInfo.SetDirty(false);
		}

		/// <summary>
		///   Assigns the fighter ot use for this node
		/// </summary>
		public void AssignFighter()
		{
			var nodeInfo = NodeInfo;

			//take the definition's override data if the user doesn't have special data to override it
			if(nodeInfo.FighterInfo == null)
			{
				// Fall back to the definition's fighter only when no fighter info is present yet.
				nodeInfo.FighterId = nodeInfo.Definition.FighterId;
				nodeInfo.ResolveFighterDefinition(GameDataStore.Instance);
			}

			FighterWidget.FighterInfo = nodeInfo.FighterInfo;

			if(NodeInfo.IsBossFight)
			{
				FighterWidget.transform.localScale *= BOSS_FIGHT_SCALING;
			}
		}

		/// <summary>
		///   Sets the visual state of this node
		/// </summary>
		/// <param name="nodeState">The state we want to set it to</param>
		private void SetNodeState(eNodeState nodeState)
		{
			// The "just" particles fire only on a change. Because InitializeState first sets
			// Locked, a later Unlocked or Complete always counts as a change.
			bool isDifferentState = NodeState != nodeState;
			NodeState = nodeState;

			bool isLocked = NodeState == eNodeState.Locked;
			bool isNotTaken = NodeState == eNodeState.NotTaken;
			bool isUnlocked = NodeState == eNodeState.Unlocked;
			bool isCompleted = NodeState == eNodeState.Complete;

			LockedPadlock.enabled = isLocked;
			LockedPortraitOverlay.enabled = isLocked;
			CompleteCheckMark.enabled = isCompleted;

			// Boss nodes never show the not-taken base; BossBase stands in for it.
			NotTakenBase.SetActiveSafe((isLocked || isNotTaken) && !NodeInfo.IsBossFight);
			ActiveBase.SetActiveSafe(isUnlocked);
			CompleteBase.SetActiveSafe(isCompleted);
			BossBase.SetActiveSafe(NodeInfo.IsBossFight);
			
			// Particles
			LockedParticle.SetActiveSafe(isLocked);
			ActiveParticle.SetActiveSafe(isUnlocked && !NodeInfo.IsBossFight);
			JustActivatedParticle.SetActiveSafe(isUnlocked && isDifferentState);
			CompleteParticle.SetActiveSafe(isCompleted);
			JustCompletedParticle.SetActiveSafe(isCompleted && isDifferentState);
			// A boss node shows exactly one of the two boss particles, chosen by whether it is
			// unlocked.
			BossParticle.SetActiveSafe(NodeInfo.IsBossFight && !isUnlocked);
			BossActiveParticle.SetActiveSafe(NodeInfo.IsBossFight && isUnlocked);                        
		}
	}
}
