using System;
namespace Jalrivia.Shared.Utilities
{
    /*!
     * \brief Encapsulates a value type with a getter and setter that execute callback when the value changes.
     */
    public class ObservableValue<T>
    {
        protected Action<T> onChange;
        protected Action<ObservableValue<T>> onChangeWithSender;
        private T _value;
    
        public ObservableValue(T self)
        {
            // Assigning through Value runs no callbacks here, because none can be connected yet.
            this.Value = self;
        }

        public ObservableValue() {}
    
        public void Connect(Action<T> a_newAction, bool callWithInitialValue = false)
        {
            onChange += a_newAction;
        
            if (callWithInitialValue)
            {
                a_newAction(Value);
            }
        }

        public void Disconnect(Action<T> a_newAction)
        {
            onChange -= a_newAction;
        }
    
        public void Connect(Action<ObservableValue<T>> a_newAction, bool callWithInitialValue = false)
        {
            onChangeWithSender += a_newAction;
        
            if (callWithInitialValue)
            {
                // The initial call reaches only the new listener.
                a_newAction(this);
            }
        }
    
        public void Disconnect(Action<ObservableValue<T>> a_newAction)
        {
            onChangeWithSender -= a_newAction;
        }
    
    
        public virtual T Value
        {
            get 
            { 
                return _value; 
            }
            set
            {
                // Every assignment notifies, even when the new value equals the old one.
                // Plain-value listeners run before sender listeners.
                _value = value;
            
                if (onChange != null)
                {
                    onChange(_value);
                }
            
                if (onChangeWithSender != null)
                {
                    onChangeWithSender(this);
                }
            }
        }
    }

    /*!
     * \brief Reference value type.
     * Use this instead of ObservableValue<T> if you want to allow inheritance with conversion.
     * Example:
     *
     * public class TargetVal : RefValue<BaseVal> { }
     *
     * public class TargetUIVariant : UIVariantBase<TargetVal> { }
     *
     * public partial class BaseUIVariant : TargetUIVariant { }
     */
    public class ReferenceValue<T>
    {
        /// <summary>
        /// Plain holder: assignments run no callbacks.
        /// </summary>
        public T Value { get; set; }

        public ReferenceValue(T self)
        {
            this.Value = self;
        }

        public ReferenceValue() {}
    }
}
