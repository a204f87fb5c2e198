/*
 * Binds an ActionBase to a Task node. Each subclass constructor adds the action's update method to
 * the root task through also, now, then or thenAlso. It then passes the node returned by last() to
 * hookUp, which subscribes the action's lifecycle callbacks to that node. The add call must come
 * before hookUp, because last() is read straight after it. Constructors without a string id build
 * the name from a prefix and the static counter id and then advance it; those given an id use it
 * unchanged and leave the counter alone.
 */
using System;

namespace Jalrivia.Shared.TaskSystem
{
	//------------------------------------------------------------------
	//basically partner object that "binds" an Action with a Task
	public class TaskBase
	{
		public TaskBase(){}
		protected ActionBase ourAction;
		protected Task ourTask;
		/// <summary>
		/// Shared by every subclass, so auto names are numbered across all of them: after P_0 from
		/// a ParallelTask, the next SequentialTask gets S_1.
		/// </summary>
		public static int id;
		//---
		public Task task()   { return ourTask;   }
		public ActionBase action() { return ourAction; }
		//---
		//hooks up cb to ActionBase
		protected void hookUp(ActionBase a_action, Task a_ourTask)
		{
			// Calling hookUp twice for the same action and task subscribes each callback twice, so
			// every event would reach the action twice.
			ourTask = a_ourTask;
			ourTask.onStart += a_action.onStart;
			ourTask.onFinish += a_action.onFinish;
			ourTask.onFinishAll += a_action.onFinishAll;
			ourTask.onCancel += a_action.onCancel;
			ourTask.onException += a_action.onException;
		}
	}
	//------------------------------------------------------------------
	//executed in parallel
	public class ParallelTask : TaskBase
	{
		public ParallelTask(Task a_rootTask, ActionBase a_action, bool a_blockParentCompletion = true)
		{
			// With id at 0 the name is P_0, and id becomes 1 once the callbacks are hooked up.
			string taskStr = "P_"+id.ToString();
			a_rootTask.also(taskStr, a_action.update, a_blockParentCompletion);
			hookUp(a_action, a_rootTask.last());
			id++;
		}

		/// <summary>
		/// Takes a_stringId as the name; the shared counter is neither read nor advanced.
		/// </summary>
		public ParallelTask(string a_stringId, Task a_rootTask, ActionBase a_action, bool a_blockParentCompletion = true)
		{
			string taskStr = a_stringId;
			a_rootTask.also(taskStr, a_action.update, a_blockParentCompletion);
			hookUp(a_action, a_rootTask.last());
		}
	}
	//------------------------------------------------------------------
	//executed in sequence but starting with the parent bypassing the previously sequenced parent
	//[CAUTION] you must chain immediately following the parent
	public class ImmediateSequentialTask : TaskBase
	{
		public ImmediateSequentialTask(Task a_rootTask, ActionBase a_action, bool a_blockParentCompletion = true)
		{
			// Uses the same S_ prefix as SequentialTask; because both draw from the one counter,
			// their auto names stay distinct.
			string taskStr = "S_" + id.ToString();
			a_rootTask.now(taskStr, a_action.update, a_blockParentCompletion);
			hookUp(a_action, a_rootTask.last());
			id++;
		}

		public ImmediateSequentialTask(string a_stringId, Task a_rootTask, ActionBase a_action, bool a_blockParentCompletion = true)
		{
			string taskStr = a_stringId;
			a_rootTask.now(taskStr, a_action.update, a_blockParentCompletion);
			hookUp(a_action, a_rootTask.last());
		}
	}
	//------------------------------------------------------------------
	//executed in sequence
	public class SequentialTask : TaskBase
	{
		public SequentialTask(Task a_rootTask, ActionBase a_action, bool a_blockParentCompletion = true)
		{
			string taskStr = "S_" + id.ToString();
			a_rootTask.then(taskStr, a_action.update, a_blockParentCompletion);
			hookUp(a_action, a_rootTask.last());
			id++;
		}

		public SequentialTask(string a_stringId, Task a_rootTask, ActionBase a_action, bool a_blockParentCompletion = true)
		{
			string taskStr = a_stringId;
			a_rootTask.then(taskStr, a_action.update, a_blockParentCompletion);
			hookUp(a_action, a_rootTask.last());
		}
	}
	//------------------------------------------------------------------
	//executed in sequence alongside the parent
	public class SequentialNonBlockingTask : TaskBase
	{
		public SequentialNonBlockingTask(Task a_rootTask, ActionBase a_action, bool a_blockParentCompletion = true)
		{
			// The SP_ prefix sets names from the thenAlso variant apart from the P_ and S_ names.
			string taskStr = "SP_" + id.ToString();
			a_rootTask.thenAlso(taskStr, a_action.update, a_blockParentCompletion);
			hookUp(a_action, a_rootTask.last());
			id++;
		}

		public SequentialNonBlockingTask(string a_stringId, Task a_rootTask, ActionBase a_action, bool a_blockParentCompletion = true)
		{
			string taskStr = a_stringId;
			a_rootTask.thenAlso(taskStr, a_action.update, a_blockParentCompletion);
			hookUp(a_action, a_rootTask.last());
		}
	}
}
