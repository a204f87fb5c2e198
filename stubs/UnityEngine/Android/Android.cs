// Stand-in for Unity's Android bridge: no Java side, so calls do nothing and return defaults; a permission is held only once the user allowed a request.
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
		// Host-side (tests and the example only): the permissions the user allows when the system asks; none by default.
		public static readonly HashSet<string> GrantedByHost = new HashSet<string>();

		// The device remembers what a request granted, across starts.
		static string GrantsFile { get { return System.IO.Path.Combine(Application.persistentDataPath, "device-permissions.txt"); } }

		public static bool IsPermissionGranted(string permission)
		{
			return System.IO.File.Exists(GrantsFile) && Array.IndexOf(System.IO.File.ReadAllLines(GrantsFile), permission) >= 0;
		}

		// Answers each permission at once: granted if the user allows it, else denied.
		public static void RequestPermission(string[] permissions, AndroidPermissionCallback callback)
		{
			foreach (var p in permissions)
			{
				if (!GrantedByHost.Contains(p))
				{
					callback.OnPermissionDenied(p);
					continue;
				}
				if (!IsPermissionGranted(p)) System.IO.File.AppendAllLines(GrantsFile, new[] { p });
				callback.OnPermissionGranted(p);
			}
		}
	}
}
