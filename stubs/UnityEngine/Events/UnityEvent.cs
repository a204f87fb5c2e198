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
	}

	[Serializable]
	public partial class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }
		public void Invoke() { foreach (var c in Snapshot()) ((UnityAction)c)(); }
	}

	[Serializable]
	public partial class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }
		public void Invoke(T0 arg0) { foreach (var c in Snapshot()) ((UnityAction<T0>)c)(arg0); }
	}
}
