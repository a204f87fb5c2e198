// Stand-in for the NodeCanvas visual scripting plug-in: tasks that run the game's overrides, blackboards of named variables.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace NodeCanvas.Framework
{
	// What runs tasks (a graph such as an FSM) for its agent, the component that owns it.
	public interface ITaskSystem
	{
		Component agent { get; }
		IBlackboard blackboard { get; }
	}

	public interface IBlackboard
	{
		Variable<T> GetVariable<T>(string name);
	}

	public abstract partial class Variable
	{
		public string name;
		public abstract Type varType { get; }
		public abstract object objectValue { get; set; }
		internal abstract void BindProperty(PropertyInfo property, Component target);
	}

	// A variable bound to a component's property reads and writes that property.
	public partial class Variable<T> : Variable
	{
		private T localValue;
		private Func<T> getter;
		private Action<T> setter;

		public T value
		{
			get { return getter != null ? getter() : localValue; }
			set { if (setter != null) setter(value); else localValue = value; }
		}
		public override Type varType { get { return typeof(T); } }
		public override object objectValue { get { return value; } set { this.value = (T)value; } }

		internal override void BindProperty(PropertyInfo property, Component target)
		{
			getter = () => (T)property.GetValue(target);
			setter = v => property.SetValue(target, v);
		}
	}

	// A task field that reads and writes a blackboard variable when it names one, else its own value.
	public abstract partial class BBParameter
	{
		public string name;
		internal abstract void Bind(IBlackboard blackboard);
	}

	public partial class BBParameter<T> : BBParameter
	{
		private T localValue;
		private Variable<T> variable;

		public T value
		{
			get { return variable != null ? variable.value : localValue; }
			set { if (variable != null) variable.value = value; else localValue = value; }
		}

		internal override void Bind(IBlackboard blackboard)
		{
			variable = blackboard != null && !string.IsNullOrEmpty(name) ? blackboard.GetVariable<T>(name) : null;
		}

		public static implicit operator BBParameter<T>(T value) { return new BBParameter<T> { localValue = value }; }

		public override string ToString()
		{
			return !string.IsNullOrEmpty(name) ? "$" + name : value == null ? "null" : value.ToString();
		}
	}

	public abstract partial class Task
	{
		public ITaskSystem ownerSystem { get; private set; }
		public Component agent { get { return ownerSystem != null ? ownerSystem.agent : null; } }
		public IBlackboard blackboard { get; private set; }
		public IBlackboard ownerBlackboard { get { return blackboard; } }

		protected virtual string info { get { return GetType().Name; } }

		public override string ToString() { return info; }

		// Takes the running system and blackboard and binds every BBParameter field to it.
		protected void SetOwner(ITaskSystem owner, IBlackboard bb)
		{
			ownerSystem = owner;
			blackboard = bb;
			for (Type t = GetType(); t != typeof(Task); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (typeof(BBParameter).IsAssignableFrom(f.FieldType))
					{
						var p = (BBParameter)f.GetValue(this);
						if (p != null) p.Bind(bb);
					}
		}
	}

	// An action runs from ExecuteAction until the game calls EndAction (or the system stops it); OnStop runs either way.
	public abstract partial class ActionTask : Task
	{
		public bool isRunning { get; private set; }

		// Returns true while the action keeps running.
		public bool ExecuteAction(ITaskSystem owner, IBlackboard bb)
		{
			SetOwner(owner, bb);
			isRunning = true;
			OnExecute();
			return UpdateAction();
		}

		// One frame: OnUpdate while running.
		public bool UpdateAction()
		{
			if (isRunning) OnUpdate();
			return isRunning;
		}

		public void StopAction()
		{
			EndAction();
		}

		public void EndAction()
		{
			if (!isRunning) return;
			isRunning = false;
			OnStop();
		}

		protected virtual void OnExecute() { }
		protected virtual void OnUpdate() { }
		protected virtual void OnStop() { }
	}

	public abstract partial class ConditionTask : Task
	{
		private bool enabled;

		public void Enable(ITaskSystem owner, IBlackboard bb)
		{
			SetOwner(owner, bb);
			if (enabled) return;
			enabled = true;
			OnEnable();
		}

		public void Disable()
		{
			if (!enabled) return;
			enabled = false;
			OnDisable();
		}

		public bool CheckCondition(ITaskSystem owner, IBlackboard bb)
		{
			if (owner != ownerSystem || bb != blackboard) SetOwner(owner, bb);
			return OnCheck();
		}

		protected virtual bool OnCheck() { return true; }
		protected virtual void OnEnable() { }
		protected virtual void OnDisable() { }
	}

	// Variables by name, in the order they were added; serializedVariables is the JSON object ({"name": value}) it starts with.
	// A value {"_propertyPath": "Namespace.Type.Property"} binds the variable to that property of the component beside the blackboard.
	public partial class Blackboard : MonoBehaviour, IBlackboard
	{
		[SerializeField]
		private string serializedVariables;
		private List<Variable> variables;

		private List<Variable> Variables
		{
			get
			{
				if (variables == null)
				{
					variables = new List<Variable>();
					if (!string.IsNullOrEmpty(serializedVariables)) DeserializeInclusive(serializedVariables);
				}
				return variables;
			}
		}

		private Variable Find(string name) { return Variables.Find(v => v.name == name); }

		private Variable Add(string name, Type type)
		{
			var v = (Variable)Activator.CreateInstance(typeof(Variable<>).MakeGenericType(type));
			v.name = name;
			Variables.Add(v);
			return v;
		}

		public Variable<T> GetVariable<T>(string name) { return Find(name) as Variable<T>; }

		public T GetValue<T>(string name)
		{
			var v = Find(name);
			return v != null && v.objectValue is T ? (T)v.objectValue : default(T);
		}

		// Sets a variable, adding one of the value's type when none has the name.
		public void SetValue(string name, object value)
		{
			var v = Find(name) ?? Add(name, value != null ? value.GetType() : typeof(object));
			v.objectValue = value;
		}

		public string[] GetVariableNames(Type type)
		{
			return Variables.FindAll(v => type.IsAssignableFrom(v.varType)).ConvertAll(v => v.name).ToArray();
		}

		// JSON object of every variable's value; engine objects are left out.
		public string Serialize()
		{
			var json = new JObject();
			foreach (var v in Variables)
				if (!(v.objectValue is UnityEngine.Object))
					json[v.name] = v.objectValue == null ? JValue.CreateNull() : JToken.FromObject(v.objectValue);
			return json.ToString(Formatting.None);
		}

		// Sets the variables the JSON names (converted to their types) and adds the ones missing; keeps the rest.
		public void DeserializeInclusive(string json)
		{
			foreach (var p in JObject.Parse(json).Properties())
			{
				var path = p.Value is JObject bound ? (string)bound["_propertyPath"] : null;
				if (path != null)
				{
					var component = GetComponent(EngineHost.FindType(path.Substring(0, path.LastIndexOf('.'))));
					var property = component.GetType().GetProperty(path.Substring(path.LastIndexOf('.') + 1));
					(Find(p.Name) ?? Add(p.Name, property.PropertyType)).BindProperty(property, component);
					continue;
				}
				var v = Find(p.Name) ?? Add(p.Name, TypeOf(p.Value));
				v.objectValue = p.Value.Type == JTokenType.Null ? null : p.Value.ToObject(v.varType);
			}
		}

		private static Type TypeOf(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Boolean: return typeof(bool);
				case JTokenType.Integer: return typeof(int);
				case JTokenType.Float: return typeof(float);
				case JTokenType.String: return typeof(string);
				default: return typeof(object);
			}
		}
	}
}
