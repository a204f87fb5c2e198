using System.Collections.Generic;

namespace Jalrivia.Shared.Views.Components
{
	/// <summary>
	/// An object placed on a GraphCanvas: its depth (row, 0 = root) and its links.
	/// </summary>
	public interface IGraphNode
	{
		int Depth { get; set; }
		List<IGraphNode> Parents { get; set; }
		List<IGraphNode> Children { get; set; }
	}
}
