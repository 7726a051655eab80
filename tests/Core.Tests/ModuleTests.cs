/*
 * Checks entity modules through Listener, which implements the listener interfaces and records
 * each notification as a string, so asserts compare both the order and the arguments of calls.
 * Spatial attaches the listener before Init and then clears its log, so each fact sees only its
 * own calls. The facts cover SpatialModule's Init, Move, Reset and Flip, SimpleSpatialModule on
 * negative moves, and BorderModule following the shape. They also cover GameEntity module lookup,
 * notifications and Dispose, and GameEntityType's name registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using Xunit;

namespace GalsaNia.Core.Tests
{
    public class ModuleTests
    {
        private class Listener : IGameEntityModule, ISpatialStateListener, IGameEntityStateListener, IGameEntityManagerListener, IDisposable
        {
            public readonly List<string> Calls = new List<string>();
            public GameEntity Owner { get; set; }

            public void OnSpatialMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells)
            {
                // Cells print as [x:y], and the occupied cells are joined with no separator, so a
                // log line reads old cell, new cell, then those cells.
                Calls.Add("moved " + old + @new + string.Concat(oldOccupiedCells));
            }

            public void OnSpatialFlipped(IEnumerable<Cell> oldOccupiedCells)
            {
                Calls.Add("flipped " + string.Concat(oldOccupiedCells));
            }

            public void OnDeformed(IEnumerable<Cell> oldOccupiedCells)
            {
                Calls.Add("deformed " + string.Concat(oldOccupiedCells));
            }

            public void OnEntityStateChanged(GameEntityState oldState, GameEntityState newState)
            {
                Calls.Add("state " + oldState + " " + newState);
            }

            public void OnNewEntityManager(IEntityManager oldManager)
            {
                Calls.Add("manager");
            }

            public void Dispose()
            {
                Calls.Add("disposed");
            }
        }

        /// <summary>
        /// An entity with a SpatialModule initialized at the given cell, and a listener whose calls
        /// start after that.
        /// </summary>
        private static Listener Spatial(out SpatialModule spatial, int x, int y, CellSet localCells)
        {
            var entity = new GameEntity();
            spatial = new SpatialModule(entity);
            entity.Spatial = spatial;
            var listener = new Listener();
            entity.AddModule(listener);
            spatial.Init(x, y, localCells);
            // Clearing after Init keeps its move and deform out of what the facts assert.
            listener.Calls.Clear();
            return listener;
        }

        [Fact]
        public void SpatialModuleInitSendsAMoveAndADeform()
        {
            SpatialModule spatial;
            var listener = Spatial(out spatial, 0, 0, new CellSet(0, 0, 1, 1));

            spatial.Init(2, 3, new CellSet(0, 0, 1, 1));

            // A second Init at a new cell reports the move first and then the deform, and leaves
            // StateRevision at 2.
            Assert.Equal(new[] { "moved [0:0][2:3][0:0]", "deformed [0:0]" }, listener.Calls);
            Assert.Equal(2, spatial.StateRevision);
            Assert.True(spatial.Occupies(Cell.GetCell(2, 3)));
        }

        [Fact]
        public void SpatialModuleMoveNotifiesOnlyAcrossACellBorder()
        {
            SpatialModule spatial;
            var listener = Spatial(out spatial, 0, 0, new CellSet(0, 0, 1, 1));

            spatial.Move(0.5f, 0.25f);
            // The first move keeps x at 0.5, inside cell 0. The second takes x to 1.25 and crosses
            // into cell 1, which is the only notification; y at 0.25 never leaves row 0.
            spatial.Move(0.75f, 0);

            Assert.Equal(new[] { "moved [0:0][1:0][0:0]" }, listener.Calls);
            Assert.Equal(1.25f, spatial.X);
            Assert.Equal(0.25f, spatial.Y);
        }

        [Fact]
        public void SpatialModuleResetThatReshapesAndMovesRaisesTheRevisionByTwo()
        {
            SpatialModule spatial;
            var listener = Spatial(out spatial, 0, 0, new CellSet(0, 0, 1, 1));
            int revision = spatial.StateRevision;

            // Changing both shape and position reports the deform before the move and raises the
            // revision by two. Repeating the same Reset changes nothing and leaves the revision
            // where it was.
            spatial.Reset(4, 4, new CellSet(0, 0, 2, 1));

            Assert.Equal(revision + 2, spatial.StateRevision);
            Assert.Equal(new[] { "deformed [0:0]", "moved [0:0][4:4][0:0]" }, listener.Calls);
            Assert.True(spatial.Occupies(Cell.GetCell(5, 4)));

            spatial.Reset(4, 4, new CellSet(0, 0, 2, 1));
            Assert.Equal(revision + 2, spatial.StateRevision);
        }

        [Fact]
        public void SpatialModuleFlipFlipsTheLocalCells()
        {
            SpatialModule spatial;
            var listener = Spatial(out spatial, 1, 1, new CellSet(0, 0, 2, 1));

            // Flipping the 2x1 gives local cells (0,0) and (0,1), so at (1,1) the entity covers
            // (1,2) instead of (2,1), with a single notification.
            spatial.Flip();

            Assert.True(spatial.Flipped);
            Assert.True(spatial.LocalCells.Contains(Cell.GetCell(0, 1)));
            Assert.True(spatial.Occupies(Cell.GetCell(1, 2)));
            Assert.False(spatial.Occupies(Cell.GetCell(2, 1)));
            Assert.Single(listener.Calls);
        }

        [Fact]
        public void SimpleSpatialModuleCarriesTheOffsetOnNegativeMoves()
        {
            var entity = new GameEntity();
            var spatial = new SimpleSpatialModule(entity);
            var listener = new Listener();
            entity.AddModule(listener);
            spatial.Init(5, 5, new CellSet(0, 0, 1, 1));

            // From (5,5), the position ends at 2.75, 4.5 while the cell is expected at (3,5), and
            // the listener gets a move from (5,5) to (3,5).
            spatial.Move(-2.25f, -0.5f);

            Assert.Same(Cell.GetCell(3, 5), spatial.Cell);
            Assert.Equal(2.75f, spatial.X);
            Assert.Equal(4.5f, spatial.Y);
            Assert.Equal("moved [5:5][3:5][0:0]", listener.Calls.Last());
        }

        [Fact]
        public void BorderModuleFollowsTheLocalCells()
        {
            var entity = new GameEntity();
            var spatial = new SpatialModule(entity);
            entity.Spatial = spatial;
            var border = new BorderModule();
            entity.AddModule(border);
            spatial.Init(0, 0, new CellSet(0, 0, 3, 3));

            // A 3x3 shape has only its centre as inner and twelve spot cells. After Reset to 5x3,
            // the middle row gives three inner cells and the spots grow to 5+5+3+3 = 16.
            Assert.Equal(new[] { Cell.GetCell(1, 1) }, border.InnerCells);
            Assert.Equal(12, border.SpotCells.Count);

            spatial.Reset(0, 0, new CellSet(0, 0, 5, 3));
            Assert.Equal(3, border.InnerCells.Count);
            Assert.Equal(16, border.SpotCells.Count);
            // GetChunk builds a new chunk on each call.
            Assert.NotSame(border.GetChunk(), border.GetChunk());
        }

        [Fact]
        public void GameEntityModulesListenersAndDispose()
        {
            var entity = new GameEntity();
            var listener = new Listener();
            var border = new BorderModule();
            entity.AddModule(listener);
            entity.AddModule(border);

            Assert.Same(border, entity.GetModule<BorderModule>());
            Assert.Null(entity.GetModule<GroundModule>());
            // HasModule matches interfaces as well: the listener makes IDisposable true.
            Assert.True(entity.HasModule<IDisposable>());
            Assert.False(entity.HasModule<GroundModule>());
            // GetModules returns the matches in the order they were added.
            Assert.Equal(new IGameEntityModule[] { listener, border }, entity.GetModules<IGameEntityModule>());

            // Assigning the same state still notifies, and so does assigning a null manager.
            // Dispose then disposes the listener and clears every module's Owner.
            entity.CurrentState = GameEntityState.Undefined;
            entity.EntityManager = null;
            entity.Dispose();

            Assert.Equal(new[] { "state Undefined Undefined", "manager", "disposed" }, listener.Calls);
            Assert.Null(listener.Owner);
            Assert.Null(border.Owner);
        }

        private class OnceType : GameEntityType
        {
            public OnceType(string type) : base(type)
            {
            }
        }

        [Fact]
        public void GameEntityTypeNamesAreMadeOnceAndCastBack()
        {
            var type = new OnceType("Once");

            // Constructing a type registers its name: casting the string back gives the same
            // instance, a second type with that name throws, and casting an unknown name fails.
            Assert.Same(type, (GameEntityType)"Once");
            Assert.Equal("Once", (string)type);
            Assert.Throws<InvalidOperationException>(() => new OnceType("Once"));
            Assert.Throws<InvalidCastException>(() => (GameEntityType)"Unknown");
        }
    }
}
