// Stand-in for the U3D.Threading plug-in: its main-thread dispatcher object, and tasks run on the thread pool.
using System;
using UnityEngine;

namespace U3D.Threading
{
	public partial class Dispatcher : MonoBehaviour
	{
		static Dispatcher instance;

		// Makes the hidden dispatcher object once.
		public static void Initialize()
		{
			if (instance != null) return;
			var go = new GameObject("~Dispatcher");
			go.hideFlags = HideFlags.HideAndDontSave;
			DontDestroyOnLoad(go);
			instance = go.AddComponent<Dispatcher>();
		}
	}
}

namespace U3D.Threading.Tasks
{
	public partial class Task
	{
		readonly System.Threading.Tasks.Task task;

		Task(System.Threading.Tasks.Task task) { this.task = task; }

		public static Task Run(Action action)
		{
			return new Task(System.Threading.Tasks.Task.Run(action));
		}
	}
}
