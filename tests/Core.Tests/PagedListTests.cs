/*
 * Checks PagedList's paging over twelve integers in pages of five: page count, item counts,
 * clamping of page indices, wrap-around in endless mode, the OnSubsetChanged event on edits, and
 * moving the selection when items or page size shrink its page away. Each test builds a fresh list
 * through Twelve, so no test shares a list with another.
 */
using System.Linq;
using GalsaNia.Core.Helper;
using Xunit;

namespace GalsaNia.Core.Tests
{
    public class PagedListTests
    {
        private static PagedList<int> Twelve()
        {
            // Twelve items at five per page give pages 0-4, 5-9 and 10-11, the shape every test
            // below relies on.
            return new PagedList<int>(5, Enumerable.Range(0, 12));
        }

        [Fact]
        public void PagesAndTheItemCountOfTheLastPage()
        {
            var list = Twelve();

            list.SelectPage(2);

            Assert.Equal(3, list.PageCount);
            // A freshly built list has page 0 selected, so it reports a full page of five, unlike
            // the last page with two.
            Assert.Equal(5, new PagedList<int>(5, Enumerable.Range(0, 12)).PageItemCount);
            Assert.Equal(2, list.PageItemCount);
            Assert.Equal(new[] { 10, 11 }, list.Subset);
            Assert.Equal(new[] { 5, 6, 7, 8, 9 }, list.GetPageSubset(1));
            // Without endless mode the last page has no next page.
            Assert.False(list.HasNextPage);
        }

        [Fact]
        public void PageIndicesAreClamped()
        {
            var list = Twelve();

            // Out-of-range indices snap to the nearest page instead of throwing: 10 becomes 2 and
            // -3 becomes 0, and GetPageSubset clamps 7 to 2 the same way.
            list.SelectPage(10);
            Assert.Equal(2, list.SelectedPageIndex);
            list.SelectPage(-3);
            Assert.Equal(0, list.SelectedPageIndex);
            Assert.Equal(new[] { 10, 11 }, list.GetPageSubset(7));
        }

        [Fact]
        public void EndlessListWrapsAround()
        {
            var list = Twelve();
            list.isEndlessList = true;

            // From page 0, going back wraps to the last page 2, and going forward from 2 wraps to
            // 0; GetPageSubset wraps too, so -1 maps to 2 and 4 maps to 1.
            list.PreviousPage();
            Assert.Equal(2, list.SelectedPageIndex);
            list.NextPage();
            Assert.Equal(0, list.SelectedPageIndex);
            Assert.Equal(new[] { 10, 11 }, list.GetPageSubset(-1));
            Assert.Equal(new[] { 5, 6, 7, 8, 9 }, list.GetPageSubset(4));

            // An empty endless list has no pages, yet PreviousPage on it does not fail, and the
            // first added item shows on page 0.
            var empty = new PagedList<int>(5) { isEndlessList = true };
            empty.PreviousPage();
            empty.Add(1);
            Assert.Equal(0, empty.SelectedPageIndex);
            Assert.Equal(new[] { 1 }, empty.Subset);
        }

        [Fact]
        public void EditingTheListRaisesOnSubsetChanged()
        {
            var list = Twelve();
            list.SelectPage(2);
            int changes = 0;
            list.OnSubsetChanged += (sender, e) => changes++;

            // Each of the four edits raises the event once while page 2 stays selected: 12 items
            // become 13, then 12, 12 and 13, so page 2 holds indices 10-12, three items.
            list.Add(12);
            list.RemoveAt(0);
            list[0] = 100;
            list.Insert(0, 99);

            Assert.Equal(4, changes);
            Assert.Equal(3, list.PageItemCount);
            // Clear counts as one more change.
            list.Clear();
            Assert.Equal(5, changes);
        }

        [Fact]
        public void ASelectedPageThatNoLongerExistsMovesToTheLastPage()
        {
            var list = Twelve();
            list.SelectPage(2);

            // Removing both items of page 2 leaves ten items, two full pages, so the selection
            // falls back to page 1.
            list.RemoveAt(11);
            list.RemoveAt(10);
            Assert.Equal(1, list.SelectedPageIndex);
            Assert.Equal(5, list.PageItemCount);

            // Ten per page puts all ten items on one page, so index 1 no longer exists and the
            // selection moves to 0.
            list.ItemsPerPage = 10;
            Assert.Equal(0, list.SelectedPageIndex);
            Assert.Equal(10, list.PageItemCount);
        }
    }
}
