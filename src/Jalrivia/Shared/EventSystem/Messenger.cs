/*
 * Every name maps to one combined multicast delegate in eventTable. The AddListener overloads
 * funnel into Add, which rejects a handler whose delegate type differs from the one stored, and
 * the RemoveListener overloads funnel into Remove, which drops the entry once its last handler is
 * gone. Each Broadcast overload asks Listeners for the stored delegate cast to its own Action type
 * and invokes it. Names in permanentMessages keep their listeners through Cleanup.
 */
using System;
using System.Collections.Generic;

namespace Jalrivia.Shared.EventSystem
{
	/// <summary>
	/// Global named events. A listener is added for an event name with 0 to 4 typed arguments, and
	/// a broadcast of that name with the same argument types calls every listener in the order
	/// they were added. All listeners of one name share one signature. Cleanup drops the listeners
	/// of every event not marked permanent.
	/// </summary>
	public static class Messenger
	{
		/// <summary>
		/// Each value is the Delegate.Combine of all listeners added for that name. An entry is
		/// deleted when Remove takes away its last handler.
		/// </summary>
		private static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();
		/// <summary>
		/// Cleanup keeps the names listed here. Marking a name adds no listener, and marking it
		/// twice stores it once.
		/// </summary>
		private static readonly HashSet<string> permanentMessages = new HashSet<string>();

		public static void MarkAsPermanent(string eventType)
		{
			permanentMessages.Add(eventType);
		}

		public static void Cleanup()
		{
			// Names are collected first because removing from a dictionary while enumerating its
			// Keys throws InvalidOperationException.
			var toRemove = new List<string>();
			foreach (var eventType in eventTable.Keys)
			{
				if (!permanentMessages.Contains(eventType))
				{
					toRemove.Add(eventType);
				}
			}
			foreach (var eventType in toRemove)
			{
				eventTable.Remove(eventType);
			}
		}

		public static int ListenerCount(string eventType)
		{
			Delegate d;
			// Counts the single handlers inside the multicast delegate, so a handler added twice
			// counts 2; an unknown name gives 0.
			return eventTable.TryGetValue(eventType, out d) && d != null ? d.GetInvocationList().Length : 0;
		}

		public static void AddListener(string eventType, Action handler) { Add(eventType, handler); }
		public static void AddListener<T>(string eventType, Action<T> handler) { Add(eventType, handler); }
		public static void AddListener<T, U>(string eventType, Action<T, U> handler) { Add(eventType, handler); }
		public static void AddListener<T, U, V>(string eventType, Action<T, U, V> handler) { Add(eventType, handler); }
		public static void AddListener<T, U, V, W>(string eventType, Action<T, U, V, W> handler) { Add(eventType, handler); }

		public static void RemoveListener(string eventType, Action handler) { Remove(eventType, handler); }
		public static void RemoveListener<T>(string eventType, Action<T> handler) { Remove(eventType, handler); }
		public static void RemoveListener<T, U>(string eventType, Action<T, U> handler) { Remove(eventType, handler); }
		public static void RemoveListener<T, U, V>(string eventType, Action<T, U, V> handler) { Remove(eventType, handler); }
		public static void RemoveListener<T, U, V, W>(string eventType, Action<T, U, V, W> handler) { Remove(eventType, handler); }

		public static void Broadcast(string eventType)
		{
			// With no entry for the name, Listeners returns null without logging, so broadcasting
			// an event nobody listens to is silent.
			var handler = Listeners<Action>(eventType);
			if (handler != null) handler();
		}

		public static void Broadcast<T>(string eventType, T arg1)
		{
			var handler = Listeners<Action<T>>(eventType);
			if (handler != null) handler(arg1);
		}

		public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
		{
			var handler = Listeners<Action<T, U>>(eventType);
			if (handler != null) handler(arg1, arg2);
		}

		public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3)
		{
			var handler = Listeners<Action<T, U, V>>(eventType);
			if (handler != null) handler(arg1, arg2, arg3);
		}

		public static void Broadcast<T, U, V, W>(string eventType, T arg1, U arg2, V arg3, W arg4)
		{
			var handler = Listeners<Action<T, U, V, W>>(eventType);
			if (handler != null) handler(arg1, arg2, arg3, arg4);
		}

		private static void Add(string eventType, Delegate handler)
		{
			Delegate d;
			eventTable.TryGetValue(eventType, out d);
			// Delegate types are compared exactly. For example, after AddListener<int>("X", h), a
			// later AddListener<string>("X", g) is logged and g is not added.
			if (d != null && d.GetType() != handler.GetType())
			{
				D.Error("Messenger: listener for \"{0}\" has signature {1}, but the event's listeners have {2}", eventType, handler.GetType(), d.GetType());
				return;
			}
			// Delegate.Combine with a null first argument returns handler alone, so the first
			// listener needs no special case. Duplicates are not filtered, and a handler added
			// twice is called twice.
			eventTable[eventType] = Delegate.Combine(d, handler);
		}

		private static void Remove(string eventType, Delegate handler)
		{
			Delegate d;
			if (!eventTable.TryGetValue(eventType, out d)) return;
			// Delegate.Remove takes away the last occurrence of handler. A handler that was never
			// added leaves d unchanged.
			d = Delegate.Remove(d, handler);
			if (d == null)
				eventTable.Remove(eventType);
			else
				eventTable[eventType] = d;
		}

		/// <summary>
		/// The event's listeners, or null when it has none. A broadcast whose argument types differ
		/// from the listeners' is logged and reaches nobody.
		/// </summary>
		private static T Listeners<T>(string eventType) where T : Delegate
		{
			Delegate d;
			if (!eventTable.TryGetValue(eventType, out d)) return null;
			// The cast succeeds only for the exact Action type stored, because Add allows one
			// delegate type per name.
			var handler = d as T;
			if (handler == null)
			{
				D.Error("Messenger: broadcast of \"{0}\" as {1}, but its listeners are {2}", eventType, typeof(T), d.GetType());
			}
			return handler;
		}
	}
}
