using System.Collections.Generic;

namespace GalsaNia.Core.Game.Entities.Modules
{
    /// <summary>
    /// A module told when its entity's spatial module moves, flips or changes shape; each call
    /// carries the cells the entity occupied before.
    /// </summary>
    public interface ISpatialStateListener
    {
        void OnSpatialMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells);
        void OnSpatialFlipped(IEnumerable<Cell> oldOccupiedCells);
        void OnDeformed(IEnumerable<Cell> oldOccupiedCells);
    }
}
