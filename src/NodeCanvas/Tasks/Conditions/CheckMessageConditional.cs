/*
 * Condition that becomes true after a named message arrives through Messenger. While enabled, it
 * listens either to the parameterless message or to the typed one, depending on IgnoreValue. The
 * handler sets a flag that OnCheck consumes, so several messages arriving between two checks count
 * as one.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using Jalrivia.Shared.EventSystem;
using System;

namespace NodeCanvas.Tasks.Conditions
{
    public class CheckMessageConditional<T> : ConditionTask where T : class
    {
        public string MessageName = string.Empty;

        public T MessageValue;
        public bool IgnoreValue;

        private bool messageReceived;

        /// <summary>
        /// Register Message listener
        /// </summary>
        protected override void OnEnable()
        {
            base.OnEnable();
            // IgnoreValue should stay the same between enable and disable, because OnDisable uses
            // it to choose which listener to remove.
            if (IgnoreValue)
            {
                Messenger.AddListener(MessageName, OnMessageReceived);
            }
            else
            {
                Messenger.AddListener<T>(MessageName, OnMessageReceived);
            }
        }

        /// <summary>
        /// unregister Message listener
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            if (IgnoreValue)
            {
                Messenger.RemoveListener(MessageName, OnMessageReceived);
            }
            else
            {
                Messenger.RemoveListener<T>(MessageName, OnMessageReceived);
            }
        }

        /// <summary>
        /// Check event
        /// </summary>
        /// <returns></returns>
        protected override bool OnCheck()
        {
            // With no message received since the last successful check, the condition fails.
            if (!this.messageReceived)
            {
                return false;
            }

            // Clearing the flag here makes the condition true for one check only, until another
            // message sets it again.
            this.messageReceived = false;
            return true;
        }

        /// <summary>
        /// register recieved message flag
        /// </summary>
        private void OnMessageReceived()
        {
            this.messageReceived = true;
        }

        private void OnMessageReceived(T value)
        {
            // A value that does not equal MessageValue leaves the flag as it is, so an earlier
            // match still counts.
            if (value.Equals(MessageValue))
            {
                this.messageReceived = value.Equals(MessageValue);
            }
        }
    }
}
