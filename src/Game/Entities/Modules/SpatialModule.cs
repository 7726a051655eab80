/*
 * Tracks an entity's anchor cell, a fractional offset within it, and two cell sets: the shape in
 * local coordinates and that shape translated by the anchor into map coordinates. Move, MoveTo,
 * Reset, Init and Flip update these, rebuild the global set and then notify every
 * ISpatialStateListener module on the owner, and each notification bumps StateRevision. The old
 * global cells are captured before any change, so listeners get the cells the entity used to
 * occupy. SilentMoveTo changes only the position: it sends no notification, leaves the revision
 * alone and does not rebuild the global set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Core.Game.Entities.Modules
{
    public class SpatialModule : ISpatialModule, IGameEntityModule
    {
        public static int InstanceCount = 0;

        public Cell Cell { get; private set; }
        public bool Flipped { get; private set; }
        public int StateRevision { get; private set; }
        
        public float Rotation { get; set; }
        public float Scale { get; set; }

        public SpatialModule(GameEntity owner)
        {
            Owner = owner;
            Cell = Game.Cell.Empty;
            Rotation = 0;
            Scale = 1;
            InstanceCount++;
        }

        ~SpatialModule()
        {
            InstanceCount--;
        }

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

        public void SilentMoveTo(float x, float y)
        {
            int newCellX = (int)Math.Floor(x);
            int newCellY = (int)Math.Floor(y);
            Cell = Game.Cell.GetCell(newCellX, newCellY);

            _localOffsetX = x - newCellX;
            _localOffsetY = y - newCellY;
        }

        public void MoveTo(Cell cell)
        {
            // Goes through Reset with the current shape, and integer coordinates floor to
            // themselves, so the offset is zeroed: after MoveTo(cell), X equals cell.X exactly.
            MoveTo(cell.X, cell.Y);
        }

        public void MoveTo(float x, float y)
        {
            Reset (x, y, _localOccupiedCells);
        }

        public void Move(float dx, float dy)
        {
            // The snapshot is taken before the offset is applied because RenewGlobalOccupiedCells
            // replaces the set that listeners need as the old cells.
            Cell[] oldCells = _globalOccupiedCells.ToArray();
            Cell oldCell = Cell;

            _localOffsetX += dx;
            _localOffsetY += dy;

            if (AdjustCellAndLocalOffset())
            {
                RenewGlobalOccupiedCells();
                OnMoved(oldCell, Cell, oldCells);
            }
        }

        /// <summary>
        /// An offset of 0.5 plus a dx of 0.8 gives 1.3, which moves one cell and leaves about 0.3;
        /// a move that stays inside the cell returns false and raises nothing.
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
            int newCellX = (int)Math.Floor(x);
            int newCellY = (int)Math.Floor(y);

            Cell = Game.Cell.GetCell(newCellX, newCellY);

            _localOffsetX = x - newCellX;
            _localOffsetY = y - newCellY;
            
            var oldOccupiedCells = _globalOccupiedCells.ToList();
            _localOccupiedCells = localOccupiedCells;

            CellSet globalCells = null;
            // The first local cell seeds a one-cell set at its translated position and the rest
            // are added to it. With anchor (10,4) and local cells (0,0) and (1,0), the set holds
            // (10,4) and (11,4). An empty local set leaves the previous global set in place.
            foreach (var each in localOccupiedCells)
            {
                if (globalCells == null)
                    globalCells = new CellSet(each.X + newCellX, each.Y + newCellY, 1, 1);
                else
                    globalCells.Add(Game.Cell.GetCell(each.X + newCellX, each.Y + newCellY));
            }
            if (globalCells != null) _globalOccupiedCells = globalCells;
            // Init bumps the revision once and sends each listener both a move and a deform, even
            // when the cell is unchanged.
            StateRevision++;

            foreach (var each in Owner.GetModules<ISpatialStateListener>())
            {
                each.OnSpatialMoved(oldCell, Cell, oldOccupiedCells);
                each.OnDeformed(oldOccupiedCells);
            }
        }

        public void Reset(float x, float y, CellSet localOccupiedCells)
        {
            Cell oldCell = Cell;

            int newCellX = (int)Math.Floor(x);
            int newCellY = (int)Math.Floor(y);
            Cell = Game.Cell.GetCell(newCellX, newCellY);

            var moved = Cell != oldCell;

            _localOffsetX = x - newCellX;
            _localOffsetY = y - newCellY;

            var oldOccupiedCells = _globalOccupiedCells.ToList();

            // A new set counts as a reshape only if it is a different instance and its contents
            // differ, so an equal set with the same cells keeps the old instance.
            var deformed = _localOccupiedCells != localOccupiedCells
                && (localOccupiedCells.Count != _localOccupiedCells.Count
                    || localOccupiedCells.Except(_localOccupiedCells).Any()
                    || _localOccupiedCells.Except(localOccupiedCells).Any()
                   );

            if (deformed)
                _localOccupiedCells = localOccupiedCells;

            // The global set is rebuilt before any notification, so a listener that reads
            // OccupiedCells sees the new cells.
            if (deformed || moved)
                RenewGlobalOccupiedCells();

            // Deform is reported before move, and both get the same old-cell snapshot; each bumps
            // StateRevision, so a combined change raises it by two.
            if (deformed)
                OnDeformed(oldOccupiedCells);

            if (moved)
                OnMoved(oldCell, Cell, oldOccupiedCells);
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

        public void Flip()
        {
            Flipped = !Flipped;
            Cell[] oldCells = _globalOccupiedCells.ToArray();
            // The local set is flipped through its own Flip, and the global set is then rebuilt
            // from it.
            _localOccupiedCells.Flip();
            RenewGlobalOccupiedCells();
            OnFlipped(oldCells);
        }

        public CellSet LocalCells
        {
            get { return _localOccupiedCells; }
        }

        public bool Occupies(Cell cell)
        {
            return _globalOccupiedCells.Contains(cell);
        }

        public CellSet OccupiedCells
        {
            get { return _globalOccupiedCells; }
        }

        private CellSet _localOccupiedCells = new CellSet(0, 0, 0, 0);
        private CellSet _globalOccupiedCells = new CellSet(0, 0, 0, 0);

        /// <summary>
        /// Only whole cells are used: local (1,2) with anchor (5,3) gives (6,5), and the fractional
        /// offset is ignored.
        /// </summary>
        private void RenewGlobalOccupiedCells()
        {
            _globalOccupiedCells = _localOccupiedCells.Translated(Cell.X, Cell.Y);
        }
        
        private GameEntity _owner;
        public GameEntity Owner
        {
            get { return _owner; }
            set { _owner = value;  }
        }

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
