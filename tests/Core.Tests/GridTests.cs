/*
 * Checks the grid types: CellSet building, bounds, overlap and contact tests, bordering and
 * closest cells, merging, barycenter, translating, flipping, serialization, conversion to an
 * Array2D and largest rectangles. It also covers Array2D with an offset origin, the cell cache,
 * and TileChunk's split of a shape into inner, rim and spot cells. AssertCells sorts both sides by
 * X and then by Y, so set comparisons ignore enumeration order.
 */
using System.IO;
using System.Linq;
using GalsaNia.Core.Game;
using Xunit;

namespace GalsaNia.Core.Tests
{
    public class GridTests
    {
        private static Cell C(int x, int y)
        {
            return Cell.GetCell(x, y);
        }

        private static CellSet Set(params Cell[] cells)
        {
            return CellSet.FromCells(cells);
        }

        /// <summary>
        /// A 4x4 square without its 2x2 top right quarter.
        /// </summary>
        private static CellSet LShape()
        {
            var shape = new CellSet(0, 0, 4, 4);
            // Removing the 2x2 at (2,0) leaves columns 0 and 1 whole and columns 2 and 3 only on
            // rows 2 and 3, twelve cells in all.
            shape.Remove(2, 0, 2, 2);
            return shape;
        }

        private static void AssertCells(CellSet expected, CellSet actual)
        {
            Assert.Equal(expected.OrderBy(each => each.X).ThenBy(each => each.Y), actual.OrderBy(each => each.X).ThenBy(each => each.Y));
        }

        [Fact]
        public void AddAndRemoveRectanglesKeepBoundsAndContains()
        {
            var set = new CellSet(1, 2, 3, 2);
            Assert.Equal(6, set.Count);
            // The set starts as x 1..3 by y 2..3, six cells. Dropping column 3 leaves four, and
            // adding (0,0) makes five, with bounds from (0,0) to (2,3): width 3, height 4.
            set.Remove(3, 2, 1, 2);
            set.Add(C(0, 0));

            Assert.Equal(5, set.Count);
            Assert.Equal(new[] { 0, 0, 3, 4 }, new[] { set.Bounds.X, set.Bounds.Y, set.Bounds.Width, set.Bounds.Height });
            Assert.True(set.Contains(C(2, 3)));
            Assert.False(set.Contains(C(3, 3)));
            // (1,0) lies inside the bounds but was never added, so Contains answers from the cells
            // rather than the bounds.
            Assert.False(set.Contains(C(1, 0)));
            Assert.Equal(0, new CellSet().Bounds.Width);
        }

        [Fact]
        public void IntersectsAndContainsOfSets()
        {
            var square = new CellSet(0, 0, 3, 3);

            Assert.True(square.Intersects(new CellSet(2, 2, 2, 2)));
            Assert.False(square.Intersects(new CellSet(3, 0, 1, 3)));
            Assert.False(LShape().Intersects(new CellSet(2, 0, 2, 2)));
            Assert.True(square.Contains(new CellSet(1, 1, 2, 2)));
            Assert.False(square.Contains(new CellSet(2, 2, 2, 1)));
            Assert.False(LShape().Contains(new CellSet(1, 1, 2, 2)));
            Assert.True(square.Contains(new CellSet()));
        }

        [Fact]
        public void HasContactOrIntersectsForOverlapEdgeCornerAndApart()
        {
            var square = new CellSet(0, 0, 2, 2);

            Assert.True(square.HasContactOrIntersects(new CellSet(1, 1, 2, 2)));
            Assert.True(square.HasContactOrIntersects(new CellSet(2, 1, 1, 3)));
            Assert.True(square.HasContactOrIntersects(new CellSet(0, -1, 1, 1)));
            Assert.False(square.HasContactOrIntersects(new CellSet(2, 2, 1, 1)));
            Assert.False(square.HasContactOrIntersects(new CellSet(-1, -1, 1, 1)));
            Assert.False(square.HasContactOrIntersects(new CellSet(5, 0, 1, 1)));
            // (3,0) lies in the L's notch, and its edge neighbours (2,0) and (3,1) are notch cells
            // too, so there is no contact. (2,1), by contrast, touches (1,1) along an edge.
            Assert.False(LShape().HasContactOrIntersects(Set(C(3, 0))));
            Assert.True(LShape().HasContactOrIntersects(Set(C(2, 1))));
        }

        [Fact]
        public void BorderingClosestMergeAndBarycenter()
        {
            var set = Set(C(0, 0), C(4, 0));

            // The two cells are far apart, so the four edge neighbours of each give eight
            // bordering cells; diagonal cells are not included.
            AssertCells(Set(C(-1, 0), C(1, 0), C(0, -1), C(0, 1), C(3, 0), C(5, 0), C(4, -1), C(4, 1)), set.GetBorderingCells());
            Assert.Same(C(4, 0), set.GetClosest(C(3, 1)));
            Assert.Same(C(0, 0), set.GetClosest(1.2f, 0.5f));

            // (4,0) is already present, so the merge adds only (2,0). That gives three cells whose
            // mean is (2,0).
            set.Merge(Set(C(2, 0), C(4, 0)));
            float x, y;
            set.CalcBarycenter(out x, out y);

            Assert.Equal(3, set.Count);
            Assert.Equal(2f, x);
            Assert.Equal(0f, y);
        }

        [Fact]
        public void TranslatedAndFlippedLeaveTheOriginal()
        {
            var set = Set(C(1, 2), C(1, 3));

            AssertCells(Set(C(4, 1), C(4, 2)), set.Translated(3, -1));
            // Flipping swaps X and Y, turning (1,2) into (2,1) and (1,3) into (3,1). Both results
            // are new sets, and the original keeps its cells.
            AssertCells(Set(C(2, 1), C(3, 1)), set.Flipped());
            AssertCells(Set(C(1, 2), C(1, 3)), set);
            Assert.Equal(1, set.Flipped().Bounds.Y);
        }

        [Fact]
        public void SerializeThenDeserializeGivesTheSameCells()
        {
            var set = Set(C(-3, 7), C(100, -2), C(0, 0));
            var stream = new MemoryStream();
            set.Serialize(new BinaryWriter(stream));
            stream.Position = 0;

            var copy = new CellSet(5, 5, 1, 1);
            copy.Deserialize(new BinaryReader(stream));

            AssertCells(set, copy);
            Assert.Equal(-3, copy.Bounds.X);
        }

        [Fact]
        public void ToArrayMarksTheCellsOverTheBounds()
        {
            var array = Set(C(2, 3), C(4, 4)).ToArray("x");

            // Right and bottom are inclusive: the cells (2,3) and (4,4) give a 3 by 2 area.
            Assert.Equal(new[] { 2, 3, 4, 4 }, new[] { array.left, array.top, array.right, array.bottom });
            Assert.Equal("x", array.get(2, 3));
            Assert.Equal("x", array.get(4, 4));
            Assert.Null(array.get(3, 3));
        }

        [Fact]
        public void LargestRectanglesOfAnLShapeCoverIt()
        {
            var rectangles = LShape().GetLargestRectangles().ToArray();

            // The only rectangles of area 8 inside the L are the 2x4 left strip and the 4x2 bottom
            // strip. They overlap on the lower left quarter and together cover the shape.
            Assert.Equal(new[] { 8, 8 }, rectangles.Select(each => each.Width * each.Height));
            AssertCells(LShape(), CellSet.FromCells(rectangles.SelectMany(each => new CellSet(each.X, each.Y, each.Width, each.Height))));
        }

        [Fact]
        public void Array2DWithOffsets()
        {
            var array = new Array2D<int>(3, 2, -1, 5);
            array.set(-1, 5, 7);
            array.set(1, 6, 3);

            Assert.Equal(7, array.get(-1, 5));
            Assert.Equal(7, array.localGet(0, 0));
            Assert.Equal(9, array.get(2, 5, 9));
            // The third argument comes back for (2,5) and for (0,5) alike; neither cell was set.
            Assert.Equal(9, array.get(0, 5, 9));

            var clipped = array.clipped(0, 5, 3, 2);
            Assert.Equal(3, clipped.get(1, 6));
            Assert.Equal(0, clipped.get(-1, 5));

            var clone = array.clone();
            clone.set(-1, 5, 1);
            array.replace(0, 4);
            Assert.Equal(4, array.get(0, 6));
            // The clone keeps its own storage: replace and fill on the source leave the clone at 0
            // and 1, and the clone's own set does not reach the source.
            Assert.Equal(0, clone.get(0, 6));
            Assert.Equal(7, array.get(-1, 5));
            array.fill(2);
            Assert.Equal(2, array.get(1, 6));
            Assert.Equal(1, clone.get(-1, 5));

            var names = new Array2D<string>(2, 1);
            names.set(1, 0, "a");
            names.replace("a", "b");
            Assert.Equal("b", names.get(1, 0));
        }

        [Fact]
        public void CellsAreCachedAndTranslate()
        {
            // GetCell hands back one cached instance per coordinate pair, and Translated and
            // Flipped return those same instances, so Same holds.
            Assert.Same(C(3, -4), C(3, -4));
            Assert.Same(C(5, -2), C(3, -4).Translated(C(2, 2)));
            Assert.Same(C(-4, 3), C(3, -4).Flipped());
            Assert.Equal(5.0, C(0, 0).Distance(C(3, -4)));
            Assert.Equal(32767, C(32767, 0).X);
            Assert.Equal(-1, C(-1, 0).X);
            Assert.Equal(-1, C(0, -1).Y);
            Assert.Equal(32767, C(0, 32767).Y);
        }

        [Fact]
        public void TileChunkOfASquare()
        {
            var chunk = TileChunk.buildFromSet(new CellSet(10, 20, 3, 3));

            AssertCells(Set(C(11, 21)), chunk.getInnerCells());
            Assert.Equal(8, chunk.getRimCells().Count);
            Assert.False(chunk.getRimCells().Contains(C(11, 21)));
            // Without corners, the spots are the three outside cells along each side, twelve in
            // all, so the diagonal (9,19) is out. With corners, the four diagonals join for
            // sixteen.
            var spots = chunk.getSpotCells(false);
            Assert.Equal(12, spots.Count);
            Assert.True(spots.Contains(C(9, 21)));
            Assert.False(spots.Contains(C(9, 19)));
            Assert.Equal(16, chunk.getSpotCells(true).Count);
        }

        [Fact]
        public void TileChunkOfAnLShapeAndItsClone()
        {
            var chunk = TileChunk.buildFromSet(LShape());

            // (1,2) is inner even though its diagonal neighbour (2,1) is missing, so only edge
            // neighbours decide. (1,1) and (2,2) each lack (2,1), which leaves eleven rim cells.
            AssertCells(Set(C(1, 2)), chunk.getInnerCells());
            Assert.Equal(11, chunk.getRimCells().Count);
            var spots = chunk.getSpotCells(false);
            // (2,1) touches the shape along an edge and is a spot. (4,1) touches only the corner
            // of (3,2) and counts only when corners are asked for.
            Assert.True(spots.Contains(C(2, 1)));
            Assert.False(spots.Contains(C(4, 1)));
            Assert.True(chunk.getSpotCells(true).Contains(C(4, 1)));

            TileChunk clone = chunk.clone();
            // Setting (3,0) on the clone leaves the source unchanged and makes (3,0) a rim cell of
            // the clone.
            clone.set(3, 0, true);
            Assert.False(chunk.get(3, 0));
            Assert.True(clone.get(3, 0));
            Assert.True(clone.getRimCells().Contains(C(3, 0)));
        }
    }
}
