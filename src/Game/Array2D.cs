using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GalsaNia.Core.Game
{
	/// <summary>
	/// Generic Array 2D implementation. A 2D array is a linear array where the cells are retrieved
	/// using some offset from the x and y axes.
	/// </summary>
	/// <typeparam name="T">Type stored in the array.</typeparam>
	public class Array2D<T>
	{
		#region protected members

		protected int _offsetX = 0;
		protected int _offsetY = 0;
		
		protected int _sizeX = 0;
		protected int _sizeY = 0;
		
		protected T[] _array = null;

		#endregion

		#region Ctor

		/// <summary>
		/// Create an empty array at specified size and position. Note that the _array is
		/// built so that the offsets grab the edges of the grid. For instance, for our map, 0
		/// and width-1 are the first and last valid X values respectively, so the offsetX is
		/// -left (-0) which pushes 0,0 to that point. 
		/// </summary>
		/// <param name="width">X size of the array.</param>
		/// <param name="height">Y size of the array.</param>
		/// <param name="left">Left offset of the array.</param>
		/// <param name="top">Top offset of the array.</param>
		public Array2D( int width = 0, int height = 0, int left = 0, int top = 0 )
		{
			_sizeX = width;
			_sizeY = height;
			_array = new T[width * height];
			_offsetX = -left;
			_offsetY = -top;
		}

		#endregion

		#region Public Methods (and Properties)

		/// <summary>
		/// Get the top coordinate of the 2D array.
		/// </summary>
		public int top
		{
			get { return -_offsetY; }
		}

		/// <summary>
		/// Get the left coordinate of the 2D array.
		/// </summary>
		public int left
		{
			get { return -_offsetX; }
		}

		/// <summary>
		/// Get the right coordinate of the 2D array.
		/// </summary>
		public int right
		{
			get
			{
				return _sizeX - _offsetX - 1;
			}
		}

		/// <summary>
		/// Get the bottom coordinate of the 2D array.
		/// </summary>
		public int bottom
		{
			get
			{
				return _sizeY - _offsetY - 1;
			}
		}

		/// <summary>
		/// Get the width of the 2D array.
		/// </summary>
		public int width
		{
			get { return _sizeX; }
		}

		/// <summary>
		/// Get the height of the 2D array.
		/// </summary>
		public int height
		{
			get { return _sizeY; }
		}

		/// <summary>
		/// Fill the array with the specified content.
		/// </summary>
		/// <param name="content">Content to fill with.</param>
		public void fill( T content )
		{
			for( int x = 0; x < _sizeX; ++x )
			{
				for( int y = 0; y < _sizeY; ++y )
					_array[x + _sizeX * y] = content;
			}
		}

		/// <summary>
		/// Replace any occurrences of a piece of content in the array
		/// with new content.
		/// </summary>
		/// <param name="before">Content to replace.</param>
		/// <param name="after">Content to replace with.</param>
		public void replace( T before, T after )
		{
			for( int x = 0; x < _sizeX; ++x )
			{
				for( int y = 0; y < _sizeY; ++y )
					if( EqualityComparer<T>.Default.Equals( _array[x + _sizeX * y], before ) )
						_array[x + _sizeX * y] = after;
			}
		}

		/// <summary>
		/// Clear the array, effectively resetting it to all default content.
		/// </summary>
		public void clear()
		{
			_array = new T[width * height];
		}

		/// <summary>
		/// Clone the array.
		/// </summary>
		/// <returns>A copy of the array.</returns>
		public Array2D<T> clone()
		{
			return new Array2D<T>(width, height, -_offsetX, -_offsetY)
			{
				_array = (T[])_array.Clone()
			};
		}

		/// <summary>
		/// Clip the array to the specified size and position. Useful when working with smaller sections of maps.
		/// </summary>
		/// <param name="x">X start position.</param>
		/// <param name="y">Y start position.</param>
		/// <param name="width">Width of result.</param>
		/// <param name="height">Height of result.</param>
		/// <returns>New clipped array.</returns>
		public Array2D<T> clipped( int x, int y, int width, int height )
		{
			Array2D<T> result = new Array2D<T>( width, height, x, y );
			
			int ex = x + width;
			int ey = y + height;
			
			x = Math.Max( x + _offsetX, 0 ) - _offsetX;
			y = Math.Max( y + _offsetY, 0 ) - _offsetY;
			
			ex = Math.Min( ex + _offsetX, _sizeX ) - _offsetX;
			ey = Math.Min( ey + _offsetY, _sizeY ) - _offsetY;
			
			for( int iy = y; iy < ey; ++iy )
			{
				int idy = result._sizeX * ( iy + result._offsetY );
				int sdy = _sizeX * (iy + _offsetY);
				for( int ix = x; ix < ex; ++ix )
				{
					int sx = ix + _offsetX;
					int dx = ix + result._offsetX;
				
					result._array[dx + idy] = _array[sx + sdy];
				}
			}
			return result;
		}

		/// <summary>
		/// Set a specific position in the array to content.
		/// </summary>
		/// <param name="x">X coordinate of position.</param>
		/// <param name="y">Y coordinate of position.</param>
		/// <param name="content">Content to set.</param>
		public void set( int x, int y, T content )
		{
			x += _offsetX;
			y += _offsetY;
			_array[x + _sizeX * y] = content;
		}

		/// <summary>
		/// Retrieve a specific position from the array.
		/// </summary>
		/// <param name="x">X coordinate of position.</param>
		/// <param name="y">Y coordinate of position.</param>
		/// <param name="def">Default content to return in the case of no content in the position.</param>
		public T get( int x, int y, T def = default( T ) )
		{
			T result = default(T);

			x += _offsetX;
			y += _offsetY;

			if( x >= 0 && x < _sizeX && y >= 0 && y < _sizeY )
				result = _array[x + _sizeX * y];
	
			return !EqualityComparer<T>.Default.Equals( result, default( T ) ) ? result : def;
		}

		/// <summary>
		/// Retrieve a specific position from the array without applying any offsets.
		/// </summary>
		/// <param name="x">X coordinate of position.</param>
		/// <param name="y">Y coordinate of position.</param>
		/// <param name="def">Default content to return in the case of no content in the position.</param>
		public T localGet( int x, int y, T def = default(T) )
		{
			T result = default(T);

			if( x >= 0 && x < _sizeX && y >= 0 && y < _sizeY )
				result = _array[x + _sizeX * y];

			return !EqualityComparer<T>.Default.Equals( result, default( T ) ) ? result : def;
		}

		/// <summary>
		/// Direct call to retrieve a specific position from the array. No checks or offsets applied.
		/// It's up to the user to make sure the call is valid or it may throw an exception.
		/// </summary>
		/// <param name="x">X coordinate of position.</param>
		/// <param name="y">Y coordinate of position.</param>
		public T directGet( int x, int y )
		{
			return _array[x + _sizeX * y];
		}

		#endregion
	}

	internal class IntArray2D : Array2D<int>
	{
		public int getInt( int x, int y )
		{
			x += _offsetX;
			y += _offsetY;
			if( x >= 0 && x < _sizeX && y >= 0 && y < _sizeY )
				return _array[x + _sizeX * y];
			return 0;
		}

		public int localGetInt( int x, int y )
		{
			if( x >= 0 && x < _sizeX && y >= 0 && y < _sizeY )
				return _array[x + _sizeX * y];
			return 0;
		}

		public int directGetInt( int x, int y )
		{
			return _array[x + _sizeX * y];
		}
	}

	/// <summary>
	/// A Cell as immutable and reusable 2d positioning object.
	/// New instances can be created using the static  function
	/// 	Cell.GetCell(x, y)
	/// The Cells are using a simple, continues local cache and
	/// are therefore reused.
	/// Please note that the operators, casts and conversion functions
	/// are trimmed for speed, not for comfort. Check the documentation
	/// for further reference Implementing IEquatable(Of Cell) has not
	/// been done in favor of speed and simple data management (assuming two
	/// identical Cells are the same object).
	/// </summary>
	public class Cell
	{
		//Cache for all vecs:
		private static readonly Dictionary<int, Cell> _cells;

		public static readonly Cell Empty;
		public readonly int X;
		public readonly int Y;

		static Cell()
		{
			_cells = new Dictionary<int, Cell>();

			Empty = GetCell(0, 0);
		}

		private Cell( int x, int y )
		{
			if( x > short.MaxValue )
				throw new ArgumentOutOfRangeException( "x" );
			if( y > short.MaxValue )
				throw new ArgumentOutOfRangeException( "y" );

			X = x;
			Y = y;
		}

		/// <summary>
		/// Computes the hash code for the current vec.
		/// </summary>
		/// <returns>Gets a hash code for the current vec.</returns>
		public override int GetHashCode()
		{
			return GetCoordHash( X, Y );
		}

		/// <summary>
		/// Computes the hashcode for the given coordinates.
		/// </summary>
		/// <param name="x">X coordinate.</param>
		/// <param name="y">Y coordinate.</param>
		/// <returns>Returns the hashcode.</returns>
		private static int GetCoordHash( int x, int y )
		{
			int sign = 0;

			if( ( x & int.MinValue ) != 0 )
				sign |= 0x1;

			sign <<= 1;

			if( ( y & int.MinValue ) != 0 )
				sign |= 0x1;

			x &= short.MaxValue;
			y &= short.MaxValue;

			return sign << 30 | x << 15 | y;
		}

		/// <summary>
		///  Creates a string representation of this Cell.
		/// </summary>
		/// <returns>A string of [X:Y]</returns>
		public override string ToString()
		{
			return string.Format( "[{0}:{1}]", X, Y );
		}

		/// <summary>
		/// Add the specified cell to this one. In essence this works like a translation
		/// on an x, y axis but without using the diagonal movement that translation normally takes.
		/// So, for instance, if we have a cell at (3,3) and add a cell at (-1,-1), the result would be the Cell
		/// at (2,2), which is the cell directly to the left and directly below the current location.
		/// </summary>
		/// <param name="otherCell">The Cell to add to this one.</param>
		/// <returns>The result Cell.</returns>
		public Cell Translated( Cell otherCell )
		{
			return GetCell( X + otherCell.X, Y + otherCell.Y );
		}

		/// <summary>
		/// Add the x and y to the current Cell and return the result. Addition here
		/// is applied independently between the two points where each one is added respectively.
		/// </summary>
		/// <param name="tx">Number to add to the current x coordinate.</param>
		/// <param name="ty">Number to add to the current y coordinate.</param>
		/// <returns>The result Cell.</returns>
		public Cell Translated( int tx, int ty )
		{
			return GetCell( X + tx, Y + ty );
		}

		/// <summary>
		/// Calculate the distance between this Cell and the specified Cell.
		/// </summary>
		/// <param name="v">The specified Cell</param>
		/// <returns>The distance as a double.</returns>
		public double Distance( Cell v )
		{
			return Distance( v.X, v.Y );
		}

		public double DistanceSqr( Cell cell )
		{
			return DistanceSqr(cell.X, cell.Y);
		}

		/// <summary>
		/// Calculate the distance is computed using pythagoras theorem a^2 + b^2 = c^2.
		/// To get the distance, a square root function is used, which is slow.
		/// </summary>
		public double Distance( double x, double y )
		{
			return Math.Sqrt( DistanceSqr( x, y ) );
		}

		/// <summary>
		/// Calculate the squared distance using pythagoras theorem a^2 + b^2 = c^2.
		/// </summary>
		private double DistanceSqr( double x, double y )
		{
			double xs = X - x;
			double ys = Y - y;

			//simple pythagoras theorem to calculate the distance.
			return xs * xs + ys * ys;
		}

		/// <summary>
		/// Get a (cached) Cell object from the specified coordinates.
		/// </summary>
		/// <param name="x">X coordinate</param>
		/// <param name="y">Y coordinate</param>
		/// <returns>An instance of Vec at the specified coordinate.</returns>
		public static Cell GetCell( int x, int y )
		{
			int hashcode = GetCoordHash( x, y );

			Cell result;
			if( !_cells.TryGetValue( hashcode, out result ) )
				_cells.Add( hashcode, result = new Cell( x, y ) );

			return result;
		}

		/// <summary>
		/// Get a copy of the cell where x and y are reversed.
		/// </summary>
		/// <returns>A new copy of this cell where x and y are reversed.</returns>
		public Cell Flipped()
		{
			return Cell.GetCell(Y, X);
		}
	}
    public class CellSet : IEnumerable<Cell>
    {
        private HashSet<Cell> _cells = new HashSet<Cell>();
        private Rectangle2D _bounds;

        /// <summary>
        /// Initializes a new CellSet with no cells.
        /// </summary>
        /// <param name="x">If width and height both > 0, defines the (left) boundary of a rectangle of cells to add. Otherwise not used.</param>
        /// <param name="y">If width and height both > 0, defines the (top) boundary of a rectangle of cells to add. Otherwise not used.</param>
        /// <param name="width">If height and width both > 0, defines  the width of a rectangle of cells to add. Otherwise not used.</param>
        /// <param name="height">If height and width both > 0, defines  the height of a rectangle of cells to add. Otherwise not used.</param>
        public CellSet(int x = 0, int y = 0, int width = 0, int height = 0)
        {
            Add(x, y, width, height);
        }

        /// <summary>
        /// Returns the minimum bounding rectangle for the current set of cells.
        /// </summary>
        public Rectangle2D Bounds
        {
            get
            {
                if (_bounds == null)
                    CalculateBounds();

                return _bounds;
            }
        }

        /// <summary>
        /// Calculate the minimum bounding rectangle for the current set of cells.
        /// </summary>
        private void CalculateBounds()
        {
            // Special case for empty cellset
            if (_cells.Count == 0)
            {
                _bounds = new Rectangle2D(0, 0, 0, 0);
                return;
            }

            int minX=int.MaxValue, maxX=int.MinValue, minY =int.MaxValue, maxY=int.MinValue;

            foreach (var cell in _cells)
            {
                if (cell.X < minX)
                    minX = cell.X;
                if (cell.X > maxX)
                    maxX = cell.X;
                if (cell.Y < minY)
                    minY = cell.Y;
                if (cell.Y > maxY)
                    maxY = cell.Y;
            }
            _bounds= new Rectangle2D( minX, minY, maxX - minX + 1, maxY - minY + 1 );
        }

        /// <summary>
        /// Cell count of this CellSet
        /// </summary>
        public int Count { get { return _cells.Count; } }

        /// <summary>
        /// Clear the CellSet from all cells.
        /// </summary>
        public void Clear()
        {
            _cells.Clear();
            _bounds = null;
        }

        /// <summary>
        /// Returns a clone (deep copy) of this CellSet.
        /// </summary>
        public CellSet Clone()
        {
            return new CellSet() { _cells = new HashSet<Cell>(_cells), _bounds = _bounds };
        }

        /// <summary>
        /// Adds a single cell to this CellSet.
        /// </summary>
        public void Add(Cell cell)
        {
            Add(cell.X, cell.Y);
        }

        /// <summary>
        /// Adds a rectangle of cells to this CellSet.
        /// If width and height are one (the default), a single cell is added.
        /// </summary>
        public void Add(int x, int y, int width = 1, int height = 1)
        {
            for (var x2 = x; x2 < x + width; x2++)
                for (var y2 = y; y2 < y + height; y2++)
                {
                    var cell = Cell.GetCell(x2, y2);
                    if (!Contains(cell))
                        _cells.Add(cell);
                }
            _bounds = null;
        }



        /// <summary>
        /// Removes a single cell from this CellSet.
        /// </summary>
        public void Remove(Cell cell)
        {
            Remove(cell.X, cell.Y,1,1);
        }

        /// <summary>
        /// Removes a rectangle of cells from this CellSet.
        /// If width and height are one (the default), a single cell is removed.
        /// </summary>
        public void Remove(int x, int y, int width = 1, int height = 1)
        {
            for (var x2 = x; x2 < x + width; x2++)
                for (var y2 = y; y2 < y + height; y2++)
                {
                    var cell = Cell.GetCell(x2, y2);
                    if (_cells.Contains(cell))
                        _cells.Remove(cell);
                }
            _bounds = null;
        }

        /// <summary>
        /// Translate the entire cellset by a specified amount.
        /// </summary>
        /// <param name="tx">Translation amount in X direction.</param>
        /// <param name="ty">Translation amount in Y direction.</param>
        public void Translate(int tx, int ty)
        {
            _cells = new HashSet<Cell>(_cells.Select(each => each.Translated(tx, ty)));
            _bounds = null;
        }

        /// <summary>
        /// Get a new cellset which has been translated.
        /// </summary>
        /// <param name="tx">Translation amount in X direction.</param>
        /// <param name="ty">Translation amount in Y direction.</param>
        /// <returns>A new CellSet translated by the specified amount.</returns>
        public CellSet Translated(int tx, int ty)
        {
            CellSet result = Clone();
            result.Translate(tx, ty);
            return result;
        }

        /// <summary>
        /// Flips all cells in the CellSet (i.e.  x is y and y is x)
        /// </summary>
        public void Flip()
        {
            _cells = new HashSet<Cell>(_cells.Select(each => each.Flipped()));
            _bounds = null;
        }

        /// <summary>
        /// Get a new cellset which has been flipped (x becomes y, y becomes x)
        /// </summary>
        /// <returns>A Clone, flipped</returns>
        public CellSet Flipped()
        {
            var result = Clone();
            result.Flip();
            return result;
        }

        /// <summary>
        /// Returns whether a single cell is contained within this cellset.
        /// </summary>
        public bool Contains(Cell vec)
        {
            return Bounds.Contains(vec) && _cells.Contains(vec);
        }

        /// <summary>
        /// Calculates the barycenter / center of mass of the current cells.
        /// </summary>
        public void CalcBarycenter(out float x, out float y)
        {
            x = 0; y = 0;
            foreach (var cell in _cells)
            {
                x += cell.X;
                y += cell.Y;
            }
            x = x / Count;
            y = y / Count;
        }

        /// <summary>
        /// Returns the cells which border the current cells, but are not in the current
        /// set of cells..
        /// </summary>
        public CellSet GetBorderingCells()
        {
            CellSet ret = new CellSet();
            foreach (var cell in _cells)
            {
                var leftNeighbor = Cell.GetCell(cell.X - 1, cell.Y);
                if (!ret.Contains(leftNeighbor) && !Contains(leftNeighbor))
                {
                    ret.Add(leftNeighbor);
                }
                var rightNeighbor = Cell.GetCell(cell.X + 1, cell.Y);
                if (!ret.Contains(rightNeighbor) && !Contains(rightNeighbor))
                {
                    ret.Add(rightNeighbor);
                }
                var downNeighbor = Cell.GetCell(cell.X, cell.Y + 1);
                if (!ret.Contains(downNeighbor) && !Contains(downNeighbor))
                {
                    ret.Add(downNeighbor);
                }
                var upNeighbor = Cell.GetCell(cell.X, cell.Y - 1);
                if (!ret.Contains(upNeighbor) && !Contains(upNeighbor))
                {
                    ret.Add(upNeighbor);
                }
            }
            return ret;
        }

        /// <summary>
        /// Given a cell on the border of the current set of cells, this function returns a cell that is "next" 
        /// to the one on the border. The next cell is a cell that is in the current CellSet and is adjacent to the 
        /// given cell. If you move linearly along the borders of the set of cells (currently clockwise only) and
        /// call this function in each iteration, then the CellSet borders are traversed with this function.
        /// </summary>
        public Cell GetNextCellInBorderDirection(Cell borderCell)
        {
            Cell ret = null;
            Cell leftNeighbor = Cell.GetCell(borderCell.X - 1, borderCell.Y);
            Cell rightNeighbor = Cell.GetCell(borderCell.X + 1, borderCell.Y);
            Cell downNeighbor = Cell.GetCell(borderCell.X, borderCell.Y + 1);
            Cell upNeighbor = Cell.GetCell(borderCell.X, borderCell.Y - 1);

            if (_cells.Contains(leftNeighbor))
                ret = Cell.GetCell(1, 0);
            else if (_cells.Contains(rightNeighbor))
                ret = Cell.GetCell(-1, 0);
            else if (_cells.Contains(downNeighbor))
                ret = Cell.GetCell(0, -1);
            else if (_cells.Contains(upNeighbor))
                ret = Cell.GetCell(0, +1);
            return ret;
        }

        /// <summary>
        /// Get the cell in the cellset which is closest to the
        /// a given cell.
        /// </summary>
        /// <param name="vec">The given cell</param>
        /// <returns>The closest cell</returns>
        public Cell GetClosest(Cell vec)
        {
            Cell ret = null;
            foreach (var cell in _cells)
            {
                if(cell== vec)
                    return cell;
                if (ret == null)
                    ret = cell;
                else
                {
                    if (ret.Distance(vec) > cell.Distance(vec))
                        ret = cell;
                }
            }
            return ret;
        }

        /// <summary>
        /// Get the cell in the cellset which is closest to the
        /// a given cell.
        /// </summary>
        /// <param name="x">Given cell x coordinate</param>
        /// <param name="y">Given cell y coordinate</param>
        /// <returns>The closest cell</returns>
        public Cell GetClosest(float x, float y)
        {
            Cell ret = null;
            foreach (var cell in _cells)
            {
                if (cell.X == x && cell.Y == y)
                    return cell;
                if (ret == null)
                    ret = cell;
                else
                {
                    if (ret.Distance(x,y) > cell.Distance(x,y))
                        ret = cell;
                }
            }
            return ret;
        }

        /// <summary>
        /// Union operation with another cellset. Merge this cellset with other.
        /// </summary>
        /// <param name="other">Other cell set to merge with this instance.</param>
        public void Merge(CellSet other)
        {
            foreach (var each in other._cells.Where(each => !Contains(each)))
            {
                _cells.Add(each);
            }
            _bounds = null;
        }

        /// <summary>
        /// Returns a value indicating if the current CellSet intersects (i.e contains at least one matching Cell)
        /// with another CellSet.
        /// </summary>
        public bool Intersects(CellSet other)
        {
			return Bounds.Intersects( other.Bounds ) && other.Any( Contains );
        }

        /// <summary>
        /// Returns true if the current CellSet contains all cells of the other CellSet, else false.
        /// </summary>
        public bool Contains(CellSet other)
        {
			return Bounds.Contains( other.Bounds ) && other.All( Contains );
        }

        /// <summary>
        /// Returns true if the current CellSet intersects or contains any of the cells of the other CellSet
        /// or if the current CellSet contains or touches at least one Cell of the other CellSet.
        /// </summary>
        public bool HasContactOrIntersects(CellSet other)
        {
            if (!Bounds.HasContactOrIntersects(other.Bounds))
                return false;

            return other.Any(HasContactOrContains);
        }

        /// <summary>
        /// Returns true if given cell is contained in the cell set or it neighbours cells of the cell set.
        /// </summary>
        public bool HasContactOrContains(Cell cell)
        {
            return Contains(cell) ||
                   (Bounds.HasContactOrContains(cell) &&
                    (Contains(Cell.GetCell(cell.X + 1, cell.Y)) ||
                     Contains(Cell.GetCell(cell.X - 1, cell.Y)) ||
                     Contains(Cell.GetCell(cell.X, cell.Y + 1)) ||
                     Contains(Cell.GetCell(cell.X, cell.Y - 1))));
        }

        /// <summary>
        /// Writes all cells of this instance to the target stream.
        /// </summary>
        public void Serialize(BinaryWriter target)
        {
            target.Write((uint)_cells.Count);
            foreach (var cell in _cells)
            {
                target.Write((short)cell.X);
                target.Write((short)cell.Y);
            }
        }

        /// <summary>
        /// Re-initializes this instance with the contents of source written by Serialize.
        /// Note that the internal caches may not be the same.
        /// </summary>
        public void Deserialize(BinaryReader source)
        {
            _cells.Clear();
            var countCells = source.ReadUInt32();
            for (var i = 0; i < countCells; i++)
            {
                _cells.Add(Cell.GetCell(source.ReadInt16(), source.ReadInt16()));
            }
            _bounds = null;
        }

        /// <summary>
        /// Creates a 2D matrix of the specified data at the cells of the current instance.  Any non set cells
        /// are given a default value.
        /// </summary>
        public Array2D<T> ToArray<T>( T data )
        {
            var bounds = Bounds;

            var result = new Array2D<T>( bounds.Width, bounds.Height, bounds.X, bounds.Y );
            foreach( var cell in _cells )
                result.set( cell.X, cell.Y, data );

            return result;
        }

        public IEnumerator<Cell> GetEnumerator()
        {
            return _cells.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerable<Rectangle2D> GetLargestRectangles()
        {
            return GetLargestRectangles(_cells);
        }

        private IEnumerable<Rectangle2D> GetLargestRectangles(HashSet<Cell> cells)
        {
            var remaining = new HashSet<Cell>(cells);
            while (remaining.Any())
            {
                HashSet<Cell> foundRect = GetNextRectangle(remaining.First(), cells);
                foreach (var cell in foundRect)
                    remaining.Remove(cell);
                int minX = int.MaxValue, maxX = int.MinValue, minY = int.MaxValue, maxY = int.MinValue;
                foreach (var cell in foundRect)
                {
                    minX = Math.Min(minX, cell.X);
                    maxX = Math.Max(maxX, cell.X);
                    minY = Math.Min(minY, cell.Y);
                    maxY = Math.Max(maxY, cell.Y);
                }
                yield return new Rectangle2D(minX, minY, maxX - minX + 1, maxY - minY + 1);
            }
        }

        private HashSet<Cell> GetNextRectangle(Cell startCell, HashSet<Cell> cells)
        {
            var result = new HashSet<Cell>() { startCell };
            while (TryEnlargeRectangle(cells, result))
            {
            }
            return result;
        }

        private bool TryEnlargeRectangle(HashSet<Cell> cells, HashSet<Cell> result)
        {
            if (TryEnlargeRectangleTo(cells, result, -1, 0))
                return true;
            if (TryEnlargeRectangleTo(cells, result, 1, 0))
                return true;
            if (TryEnlargeRectangleTo(cells, result, 0, -1))
                return true;
            return TryEnlargeRectangleTo(cells, result, 0, 1);
        }

        private bool TryEnlargeRectangleTo(HashSet<Cell> cells, HashSet<Cell> result, int dx, int dy)
        {
            if (!((Math.Abs(dx) == 1 ^ Math.Abs(dy) == 1) && result.Any()))
                throw new ArgumentException();

            var candidateBorder = new HashSet<Cell>();
            foreach (var cell in result)
            {
                if (!result.Contains(Cell.GetCell(cell.X + dx, cell.Y + dy)))
                    candidateBorder.Add(cell);
            }
            if (candidateBorder.All(each => cells.Contains(Cell.GetCell(each.X + dx, each.Y + dy))))
            {
                foreach (var cell in candidateBorder)
                {
                    var newCell = Cell.GetCell(cell.X + dx, cell.Y + dy);
                    result.Add(newCell);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Creates a CellSet from an enumerable of Cells.
        /// </summary>
        public static CellSet FromCells(IEnumerable<Cell> cells)
        {
            var result = new CellSet();
            foreach( var cell in cells )
                result.Add( cell );

            return result;
        }
    }
}
