using System;

namespace GalsaNia.Core.DataBinding
{
    /// <summary>
    /// A value that tells its observers when it changes.
    /// </summary>
    public interface IObservable
    {
        object GetValue();
        void SetValue(object value);
        event Action ValueChanged;
    }
}
