using System.Collections.Generic;

namespace GalsaNia.Core.Game.Entities.Modules
{
    /// <summary>
    /// An entity's place on the map: its anchor cell, an offset within it, and the cells it occupies.
    /// </summary>
    public interface ISpatialModule
    {
        Cell Cell { get; }
        bool Flipped { get; }
        int StateRevision { get; }
        float Rotation { get; set; }
        float Scale { get; set; }
        float X { get; }
        float Y { get; }
        GameEntity Owner { get; set; }
        CellSet LocalCells { get; }
        CellSet OccupiedCells { get; }

        void MoveTo(Cell cell);
        void MoveTo(float x, float y);
        void Move(float dx, float dy);
        void Init(float x, float y, CellSet localOccupiedCells);
        void Reset(float x, float y, CellSet localOccupiedCells);
        void Flip();
        bool Occupies(Cell cell);
        IEnumerable<Cell> ToGlobal(IEnumerable<Cell> cells);
        Cell ToGlobal(Cell cell);
        IEnumerable<Cell> ToLocal(IEnumerable<Cell> cells);
        Cell ToLocal(Cell cell);
    }
}
