using System;

namespace Jalrivia.Shared.GameAPIService.Utility
{
}

namespace Jalrivia.Shared.GameAPIService
{
	/// <summary>
	/// Finds the factory for a backend item class by name: ItemClass + "Factory" in the namespace
	/// of the caller (the product or inventory factory that asks).
	/// </summary>
	public static class FactoryUtility
	{
		public abstract class Factory
		{
			public abstract Type GetFactoryType();
		}

		public static string CreateFactoryTypeNameFromItem(object caller, string itemClass)
		{
			return caller.GetType().Namespace + "." + itemClass + "Factory";
		}

		/// <summary>
		/// A new instance of the named factory when it exists and is a T, else of the fallback type.
		/// </summary>
		public static T GetFactoryInstance<T>(string typeName, Type fallback) where T : Factory
		{
			Type type = Type.GetType(typeName);
			if (type == null || type.IsAbstract || !typeof(T).IsAssignableFrom(type))
			{
				type = fallback;
			}
			return (T)Activator.CreateInstance(type);
		}
	}
}
