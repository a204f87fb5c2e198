// Stand-in for Unity's Android bridge: no Java side, so calls do nothing and return defaults; no permission is granted.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }

		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void Dispose() { }
	}

	public partial class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public partial class AndroidPermissionCallback
	{
		public virtual void OnPermissionGranted(string permissionName) { }
		public virtual void OnPermissionDenied(string permissionName) { }
	}

	public static partial class AndroidPermissionsManager
	{
		// Host-side (tests and the example only): permissions the host grants; none by default.
		public static readonly HashSet<string> GrantedByHost = new HashSet<string>();

		public static bool IsPermissionGranted(string permission) { return GrantedByHost.Contains(permission); }

		// Answers each permission at once: granted if the host grants it, else denied.
		public static void RequestPermission(string[] permissions, AndroidPermissionCallback callback)
		{
			foreach (var p in permissions)
				if (IsPermissionGranted(p)) callback.OnPermissionGranted(p);
				else callback.OnPermissionDenied(p);
		}
	}
}
