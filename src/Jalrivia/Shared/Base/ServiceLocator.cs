using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalrivia.Shared.Base
{
	/// <summary>
	/// Registry of the game's services by type. Add registers a service under its own type, its
	/// base classes up to the engine's types, and its interfaces; AddRaw only under T. A later
	/// registration for a type replaces the earlier one.
	/// </summary>
	public static class ServiceLocator
	{
		private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

		public static void Add<T>(T service)
		{
			AddRaw<T>(service);
			if (service == null) return;

			for (Type type = service.GetType(); type != null && type != typeof(object) && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component) && type != typeof(UnityEngine.Object); type = type.BaseType)
			{
				services[type] = service;
			}
			foreach (Type type in service.GetType().GetInterfaces())
			{
				services[type] = service;
			}
		}

		public static void AddRaw<T>(T service)
		{
			services[typeof(T)] = service;
		}

		/// <summary>
		/// Throws when nothing is registered for T, or when the registered engine object has been
		/// destroyed.
		/// </summary>
		public static T Get<T>()
		{
			object service;
			if (!services.TryGetValue(typeof(T), out service) || (service is UnityEngine.Object && (UnityEngine.Object)service == null))
				throw new InvalidOperationException("No service registered for " + typeof(T).Name);
			return (T)service;
		}

		public static bool Has<T>()
		{
			object service;
			return services.TryGetValue(typeof(T), out service) && service != null && !(service is UnityEngine.Object && (UnityEngine.Object)service == null);
		}

		public static void Clear()
		{
			services.Clear();
		}
	}
}
