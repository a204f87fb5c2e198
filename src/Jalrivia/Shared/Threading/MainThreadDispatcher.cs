/*
 * Runs actions queued from any thread on the Unity main thread: static Enqueue adds them under a
 * lock, and Update drains them each frame. Awake records the first instance and the main thread,
 * and Enqueue and IsMainThread throw until that has happened.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Threading;

namespace Jalrivia.Shared.Threading
{
	public class MainThreadDispatcher : MonoBehaviour
	{
		private static MainThreadDispatcher _instance = null;
		private static readonly Queue<Action> ExecutionQueue = new Queue<Action>();
		private volatile bool HasPendingQueue;
		private Thread MainThread;

		public MainThreadDispatcher()
		{
		}

		protected static MainThreadDispatcher Instance()
		{
			if (_instance == null)
			{
				throw new Exception("UnityMainThreadDispatcher missing!");
			}
			return _instance;
		}

		void Awake()
		{
			if(_instance == null)
			{
				_instance = this;
			}
			MainThread = Thread.CurrentThread;
		}

		void Update()
		{
			// The volatile flag lets frames with nothing queued skip taking the lock.
			if(HasPendingQueue)
			{
				lock (ExecutionQueue)
				{
					while (ExecutionQueue.Count > 0)
					{
						// Actions run while the lock is held, so an action that calls Enqueue
						// re-enters the lock on this thread and is run in the same loop.
						ExecutionQueue.Dequeue().Invoke();
					}
					HasPendingQueue = false;
				}
			}
		}

		private void SafeEnqueue(Action action)
		{
			lock (ExecutionQueue)
			{
				ExecutionQueue.Enqueue(action);
				HasPendingQueue = true;
			}
		}

		void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}

		public static void Enqueue(Action action)
		{
			Instance().SafeEnqueue(action);
		}

		public static bool IsMainThread()
		{
			return Instance().MainThread.ManagedThreadId == Thread.CurrentThread.ManagedThreadId;
		}
	}
}
