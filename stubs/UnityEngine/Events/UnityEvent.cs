// Stand-in for the Unity engine: UnityEvent and UnityAction (runtime listeners, invoked in order).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract partial class UnityEventBase
	{
		// Runtime listeners are not serialized: a copied object starts without them.
		[NonSerialized] private List<Delegate> m_Calls;

		private List<Delegate> Calls { get { return m_Calls ?? (m_Calls = new List<Delegate>()); } }

		protected void AddCall(Delegate call) { if (call != null) Calls.Add(call); }

		protected void RemoveCall(Delegate call) { Calls.RemoveAll(d => d.Equals(call)); }

		public void RemoveAllListeners() { Calls.Clear(); }

		// A listener added or removed during Invoke takes effect from the next Invoke.
		protected Delegate[] Snapshot() { return Calls.ToArray(); }

		// The calls wired in the inspector (a prefab's "m_PersistentCalls"), run before the runtime ones.
		[SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

		protected void InvokePersistent(object[] args)
		{
			foreach (var call in m_PersistentCalls.ToArray()) call.Invoke(args);
		}
	}

	public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

	// The constant argument an inspector-wired call passes in the Int or Bool mode.
	[Serializable]
	public class ArgumentCache
	{
		public int m_IntArgument;
		public bool m_BoolArgument;
	}

	// One inspector-wired call: a method of m_Target (or, when m_Target is a GameObject, of its
	// component named m_TargetAssemblyTypeName), with no parameter, the event's argument, or the
	// constant argument of the Int or Bool mode.
	[Serializable]
	public partial class PersistentCall
	{
		public Object m_Target;
		public string m_TargetAssemblyTypeName;
		public string m_MethodName;
		public PersistentListenerMode m_Mode;
		public ArgumentCache m_Arguments = new ArgumentCache();

		internal void Invoke(object[] args)
		{
			object target = m_Target;
			if (m_Target is GameObject go)
				target = Array.Find(go.GetComponents<Component>(), c => c.GetType().Name == m_TargetAssemblyTypeName || c.GetType().FullName == m_TargetAssemblyTypeName);
			if (target == null || (target is Object o && o == null)) return;
			if (m_Mode == PersistentListenerMode.Int) args = new object[] { m_Arguments.m_IntArgument };
			if (m_Mode == PersistentListenerMode.Bool) args = new object[] { m_Arguments.m_BoolArgument };
			foreach (var m in target.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
			{
				if (m.Name != m_MethodName) continue;
				if (m.GetParameters().Length == 0) { m.Invoke(target, null); return; }
				if (m.GetParameters().Length == args.Length) { m.Invoke(target, args); return; }
			}
		}
	}

	[Serializable]
	public partial class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }
		public void Invoke() { var calls = Snapshot(); InvokePersistent(new object[0]); foreach (var c in calls) ((UnityAction)c)(); }
	}

	[Serializable]
	public partial class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
		public void Invoke(T0 arg0) { var calls = Snapshot(); InvokePersistent(new object[] { arg0 }); foreach (var c in calls) ((UnityAction<T0>)c)(arg0); }
	}
}
