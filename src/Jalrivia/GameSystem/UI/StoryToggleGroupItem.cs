/*
 * Story row: adds a completed toggle that reports the label and new value through OnCompleted, and
 * a locked toggle that only displays state. Assigning LockableInfo copies the info's Completed and
 * Locked flags into the two toggles.
 */
using System;
using Jalrivia.GameSystem.Services;
using UnityEngine;

namespace Jalrivia.GameSystem.UI
{
    using UnityEngine.UI;
    using UnityEngine.Events;
    using Jalrivia.GameSystem.Model;

    public class StoryToggleGroupItem : DebugToggleGroupItem
    {
        public Toggle CompletedToggle;

        public Toggle LockedToggle;

        public Action<string, bool> OnCompleted;

        private LockableInfoBase lockableInfo;

        public LockableInfoBase LockableInfo
        {
            get
            {
                return this.lockableInfo;
            }

            set
            {
                this.lockableInfo = value;
                this.UpdateLockable();
            }
        }

        protected override void Awake()
        {
            base.Awake();

            this.CompletedToggle.onValueChanged.AddListener((on) => { CompletedValueChanged(on); });

            // Locked state is display-only; users cannot click it.
            this.LockedToggle.interactable = false;
        }

        public void UpdateLockable()
        {
            // Rows without an info object keep their current toggle state.
            if (this.lockableInfo == null)
            {
                return;
            }

            // OnCompleted is cleared while the toggles are set, so this sync fires no completion
            // handler, and it is restored afterwards.
            Action<string, bool> dispatch = this.OnCompleted;
            this.OnCompleted = null;
            this.CompletedToggle.isOn = this.lockableInfo.Completed;
            this.LockedToggle.isOn = this.lockableInfo.Locked;
            this.OnCompleted = dispatch;
        }

        private void CompletedValueChanged(bool value)
        {
            if(this.OnCompleted != null)
            {
                this.OnCompleted(this.ToggleName.text, value);
            } 
        }
    }
}
