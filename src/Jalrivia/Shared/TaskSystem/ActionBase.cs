/*
 * Base for per-tick behaviour that a Task calls through update with the elapsed time; the
 * lifecycle hooks do nothing unless a subclass overrides them.
 */
using System;

namespace Jalrivia.Shared.TaskSystem
{
	//------------------------------------------------------------------
	public abstract class ActionBase
	{
		protected ActionBase(){}
		//---
		public abstract bool update(Task a_self, double a_dt);
		public virtual void onStart(Task a_self){}
		public virtual void onFinish(Task a_self){}
		public virtual void onFinishAll(Task a_self){}
		public virtual void onCancel(Task a_self){}
		public virtual void onException(Task a_self, Exception e){}
	}
}
