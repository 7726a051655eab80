/*
 * Collection<T> sends each public edit through the four protected overrides below, so overriding
 * them catches every change. Each one calls the base method first and raises the event afterwards,
 * so handlers already see the changed list.
 */
using System;
using System.Collections.ObjectModel;

namespace GalsaNia.Core.Helper
{
    /// <summary>
    /// A list that raises OnChanged after every edit: add, insert, remove, clear and set by index.
    /// </summary>
    /// <typeparam name="T">Type of the items.</typeparam>
    public class OberservableList<T> : Collection<T>
    {
        /// <summary>
        /// A backing delegate with explicit add and remove accessors, so RaiseChanged can read and
        /// invoke it.
        /// </summary>
        private EventHandler OnChangedInvoker;

        public event EventHandler OnChanged
        {
            add { OnChangedInvoker += value; }
            remove { OnChangedInvoker -= value; }
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            RaiseChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            RaiseChanged();
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            RaiseChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            RaiseChanged();
        }

        /// <summary>
        /// With no subscribers the delegate is null and nothing is raised. Clearing an already
        /// empty list still raises the event, because ClearItems does not check the count.
        /// </summary>
        private void RaiseChanged()
        {
            if (OnChangedInvoker != null)
                OnChangedInvoker(this, EventArgs.Empty);
        }
    }
}
