/*
 * Keeps a list split into pages of ItemsPerPage items, tracks the selected page, and hands out
 * that page's items lazily. List edits (through OnChanged), page changes and page-size changes all
 * recompute PageItemCount and raise OnSubsetChanged. PageCount is derived from Count and
 * ItemsPerPage on every read. Out-of-range page indices are clamped to the first or last page, or
 * wrapped when isEndlessList is set. The non-generic IPagedList members throw, so callers must use
 * the generic ones.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using GalsaNia.Core.Game;
using System.Linq;

namespace GalsaNia.Core.Helper
{
    public class PagedList<T> : OberservableList<T>, IPagedList
    {
        public PagedList() : this(5, null) { }
        public PagedList(int itemsPerPage) : this(itemsPerPage, null) { }
        public PagedList(int itemsPerPage, IEnumerable<T> initialData)
        {
            // Writes the field directly so that the setter's clamping, which reads PageCount, does
            // not run before ItemsPerPage has a value.
            _selectedPageIndex = 0;
            // Goes through the setter, so a value of zero or less becomes 1.
            ItemsPerPage = itemsPerPage;

            if (initialData != null)
                foreach (var item in initialData)
                    Add(item);
            rebuildSubset();

            // Subscribes only after the initial items have been added and the page data built for
            // them, so from here on every edit of the list refreshes the page data.
            OnChanged += OnListChanged;
        }

        #region IPageable Members

        /// <summary>
        /// All three go through the SelectedPageIndex setter, so stepping past either end is
        /// clamped, or wrapped when isEndlessList is set.
        /// </summary>
        public void NextPage() { SelectedPageIndex++; }
        public void PreviousPage() { SelectedPageIndex--; }
        public void SelectPage(int index) { SelectedPageIndex = index; }
        /// <summary>
        /// Neither property looks at isEndlessList. On the last page HasNextPage is false even in
        /// endless mode, where NextPage would wrap to page 0.
        /// </summary>
        public bool HasNextPage { get { return SelectedPageIndex + 1 < PageCount; } }
        public bool HasPreviousPage { get { return SelectedPageIndex > 0; } }

        /// <summary>
        /// Endlesslists allow for unlimited paging and roundtrips: if you alreacy reached the last page, you will hop to the first one.
        /// Once enabled, both negative as well as page numbers higher than the maximum are allowed - the class will use modular arithmetics to wrap around. 
        /// The Exception is -1 as indicator for the precise last page. So if 34 pages are available, select -1 to set it to page 34.
        /// if it is not set, setting negative indices and indices exceeding the pagenumber will lead to selecting the first/last site.
        /// </summary>
        public bool isEndlessList { get; set; }


        #region EventHandler subscribers

        void OnListChanged(object sender, EventArgs e) { rebuildSubset(); }
        #endregion Events
        #region event rebuild Subset

        /// <summary>
        /// The item count for the selected page is the full page size, minus any overshoot past the
        /// end of the list. For example, with 12 items, 5 per page and page 2: 15 &gt; 12, so 5 - 3
        /// = 2. On an empty list the result is 0. A selected page that no longer exists, after
        /// items were removed or the page size grew, moves to the last page first.
        /// </summary>
        void rebuildSubset()
        {
            if (_selectedPageIndex > Math.Max(PageCount - 1, 0)) _selectedPageIndex = Math.Max(PageCount - 1, 0);
            // can not select more Items than Available
            PageItemCount = (SelectedPageIndex + 1) * ItemsPerPage > Count ? ItemsPerPage - ((SelectedPageIndex + 1) * ItemsPerPage - Count) : ItemsPerPage;

            if (OnSubsetChangedInvoker != null)
                OnSubsetChangedInvoker(this, EventArgs.Empty);
        }
        #endregion event rebuild Subset


        #region GetSubsetFunctions

        /// <summary>
        /// gibt das Subset für die aktuell ausgewählte Seite zurück.
        /// </summary>
        /// <returns></returns>
        IEnumerable<T> GetSubset()
        {
            // Runs lazily: the page and Count are read when the sequence is enumerated, not when
            // Subset is read. For example, page 2 with 5 per page yields indices 10 to 14,
            // stopping at Count.
            int listIndex = SelectedPageIndex * ItemsPerPage;

            while (listIndex < Count && (listIndex - (SelectedPageIndex * ItemsPerPage) < ItemsPerPage))
                yield return this[listIndex++];
        }

        /// <summary>
        /// gibt das Subset für den übergebenen Seitenindex zurück
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        IEnumerable<T> GetSubsetForPage(int index)
        {
            // Does no range check of its own; GetPageSubset normalizes the index before calling
            // it.
            int listIndex = index * ItemsPerPage;

            while (listIndex < Count && (listIndex - (index * ItemsPerPage) < ItemsPerPage))
                yield return this[listIndex++];

        }
        #endregion

        #endregion IPageable Members



        #region PagedList Members
        /// <summary>
        /// Dieser Event wird aufgerufen, wenn sich das Subset der anzuzeigenden Elemente ändert.
        /// </summary>
        public event EventHandler OnSubsetChanged
        {
            add { OnSubsetChangedInvoker += value; }
            remove { OnSubsetChangedInvoker -= value; }
        }
        public IEnumerable<T> Subset { get { return GetSubset(); } }

        public IEnumerable<T> GetPageSubset(int index)
        {
            // An empty list returns an empty page, which also keeps the modulo below from dividing
            // by zero.
            if (PageCount == 0)
                return new List<T>();
            if (isEndlessList)
            {
                // Negative indices count back from the end. With 4 pages, -1 gives 4 - 1 = 3. An
                // index of -4 gives 4, which the next line maps to 0.
                if (index < 0) index = PageCount - Math.Abs(index) % PageCount;
                // Higher indices wrap around, so with 4 pages, 9 gives 1.
                if (index > PageCount - 1 && PageCount != 0) index = index % PageCount;
            }
            else
            {
                // Without wrapping, indices are clamped to the first and last page.
                if (index < 0) index = 0;
                if (index > PageCount - 1) index = PageCount - 1;
            }
            return GetSubsetForPage(index);
        }

        private int _selectedPageIndex;
        /// <summary>
        /// Gets or sets the selected index of the current page.
        /// </summary>
        public int SelectedPageIndex
        {
            get { return _selectedPageIndex; }
            set
            {
                int oldvalue = _selectedPageIndex;
                if (isEndlessList)
                {
                    // Unlike GetPageSubset, this does not use modulo: any negative value selects
                    // the last page (page 0 when the list is empty) and any value past the end
                    // selects page 0. With 4 pages, SelectPage(10) gives 0, not 2.
                    if (value < 0) value = Math.Max(PageCount - 1, 0);
                    if (value > PageCount - 1) value = 0;
                }
                else
                {
                    if (value < 0) value = 0;
                    // Math.Max keeps the index at 0 when the list is empty and PageCount - 1 is
                    // -1.
                    if (value > PageCount - 1) value = Math.Max(PageCount - 1, 0);
                }
                // Selecting the page that is already selected raises no event.
                if (value != oldvalue)
                {
                    _selectedPageIndex = value;
                    rebuildSubset();
                }
            }
        }

        /// <summary>
        /// wieviele Elemente sollen auf einer Seite darstellt werden
        /// Bei Änderung wird die Pagecount neu berechnet.
        /// </summary>
        public int ItemsPerPage
        {
            get { return _itemsPerPage; }
            set
            {
                if (value <= 0) value = 1;
                // Setting the same size again does not rebuild the page data or raise the event.
                if (value == _itemsPerPage) return;
                _itemsPerPage = value;

                rebuildSubset();
            }
        }

        /// <summary>
        /// The explicit non-generic Subset always throws.
        /// </summary>
        IEnumerable IPagedList.Subset
        {
            get { throw new NotImplementedException("Use Subset<T>() Instead."); }
        }

        /// <summary>
        /// Written by rebuildSubset. The setter is public, so outside code can overwrite it until
        /// the next rebuild.
        /// </summary>
        public int PageItemCount { get; set; }

        public IEnumerable PageSubset(int index) { throw new NotImplementedException("Use PageSubset<T>(int index) Instead."); }
        #endregion PagedCollection Members


        /// <summary>
        /// gets the amount of  pages, needed to show all Items given the current selection of items to show per page
        /// </summary>
        /// <value>
        /// (int) amount of pages needed to list every element
        /// </value>
        public int PageCount { get { return (int)Math.Ceiling(Count / (double)ItemsPerPage); } }

        #region Private stuff.
        /// <summary>
        /// Backing delegate for OnSubsetChanged; rebuildSubset invokes it only when it has
        /// subscribers.
        /// </summary>
        private EventHandler OnSubsetChangedInvoker;
        private int _itemsPerPage;
        #endregion Private stuff.
    }
}
