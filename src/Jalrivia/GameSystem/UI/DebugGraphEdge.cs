/*
 * An empty component that adds nothing to BaseMonoBehaviour.
 */
using Jalrivia.Shared.Base;
using Jalrivia.Shared.Views.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Jalrivia.GameSystem.UI
{
	public class DebugGraphEdge : BaseMonoBehaviour
	{
	}
}
