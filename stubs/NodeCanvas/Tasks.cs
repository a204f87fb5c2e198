// Stand-in for the NodeCanvas visual scripting plug-in: its built-in task that calls a method of the agent's GameObject.
using System.Reflection;
using NodeCanvas.Framework;
using UnityEngine;

namespace NodeCanvas.Tasks.Actions
{
	// function: "Namespace.Type.Method", a method without parameters of that component on the agent's GameObject; ends at once.
	public class ExecuteFunction : ActionTask
	{
		public string function;

		protected override string info { get { return function; } }

		protected override void OnExecute()
		{
			int dot = function.LastIndexOf('.');
			var target = agent.GetComponent(EngineHost.FindType(function.Substring(0, dot)));
			target.GetType().GetMethod(function.Substring(dot + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new System.Type[0], null).Invoke(target, null);
			EndAction();
		}
	}
}
