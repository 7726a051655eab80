/*
 * Checks EntityManager's lookups on entities built by Create. Create attaches a SpatialModule, a
 * SpatialStatePublisherModule on the fixture's bus and a SpriteRenderModule on a named layer
 * before placing the entity. The facts cover lookup by cell, ground, layer, renderer layer and
 * type after AddEntities, and cell lookups that follow moves, reshapes and flips. They also cover
 * RemoveEntity publishing while the entity is still indexed and only then clearing it, static
 * entities kept out of those lookups, and a disposed manager that no longer follows moves.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using Xunit;

namespace GalsaNia.Core.Tests
{
    public class EntityTests
    {
        public class Tree : GameEntity
        {
        }

        private class EntityTypes : GameEntityType
        {
            public static readonly GameEntityType TreeType = new EntityTypes("Tree");

            private EntityTypes(string type) : base(type)
            {
            }
        }

        private readonly MessageBus _bus = new MessageBus();

        /// <summary>
        /// Builds an entity as a game does: a SpatialModule as Spatial, a SpatialStatePublisherModule
        /// and a SpriteRenderModule on the given layer.
        /// </summary>
        internal static T Create<T>(IMessageBus bus, string layer, int x, int y, CellSet localCells) where T : GameEntity, new()
        {
            var entity = new T();
            entity.Spatial = new SpatialModule(entity);
            entity.AddModule(new SpatialStatePublisherModule(bus));
            entity.Renderer = new SpriteRenderModule { Layer = layer };
            // Init runs after every module is attached, so all of them are present when the
            // initial placement is announced.
            entity.Spatial.Init(x, y, localCells);
            return entity;
        }

        private static Cell C(int x, int y)
        {
            return Cell.GetCell(x, y);
        }

        [Fact]
        public void LookupsAnswerFromTheAddedEntities()
        {
            var manager = new EntityManager(_bus);
            var ground = Create<GameEntity>(_bus, "Ground", 5, 5, new CellSet(0, 0, 1, 1));
            var house = Create<GameEntity>(_bus, "GameObject", 5, 5, new CellSet(0, 0, 2, 2));
            var tree = Create<Tree>(_bus, "GameObject", 6, 7, new CellSet(0, 0, 1, 1));
            var agent = Create<GameEntity>(_bus, "Agent", 5, 5, new CellSet());
            var storedWhenPublished = new List<GameEntity>();
            // Reading the manager inside the handler shows that all four entities are already
            // stored, in the given order, by the time EntitiesAddedMessage is published.
            _bus.Subscribe<EntitiesAddedMessage>(msg => storedWhenPublished.AddRange(manager.GetEntities()));

            manager.AddEntities(new[] { ground, house, tree, agent });

            Assert.Equal(new[] { ground, house, tree, agent }, storedWhenPublished);
            // The house at (5,5) spans (5..6, 5..6). The agent has no local cells yet is still
            // found at its own cell, and the ground entity is left out.
            Assert.Equal(new[] { house, agent }, manager.GetNonGroundEntitiesAt(C(5, 5)));
            // With the flag set, the agent, whose cell set is empty, drops out while the house
            // stays.
            Assert.Equal(new[] { house }, manager.GetNonGroundEntitiesAt(C(5, 5), true));
            Assert.Equal(new[] { house }, manager.GetNonGroundEntitiesAt(C(6, 6)));
            Assert.Same(ground, manager.GetGroundEntity(C(5, 5)));
            Assert.Null(manager.GetGroundEntity(C(6, 6)));
            Assert.Equal(new[] { ground }, manager.GetLayerEntitiesAt(C(5, 5), "Ground"));
            Assert.Equal(new[] { house, tree }, manager.GetEntitiesOfRendererLayer("GameObject"));
            Assert.Equal(new[] { tree }, manager.GetEntitiesOfType(EntityTypes.TreeType));
            Assert.Same(manager, tree.EntityManager);
        }

        [Fact]
        public void CellLookupsFollowMovesReshapesAndFlips()
        {
            var manager = new EntityManager(_bus);
            var wall = Create<GameEntity>(_bus, "GameObject", 0, 0, new CellSet(0, 0, 2, 1));
            manager.AddEntity(wall);

            // From x 0, a move of 1.5 puts the 2x1 wall on cells (1,0) and (2,0), so (0,0)
            // empties.
            wall.Spatial.Move(1.5f, 0);
            Assert.Empty(manager.GetNonGroundEntitiesAt(C(0, 0)));
            Assert.Single(manager.GetNonGroundEntitiesAt(C(2, 0)));

            wall.Spatial.MoveTo(C(10, 10));
            Assert.Empty(manager.GetNonGroundEntitiesAt(C(2, 0)));
            Assert.Single(manager.GetNonGroundEntitiesAt(C(11, 10)));

            // The new 1x3 shape at (10,10) covers (10,10) to (10,12), which frees (11,10).
            wall.Spatial.Reset(10, 10, new CellSet(0, 0, 1, 3));
            Assert.Empty(manager.GetNonGroundEntitiesAt(C(11, 10)));
            Assert.Single(manager.GetNonGroundEntitiesAt(C(10, 12)));

            // Flipping swaps the shape's axes, so the vertical 1x3 becomes horizontal and reaches
            // (12,10) instead of (10,12).
            wall.Spatial.Flip();
            Assert.Empty(manager.GetNonGroundEntitiesAt(C(10, 12)));
            Assert.Single(manager.GetNonGroundEntitiesAt(C(12, 10)));
        }

        [Fact]
        public void RemoveEntityPublishesWhileLiveThenDisposesAndStaticEntitiesStayOutOfLookups()
        {
            var manager = new EntityManager(_bus);
            var house = Create<GameEntity>(_bus, "GameObject", 1, 1, new CellSet(0, 0, 1, 1));
            var statue = Create<GameEntity>(_bus, "GameObject", 1, 1, new CellSet(0, 0, 1, 1));
            manager.AddEntity(house);
            manager.AddStaticEntity(statue);
            bool liveWhenPublished = false;
            // The handler records whether the removed entity still has its Spatial and can still
            // be found at its cell at the moment of publishing.
            _bus.Subscribe<EntitiesRemovedMessage>(msg => liveWhenPublished =
                msg.Entities.Single().Spatial != null && manager.GetNonGroundEntitiesAt(C(1, 1)).Contains(house));

            manager.RemoveEntity(house);

            Assert.True(liveWhenPublished);
            Assert.Null(house.Spatial);
            Assert.NotSame(manager, house.EntityManager);
            Assert.Empty(manager.GetEntities());
            Assert.Empty(manager.GetNonGroundEntitiesAt(C(1, 1)));
            Assert.Empty(manager.GetEntitiesOfRendererLayer("GameObject"));
            // The statue also sits on (1,1), yet the cell and layer lookups came back empty; only
            // GetStaticEntities reports it.
            Assert.Equal(new[] { statue }, manager.GetStaticEntities());
        }

        [Fact]
        public void DisposedManagerStopsFollowingMoves()
        {
            var manager = new EntityManager(_bus);
            var house = Create<GameEntity>(_bus, "GameObject", 0, 0, new CellSet(0, 0, 1, 1));
            manager.AddEntity(house);

            manager.Dispose();
            house.Spatial.MoveTo(C(3, 3));

            // Dispose stops the manager from following the house, so its index still places the
            // house at (0,0).
            Assert.Single(manager.GetNonGroundEntitiesAt(C(0, 0)));
        }
    }
}
