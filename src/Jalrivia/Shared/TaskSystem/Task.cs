using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalrivia.Shared.TaskSystem
{
	//------------------------------------------------------------------
	//a step: called once per update until it returns true
	public delegate bool TaskStep(Task a_self, double a_dt);

	//------------------------------------------------------------------
	//a node of a task tree, ticked by update(dt) once per frame by its owner (TaskService).
	//then() queues a child step after the queued ones, so they run one after the other, one
	//step change per update; a step returning false runs again at the next update.
	//also() runs a child alongside, starting at the next update; now() puts a step ahead of the
	//queued ones; thenAlso() queues a step that, once its turn comes, runs alongside while the
	//queue moves on. Each returns this task for chaining; last() is the child added last.
	//A task is complete when its own step has returned true, its queue is empty and its children
	//that block parent completion are complete; children that don't block are handed up to the
	//parent. A keep-alive task (a root) never completes and waits for new steps.
	public class Task
	{
		public event Action<Task> onStart;
		public event Action<Task> onFinish;
		public event Action<Task> onFinishAll;
		public event Action<Task> onCancel;
		public event Action<Task, Exception> onException;

		public string name { get; private set; }
		public bool blockParentCompletion { get; private set; }
		public bool isCancelled { get; private set; }
		public bool isStarted { get; private set; }

		private TaskStep step;
		private bool stepDone;
		private bool keepAlive;
		private bool catchExceptions;
		private bool runAlongside;   //queued by thenAlso
		private bool queuedByNow;
		private Task lastAdded;
		private readonly List<Task> queue = new List<Task>();
		private readonly List<Task> alongside = new List<Task>();

		//a_blockParentCompletion: as for a step; a_keepAlive: never completes (a root task);
		//a_catchExceptions: an exception thrown by a step of this tree is caught, reported through
		//that step's onException (logged when nobody listens) and the step is dropped, instead of
		//leaving update().
		public Task(bool a_blockParentCompletion, bool a_keepAlive, bool a_catchExceptions)
		{
			name = "root";
			blockParentCompletion = a_blockParentCompletion;
			keepAlive = a_keepAlive;
			catchExceptions = a_catchExceptions;
		}

		private Task(string a_name, TaskStep a_step, bool a_blockParentCompletion, bool a_catchExceptions)
		{
			name = a_name;
			step = a_step;
			blockParentCompletion = a_blockParentCompletion;
			catchExceptions = a_catchExceptions;
		}

		public Task then(string a_name, TaskStep a_step, bool a_blockParentCompletion = true)
		{
			queue.Add(lastAdded = new Task(a_name, a_step, a_blockParentCompletion, catchExceptions));
			return this;
		}

		public Task also(string a_name, TaskStep a_step, bool a_blockParentCompletion = true)
		{
			alongside.Add(lastAdded = new Task(a_name, a_step, a_blockParentCompletion, catchExceptions));
			return this;
		}

		//ahead of the queued steps, after the steps already put ahead by now() that haven't started
		public Task now(string a_name, TaskStep a_step, bool a_blockParentCompletion = true)
		{
			int index = 0;
			while (index < queue.Count && queue[index].queuedByNow && !queue[index].isStarted) index++;
			lastAdded = new Task(a_name, a_step, a_blockParentCompletion, catchExceptions);
			lastAdded.queuedByNow = true;
			queue.Insert(index, lastAdded);
			return this;
		}

		public Task thenAlso(string a_name, TaskStep a_step, bool a_blockParentCompletion = true)
		{
			then(a_name, a_step, a_blockParentCompletion);
			lastAdded.runAlongside = true;
			return this;
		}

		public Task last()
		{
			return lastAdded;
		}

		//stops this task and its children; its parent drops it at the next update
		public void cancel()
		{
			if (isCancelled) return;
			isCancelled = true;
			foreach (var child in queue) child.cancel();
			foreach (var child in alongside) child.cancel();
			queue.Clear();
			alongside.Clear();
			if (onCancel != null) onCancel(this);
		}

		//runs one tick; returns true once the task is complete or cancelled
		public bool update(double a_dt)
		{
			if (isCancelled) return true;

			if (!isStarted)
			{
				isStarted = true;
				if (step != null) Debug.Log("[Task] " + name);
				if (onStart != null) onStart(this);
			}

			if (!stepDone)
			{
				if (!RunStep(a_dt)) return isCancelled;
				stepDone = true;
				if (onFinish != null) onFinish(this);
			}

			foreach (var child in alongside.ToArray())
			{
				if (child.update(a_dt)) Drop(child, alongside);
			}

			while (queue.Count > 0 && queue[0].runAlongside)
			{
				alongside.Add(queue[0]);
				queue.RemoveAt(0);
			}
			if (queue.Count > 0)
			{
				var head = queue[0];
				if (head.update(a_dt)) Drop(head, queue);
			}

			if (keepAlive || isCancelled || queue.Count > 0 || alongside.Exists(child => child.blockParentCompletion)) return isCancelled;

			if (onFinishAll != null) onFinishAll(this);
			return true;
		}

		private bool RunStep(double a_dt)
		{
			if (step == null) return true;
			if (!catchExceptions) return step(this, a_dt);
			try
			{
				return step(this, a_dt);
			}
			catch (Exception e)
			{
				if (onException != null)
					onException(this, e);
				else
					Debug.LogException(e);
				cancel();
				return false;
			}
		}

		//a complete child leaves; its children still running alongside carry on here
		private void Drop(Task child, List<Task> from)
		{
			from.Remove(child);
			alongside.AddRange(child.alongside);
			child.alongside.Clear();
		}
	}
}
