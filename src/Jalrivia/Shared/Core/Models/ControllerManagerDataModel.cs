/*
 * Serializable state for the controller registry: the registered controller GameObjects, and a
 * flag that Init sets after clearing the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalrivia.Shared.Core.Models
{
	[Serializable]
	public class ControllerManagerDataModel
	{
		public bool Initialized;

		public List<GameObject> controllers = new List<GameObject>();

		public void Init()
		{
			controllers.Clear();
			Initialized = true;
		}
	}
}
