// Stand-in for the NodeCanvas visual scripting plug-in: its editor attributes (ParadoxNotion.Design).
using System;

namespace ParadoxNotion.Design
{
	// Marks a BBParameter field that must name a blackboard variable (editor only).
	[AttributeUsage(AttributeTargets.Field)]
	public class BlackboardOnlyAttribute : Attribute
	{
	}
}
