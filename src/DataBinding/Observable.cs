using System;
namespace GalsaNia.Core.DataBinding
{
    /// <summary>
    /// Simple observable object implementation. When the Value has changed a Event is raised to notice observers.
    /// </summary>
    /// <typeparam name="T">Type of the observable value.</typeparam>
    public class Observable<T> : IObservable
    {
        private T value;
        private Action ValueChangedInvoker;
        private bool isSetting = false;

        public Observable(T initialValue)
        {
            this.value = initialValue;
        }

        /// <summary>
        /// The observable value. Raise a event when the value has changed 
        /// </summary>
        public T Value
        {
            get
            {
				return value;
            }
            set
            {
                if (isSetting == true)
                {
                    return;
                }
                isSetting = true;
                this.value = value;
                if (ValueChangedInvoker != null)
                    ValueChangedInvoker();
                isSetting = false;
            }
        }

        /// <summary>
        /// Implicit cast of the observable.
        /// </summary>
        /// <param name="observable">Observable variable</param>
        /// <returns>Returns with the value</returns>
		public static implicit operator T(Observable<T> observable)
		{
			return observable.Value;
		}

        /// <summary>
        /// Get the observable value
        /// </summary>
        public object GetValue()
        {
            return Value;
        }

        /// <summary>
        /// Set the observable value
        /// </summary>
        /// <param name="value"></param>
        public void SetValue(object value)
        {
            Value = (T)value;
        }

        public event Action ValueChanged
        {
            add
            {
                ValueChangedInvoker += value;
            }

            remove
            {
                ValueChangedInvoker -= value;
            }
        }
    }
}
