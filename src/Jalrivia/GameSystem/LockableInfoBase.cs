using Jalrivia.Shared.Exceptions;
using Jalrivia.Shared.GameAPIService;
using Newtonsoft.Json;
using System.Linq;
using UnityEngine;
namespace Jalrivia.GameSystem
{
	/// <summary>
	/// Base for progress nodes that can be locked and completed. Every change sets Dirty except
	/// Lock.
	/// </summary>
	public class LockableInfoBase
    {
        public bool Locked { get; set; }
        public bool Completed { get; set; }
        public bool Dirty { get; set; }

		///Owner of this Node, other Nodes that have this Node as a SubNode
		[JsonIgnore]
		public LockableInfoBase Owner { get; set; }

        virtual public void SetComplete(bool complete, bool setChildrenComplete = false) 
        {
			Completed = complete;
			// if complete, then it's definitely not locked
			if(complete)  Locked = false;
			// if complete is false and we want children to be set complete, they're locked
			else if(setChildrenComplete) Locked = true;
			Dirty = true;
			// The owner is only told about completion, never when completion is cleared.
			if (Owner != null)
			{
				if (complete)
				{
					Owner.NotifyChildComplete(this);
				}
			}
        }

        virtual public void Unlock()
        {
			// Completed is left as it was.
			Locked = false;
			Dirty = true;
        }

        virtual public void SetDirty(bool dirty)
        {
            Dirty = dirty;
        }

		/// <summary>
		/// Lock and reset completion a node
		/// </summary>
		virtual public void Lock()
        {
            // a locked node should not be marked as complete or dirty
            Locked = true;
            Dirty = false;
            Completed = false;
        }

		/// <summary>
		/// any lockables derived from this class that store other lockables must call this to let the parent know a child was completed or not
		/// </summary>
		protected virtual void NotifyChildComplete(LockableInfoBase child)
		{
			
		}
	}
}
