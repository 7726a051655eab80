/*
 * Tracks an entity's anchor cell plus a fractional offset within it, and tells the owner's
 * ISpatialStateListener modules when the anchor cell changes or the entity flips. It keeps a
 * single cell set, supplied by Init or Reset, and returns that same set for LocalCells,
 * OccupiedCells and Occupies. Each notification first increments StateRevision, which lets cached
 * consumers notice the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Core.Game.Entities.Modules
{
    public class SimpleSpatialModule : ISpatialModule, IGameEntityModule
    {
        public static int InstanceCount = 0;

        public Cell Cell { get; private set; }
        public bool Flipped { get; private set; }
        public int StateRevision { get; private set; }
        
        public float Rotation { get; set; }
        public float Scale { get; set; }

        public SimpleSpatialModule(GameEntity owner)
        {
            Owner = owner;
            Cell = Game.Cell.Empty;
            InstanceCount++;
            Rotation = 0;
            Scale = 1;
        }

        ~SimpleSpatialModule()
        {
            InstanceCount--;
        }

        /// <summary>
        /// The offset is in [0,1) after Init or Reset; after Move its magnitude stays below 1 but
        /// it can be negative. X and Y add it to the cell coordinates.
        /// </summary>
        private float _localOffsetX;
        private float _localOffsetY;
        
        public float Y
        {
            get { return Cell.Y + _localOffsetY; }
        }

        public float X
        {
            get { return Cell.X + _localOffsetX; }
        }

        public void MoveTo(Cell cell)
        {
            // Moving to the current cell does nothing. Otherwise the offset is kept, so X becomes
            // the new cell's X plus the old fraction.
            if (cell == Cell) return;
            var old = Cell;
            Cell = cell;
            OnMoved(old, Cell, _dummyCellSet);
        }

        public void MoveTo(float x, float y)
        {
            Reset(x, y, _dummyCellSet);
        }

        public void Move(float dx, float dy)
        {
            var oldCell = Cell;

            _localOffsetX += dx;
            _localOffsetY += dy;

            if (AdjustCellAndLocalOffset())
            {
                OnMoved(oldCell, Cell, _dummyCellSet);
            }
        }

        /// <summary>
        /// Truncation toward zero carries the whole-cell part of each axis into the cell and leaves
        /// a remainder with the same sign. For example, an offset of 1.7 moves one cell right and
        /// leaves about 0.7, and -2.3 moves two cells left and leaves about -0.3.
        /// </summary>
        private bool AdjustCellAndLocalOffset()
        {
            bool fCellChanged = false;

            if (Math.Abs(_localOffsetX) >= 1)
            {
                fCellChanged = true;
                int dX = (int)_localOffsetX;
                Cell = Game.Cell.GetCell(Cell.X + dX, Cell.Y);
                _localOffsetX -= dX;
            }

            if (Math.Abs(_localOffsetY) >= 1)
            {
                fCellChanged = true;
                int dY = (int)_localOffsetY;
                Cell = Game.Cell.GetCell(Cell.X, Cell.Y + dY);
                _localOffsetY -= dY;
            }

            return fCellChanged;
        }

        public void Init(float x, float y, CellSet localOccupiedCells)
        {
            Cell oldCell = Cell;
            // Floor instead of a cast puts negative positions in the right cell: x = -0.5 gives
            // cell -1 and offset 0.5, where a cast would give cell 0.
            int newCellX = (int)Math.Floor(x);
            int newCellY = (int)Math.Floor(y);

            Cell = Game.Cell.GetCell(newCellX, newCellY);

            _localOffsetX = x - newCellX;
            _localOffsetY = y - newCellY;
            
            _dummyCellSet = localOccupiedCells;

            // OnMoved returns early when the cell is unchanged, so re-initialising at the same
            // cell with a new set raises nothing and leaves StateRevision unchanged.
            OnMoved(oldCell, Cell, _dummyCellSet);
        }

        public void Reset(float x, float y, CellSet localOccupiedCells)
        {
            Cell oldCell = Cell;

            int newCellX = (int)Math.Floor(x);
            int newCellY = (int)Math.Floor(y);
            Cell = Game.Cell.GetCell(newCellX, newCellY);

            // Only an anchor-cell change notifies; a sub-cell shift or a new cell set alone stays
            // silent.
            var moved = Cell != oldCell;

            _localOffsetX = x - newCellX;
            _localOffsetY = y - newCellY;

            _dummyCellSet = localOccupiedCells;
            
            if (moved)
                OnMoved(oldCell, Cell, _dummyCellSet);
        }

        private void OnDeformed(IEnumerable<Cell> oldOccupiedCells)
        {
            StateRevision++;
            foreach (var each in Owner.GetModules<ISpatialStateListener>())
                each.OnDeformed(oldOccupiedCells);
        }

        private void OnMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells)
        {
            if (old == @new) return;
            StateRevision++;
            foreach (var each in Owner.GetModules<ISpatialStateListener>())
                each.OnSpatialMoved(old, @new, oldOccupiedCells);
        }

        private void OnFlipped(IEnumerable<Cell> oldOccupiedCells)
        {
            StateRevision++;
            foreach (var each in Owner.GetModules<ISpatialStateListener>())
                each.OnSpatialFlipped(oldOccupiedCells);
        }

        /// <summary>
        /// Only the flag is toggled; the cell set passed to listeners is the current one, left as
        /// it is.
        /// </summary>
        public void Flip()
        {
            Flipped = !Flipped;
            OnFlipped(_dummyCellSet);
        }

        public CellSet LocalCells
        {
            get { return _dummyCellSet; }
        }

        public bool Occupies(Cell cell)
        {
            return _dummyCellSet.Contains(cell);
        }

        public CellSet OccupiedCells
        {
            get { return _dummyCellSet; }
        }

        private CellSet _dummyCellSet = new CellSet(0, 0, 0, 0);

        public GameEntity Owner { get; set; }

        /// <summary>
        /// ToGlobal adds the anchor coordinates and ToLocal subtracts them: with anchor (5,3),
        /// local (1,2) maps to (6,5) and back.
        /// </summary>
        public IEnumerable<Cell> ToGlobal(IEnumerable<Cell> cells)
        {
            return cells.Select(ToGlobal);
        }
        
        public Cell ToGlobal(Cell cell)
        {
            return Game.Cell.GetCell(Cell.X + cell.X, Cell.Y + cell.Y);
        }
        
        public IEnumerable<Cell> ToLocal(IEnumerable<Cell> cells)
        {
            return cells.Select(ToLocal);
        }
        
        public Cell ToLocal(Cell cell)
        {
            return Game.Cell.GetCell(cell.X - Cell.X, cell.Y - Cell.Y);
        }
    }
}
