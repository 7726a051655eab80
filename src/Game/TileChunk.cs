namespace GalsaNia.Core.Game
{
	/// <summary>
	/// Marks the cells of a shape on an Array2D over the shape's bounds, and finds its rim, inner
	/// and spot cells. Every CellSet it returns is in the coordinates of the set it was built from.
	/// </summary>
	public class TileChunk : Array2D<bool>
	{
		public TileChunk( int width = 0, int height = 0, int left = 0, int top = 0 )
			: base( width, height, left, top )
		{
		}

		/// <summary>
		/// Build a chunk over the set's bounds that marks the set's cells.
		/// </summary>
		public static TileChunk buildFromSet( CellSet cells )
		{
			var bounds = cells.Bounds;
			var chunk = new TileChunk( bounds.Width, bounds.Height, bounds.X, bounds.Y );
			foreach( var cell in cells )
				chunk.set( cell.X, cell.Y, true );
			return chunk;
		}

		/// <summary>
		/// Clone the chunk; the copy shares nothing with the original.
		/// </summary>
		public new TileChunk clone()
		{
			var copy = new TileChunk( width, height, left, top );
			copy._array = (bool[])_array.Clone();
			return copy;
		}

		/// <summary>
		/// The cells of the shape with at least one of their four neighbours outside it.
		/// </summary>
		public CellSet getRimCells()
		{
			return getShapeCells( false );
		}

		/// <summary>
		/// The cells of the shape whose four neighbours are all in it.
		/// </summary>
		public CellSet getInnerCells()
		{
			return getShapeCells( true );
		}

		/// <summary>
		/// The cells outside the shape that touch it along an edge, and with corners also those that
		/// touch it only at a corner.
		/// </summary>
		public CellSet getSpotCells( bool withCorners )
		{
			var result = new CellSet();
			for( int x = left - 1; x <= right + 1; ++x )
				for( int y = top - 1; y <= bottom + 1; ++y )
					if( !get( x, y ) &&
						( get( x - 1, y ) || get( x + 1, y ) || get( x, y - 1 ) || get( x, y + 1 ) ||
						  ( withCorners && ( get( x - 1, y - 1 ) || get( x + 1, y - 1 ) || get( x - 1, y + 1 ) || get( x + 1, y + 1 ) ) ) ) )
						result.Add( x, y );
			return result;
		}

		private CellSet getShapeCells( bool inner )
		{
			var result = new CellSet();
			for( int x = left; x <= right; ++x )
				for( int y = top; y <= bottom; ++y )
					if( get( x, y ) && hasAllEdgeNeighbours( x, y ) == inner )
						result.Add( x, y );
			return result;
		}

		private bool hasAllEdgeNeighbours( int x, int y )
		{
			return get( x - 1, y ) && get( x + 1, y ) && get( x, y - 1 ) && get( x, y + 1 );
		}
	}
}
