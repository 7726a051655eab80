/*
 * Derives an entity's border shape from its spatial module's local cells: a TileChunk, its rim,
 * inner and spot cells, and a center cell, all cached and rebuilt lazily. Each getter first
 * compares the cached revision with Owner.Spatial.StateRevision, so any move, flip or reshape that
 * bumps it forces a rebuild on the next access.
 */
namespace GalsaNia.Core.Game.Entities.Modules
{
    public class BorderModule : IGameEntityModule
    {
        public static int InstanceCount = 0;

        public GameEntity Owner
        {
            get;
            set;
        }

        /// <summary>
        /// Both spatial modules start their revision at 0 and only increment it, so -1 makes
        /// the first access rebuild.
        /// </summary>
        private int _spatialRevision = -1;

        private TileChunk _chunk;
        private CellSet _rimCells, _innerCells;
        private Cell _localCenterCell;

        private CellSet _spotCells;

        public BorderModule()
        {
            InstanceCount++;
        }

        ~BorderModule()
        {
            InstanceCount--;
        }

        public TileChunk GetChunk()
        {
            ValidateChunk();
            return _chunk.clone();
        }

        private void ValidateChunk()
        {
            if (_spatialRevision != Owner.Spatial.StateRevision)
                RecreateChunk();
        }

        private void RecreateChunk()
        {
            _chunk = TileChunk.buildFromSet(Owner.Spatial.LocalCells);
            _rimCells = _chunk.getRimCells();
            _innerCells = _chunk.getInnerCells();
            _spotCells = _chunk.getSpotCells(false);

            float barycenterX, barycenterY;
            _innerCells.CalcBarycenter(out barycenterX, out barycenterY);
            // The center is the inner cell nearest the barycenter of the inner cells, not the
            // barycenter itself.
            _localCenterCell = _innerCells.GetClosest(barycenterX, barycenterY);

            _spatialRevision = Owner.Spatial.StateRevision;
        }

        public CellSet InnerCells
        {
            get { ValidateChunk(); return _innerCells; }
        }

        public CellSet SpotCells
        {
            get { ValidateChunk(); return _spotCells; }
        }
    }
}
