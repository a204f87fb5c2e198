/*
 * Animates a group of AnimatablePanels together and reports when all of them have finished.
 * PanelParams holds one parameter component per panel. BuildDictionary, which Awake calls, turns
 * that list into SequenceMap, keyed by each component's TargetPanel. SequenceMap must exist before
 * AddAnimation or Animate is called. Animate hands each panel its parameters and a shared
 * completion handler. That handler marks one flag per panel, found by the panel's position in the
 * map's enumeration order. When every flag is set, OnAllComplete runs once and is then cleared.
 */
using System.Collections.Generic;
using Jalrivia.Shared.Base;
using System;
using UnityEngine;


namespace Jalrivia.Shared.Views.Components
{
	[ExecuteInEditMode]
	public class AnimatablePanelChoreographer : BaseMonoBehaviour
	{
		/// <summary>
		/// Positions in this map's enumeration order are the indexes into completionList.
		/// </summary>
		public Dictionary<AnimatablePanel, AnimatablePanelParameters> SequenceMap;
		public List<AnimatablePanelParameters> PanelParams;

		private bool[] completionList;

		public System.Action OnAllComplete { get; set; }

		void Awake()
		{
			BuildDictionary();
		}

		public void BuildDictionary()
		{
			if (PanelParams == null)
				PanelParams = new List<AnimatablePanelParameters>();

			SequenceMap = new Dictionary<AnimatablePanel, AnimatablePanelParameters>();
			// Entries without a TargetPanel are skipped. Two entries with the same TargetPanel
			// make Dictionary.Add throw.
			for (int i = 0; i < PanelParams.Count; i++)
			{
				if (PanelParams[i].TargetPanel != null)
					SequenceMap.Add(PanelParams[i].TargetPanel, PanelParams[i]);
			}

			// One completion flag per mapped panel. Animate resizes it when the map has changed.
			completionList = new bool[SequenceMap.Count];
		}

		public void Animate(bool animateOut = false, Action onAllComplete = null)
		{
			OnAllComplete = onAllComplete;
			// The flags are reset for every panel on each call, so a new Animate restarts the
			// tracking from nothing done.
			if (completionList == null || completionList.Length != SequenceMap.Count)
				completionList = new bool[SequenceMap.Count];
			var i = 0;
			foreach (var pair in SequenceMap)
			{
				completionList[i] = false;
				var panel = pair.Key;
				panel.SetParameters(pair.Value);
				panel.Animate(animateOut, OnChildAnimationComplete);
				i++;
			}
		}

		/// <summary>
		/// Takes parameters from a component on the panel first, then from the panel's Parameters,
		/// and otherwise creates a new component. Returns null when the panel is already mapped.
		/// </summary>
		public AnimatablePanelParameters AddAnimation(AnimatablePanel panelToAnimate)
		{
			if (SequenceMap.ContainsKey(panelToAnimate))
			{
				D.Log("Panel {0} already exists in map", panelToAnimate.name);
				return null;
			}
		    AnimatablePanelParameters newSequence = panelToAnimate.GetComponent<AnimatablePanelParameters>();
		    if (newSequence == null && panelToAnimate.Parameters != null)
		        newSequence = panelToAnimate.Parameters;
			if (newSequence == null)
			{
				newSequence = new GameObject(panelToAnimate.name).AddComponent<AnimatablePanelParameters>();
				// The new component sits on an object of its own under the choreographer; the
				// panel stays where it is.
				newSequence.transform.SetParent(transform);
			}

			newSequence.TargetPanel = panelToAnimate;
			panelToAnimate.Parameters = newSequence;

			PanelParams.Add(newSequence);
			SequenceMap.Add(panelToAnimate, newSequence);

			return newSequence;
		}

		/// <summary>
		/// An unknown panel leaves both collections unchanged, because Dictionary.Remove just
		/// returns false.
		/// </summary>
		public void RemoveAnimation(AnimatablePanel panel)
		{
			AnimatablePanelParameters sequence = null;
			if (SequenceMap.TryGetValue(panel, out sequence))
			{
				PanelParams.Remove(sequence);
			}

			SequenceMap.Remove(panel);
		}

		/// <summary>
		/// Completions are not tracked at all unless Animate was given a callback.
		/// </summary>
		private void OnChildAnimationComplete(AnimatablePanel childPanel)
		{
			if (OnAllComplete == null) return;

			// The key list is copied on every call, so its order matches the order Animate used
			// when the map has not changed since.
			var childIndex = new List<AnimatablePanel>(SequenceMap.Keys).IndexOf(childPanel);
			if (childIndex < 0) return;

			completionList[childIndex] = true;

			// For example, with three panels and flags [true, false, true], fin stays false until
			// the middle panel reports.
			var fin = true;
			for (int i = 0; i < completionList.Length; i++)
			{
				if (!completionList[i])
					fin = false;
			}

			if (fin && OnAllComplete != null)
			{
				OnAllComplete();
				// Clearing the callback keeps later completions from firing it a second time.
				OnAllComplete = null;
			}
		}
	}
}
