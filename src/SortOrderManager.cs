/*
 * Keeps, for each parent transform, a list of PanelSortOrder components ordered by SortIndex, and
 * places each newly registered panel at the matching sibling index. Panels with no parent or no
 * PanelSortOrder component are ignored. A parent's entry is removed when its last panel
 * unregisters.
 */
using System.Collections.Generic;
using UnityEngine;

public class SortOrderManager
{
	private Dictionary<Transform, List<PanelSortOrder>> SortableParents = new Dictionary<Transform, List<PanelSortOrder>>();

	public void RegisterSortable(GameObject panel)
	{
		var parent = panel.transform.parent;
		var sort = panel.GetComponent<PanelSortOrder>();
		if (parent == null || sort == null) return;

		List<PanelSortOrder> siblings;
		if (!SortableParents.TryGetValue(parent, out siblings))
		{
			siblings = new List<PanelSortOrder>();
			SortableParents.Add(parent, siblings);
		}

		if (siblings.Contains(sort)) return; // Already registered

		// Find where to put this in the list
		int insertIndex = 0;
		for (; insertIndex < siblings.Count; insertIndex++)
		{
			if (siblings[insertIndex] == sort) return; // Do nothing

			// Stops at the first sibling whose SortIndex is equal or higher, so a new panel goes
			// before any with the same index; e.g. existing indices 1, 3, 5 and a new 3 give
			// position 1.
			if (siblings[insertIndex].SortIndex >= sort.SortIndex)
				break;
		}

		if (insertIndex >= siblings.Count)
			siblings.Add(sort);
		else
			siblings.Insert(insertIndex, sort);

		sort.transform.SetSiblingIndex(insertIndex);
	}

	public void UnRegisterSortable(GameObject panel)
	{
		var sort = panel.GetComponent<PanelSortOrder>();
		if (sort == null) return;

		var parent = sort.transform.parent;
		if (parent == null) return;

		List<PanelSortOrder> siblings;
		if (!SortableParents.TryGetValue(parent, out siblings))
		{
			return;
		}

		siblings.Remove(sort);
		if (siblings.Count == 0)
			SortableParents.Remove(parent);
	}
}
