/*
 * Interface for paging through a collection: Subset gives the selected page's items and PageSubset
 * any page's by index, while the navigation members move the selection, guarded by HasNextPage and
 * HasPreviousPage.
 */
using System;
using System.Collections;

namespace GalsaNia.Core.Helper
{
    /// <summary>
    /// A list split into pages, with one selected page.
    /// </summary>
    public interface IPagedList
    {
        IEnumerable Subset { get; }
        IEnumerable PageSubset(int index);

        void NextPage();
        void PreviousPage();
        void SelectPage(int index);
        bool HasNextPage { get; }
        bool HasPreviousPage { get; }
        bool isEndlessList { get; set; }
        event EventHandler OnSubsetChanged;
        int SelectedPageIndex { get; set; }
        int ItemsPerPage { get; set; }
        int PageItemCount { get; set; }
        int PageCount { get; }
    }
}
