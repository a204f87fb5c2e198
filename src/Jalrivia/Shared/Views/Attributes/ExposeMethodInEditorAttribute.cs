using System;

namespace Jalrivia.Shared.Views.Attributes
{
	/// <summary>
	/// Marks a method the editor shows as a button; the player build does nothing with it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class ExposeMethodInEditorAttribute : Attribute
	{
	}
}
