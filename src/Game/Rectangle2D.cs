namespace GalsaNia.Core.Game
{
	/// <summary>
	/// An axis aligned rectangle of cells: it covers the cells X to X+Width-1 by Y to Y+Height-1,
	/// and none when its width or height is 0.
	/// </summary>
	public class Rectangle2D
	{
		private readonly int _x;
		private readonly int _y;
		private readonly int _width;
		private readonly int _height;

		public Rectangle2D( int x, int y, int width, int height )
		{
			_x = x;
			_y = y;
			_width = width;
			_height = height;
		}

		public int X
		{
			get { return _x; }
		}

		public int Y
		{
			get { return _y; }
		}

		public int Width
		{
			get { return _width; }
		}

		public int Height
		{
			get { return _height; }
		}

		private bool IsEmpty
		{
			get { return _width <= 0 || _height <= 0; }
		}

		/// <summary>
		/// Whether the cell lies inside the rectangle.
		/// </summary>
		public bool Contains( Cell cell )
		{
			return !IsEmpty && cell.X >= _x && cell.X < _x + _width && cell.Y >= _y && cell.Y < _y + _height;
		}

		/// <summary>
		/// Whether every cell of the other rectangle lies inside this one; an empty one always does.
		/// </summary>
		public bool Contains( Rectangle2D other )
		{
			return other.IsEmpty ||
				( !IsEmpty && other._x >= _x && other._x + other._width <= _x + _width &&
				  other._y >= _y && other._y + other._height <= _y + _height );
		}

		/// <summary>
		/// Whether the two rectangles share a cell.
		/// </summary>
		public bool Intersects( Rectangle2D other )
		{
			return !IsEmpty && !other.IsEmpty && OverlapsX( other, 0 ) && OverlapsY( other, 0 );
		}

		/// <summary>
		/// Whether the two rectangles share a cell or touch along an edge; touching only at a corner
		/// does not count.
		/// </summary>
		public bool HasContactOrIntersects( Rectangle2D other )
		{
			return !IsEmpty && !other.IsEmpty &&
				( ( OverlapsX( other, 1 ) && OverlapsY( other, 0 ) ) || ( OverlapsX( other, 0 ) && OverlapsY( other, 1 ) ) );
		}

		/// <summary>
		/// Whether the cell lies inside, or beside a cell inside (left, right, up or down).
		/// </summary>
		public bool HasContactOrContains( Cell cell )
		{
			return HasContactOrIntersects( new Rectangle2D( cell.X, cell.Y, 1, 1 ) );
		}

		/// <summary>
		/// Whether the column ranges overlap, or lie at most gap columns apart.
		/// </summary>
		private bool OverlapsX( Rectangle2D other, int gap )
		{
			return other._x < _x + _width + gap && _x < other._x + other._width + gap;
		}

		private bool OverlapsY( Rectangle2D other, int gap )
		{
			return other._y < _y + _height + gap && _y < other._y + other._height + gap;
		}
	}
}
