// Stand-in for the NodeCanvas visual scripting plug-in: a finite state machine of action and condition tasks, and its owner component.
using System.Collections.Generic;
using NodeCanvas.Framework;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace NodeCanvas.StateMachines
{
	public interface IState
	{
		string name { get; }
	}

	// Entering runs the actions and enables the transitions' conditions.
	public partial class FSMState : IState
	{
		public string name { get; set; }
		public List<ActionTask> actions = new List<ActionTask>();
		public List<FSMTransition> transitions = new List<FSMTransition>();
	}

	// Taken when its condition is true; with no condition, once every action of the state has ended.
	public partial class FSMTransition
	{
		public ConditionTask condition;
		public string targetState;
	}

	public partial class FSM : ITaskSystem
	{
		public List<FSMState> states = new List<FSMState>();
		public Component agent { get; set; }
		public IBlackboard blackboard { get; set; }
		public FSMState currentState { get; private set; }
		public string currentStateName { get { return currentState != null ? currentState.name : null; } }
		public bool isRunning { get { return currentState != null; } }

		// Builds the states from the graph's saved JSON: {"states": [{"name", "actions": [task],
		// "transitions": [{"condition": task, "to": state}]}]}; a task is {"type": class name, its fields...}.
		public void Deserialize(string json)
		{
			foreach (JObject s in JObject.Parse(json)["states"])
			{
				var state = new FSMState { name = (string)s["name"] };
				if (s["actions"] != null)
					foreach (JObject a in s["actions"]) state.actions.Add((ActionTask)a.ToObject(EngineHost.FindType((string)a["type"])));
				if (s["transitions"] != null)
					foreach (JObject t in s["transitions"])
					{
						var c = t["condition"] as JObject;
						state.transitions.Add(new FSMTransition { targetState = (string)t["to"], condition = c == null ? null : (ConditionTask)c.ToObject(EngineHost.FindType((string)c["type"])) });
					}
				states.Add(state);
			}
		}

		public void StartGraph()
		{
			if (states.Count > 0) EnterState(states[0].name);
		}

		// Leaves the current state (its running actions are stopped) and enters the named one; no such state stops the FSM.
		public void EnterState(string name)
		{
			if (currentState != null)
			{
				FSMState old = currentState;
				currentState = null;
				foreach (var a in old.actions) a.StopAction();
				foreach (var t in old.transitions) if (t.condition != null) t.condition.Disable();
			}
			FSMState next = states.Find(s => s.name == name);
			if (next == null) return;
			currentState = next;
			foreach (var t in next.transitions) if (t.condition != null) t.condition.Enable(this, blackboard);
			foreach (var a in next.actions.ToArray())
			{
				if (currentState != next) return;
				a.ExecuteAction(this, blackboard);
			}
		}

		// One frame: updates the running actions, then takes the first transition that holds.
		public void Update()
		{
			FSMState state = currentState;
			if (state == null) return;
			foreach (var a in state.actions.ToArray())
			{
				if (currentState != state) return;
				a.UpdateAction();
			}
			if (currentState != state) return;
			foreach (var t in state.transitions)
			{
				bool take = t.condition == null ? state.actions.TrueForAll(a => !a.isRunning) : t.condition.CheckCondition(this, blackboard);
				if (take)
				{
					EnterState(t.targetState);
					return;
				}
			}
		}
	}

	// Runs its FSM on the engine's frames once started (by StartBehaviour, or on enable when
	// startOnEnable is set), with the Blackboard beside it; the graph comes from its saved JSON.
	public partial class FSMOwner : MonoBehaviour
	{
		[SerializeField]
		private TextAsset serializedGraph;
		public bool startOnEnable;
		public FSM graph = new FSM();

		public void StartBehaviour()
		{
			if (graph.states.Count == 0 && serializedGraph != null) graph.Deserialize(serializedGraph.text);
			graph.agent = this;
			graph.blackboard = GetComponent<Blackboard>();
			graph.StartGraph();
		}

		void OnEnable()
		{
			if (startOnEnable && !graph.isRunning) StartBehaviour();
		}

		void Update()
		{
			graph.Update();
		}
	}
}
