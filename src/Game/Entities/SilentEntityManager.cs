/*
 * Keeps map entities in an EntityCollection created over the message bus, plus a separate list of
 * static entities, and answers lookups by cell, renderer layer and type without publishing any add
 * or remove messages. Adding points each entity's EntityManager at this manager before storing it.
 * Removing takes the entity out of the collection, clears that reference and disposes the entity.
 * Cell lookups ask the collection for the entities occupying the cell and then filter them by
 * renderer layer name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities
{
    public class SilentEntityManager : IEntityManager, IDisposable
    {
        public SilentEntityManager(IMessageBus messageBus)
        {
            _entities = new EntityCollection(messageBus);
            _staticEntities = new List<GameEntity>();
        }

        [NonSerialized]
        private bool _disposed;

        private readonly EntityCollection _entities;
        private readonly List<GameEntity> _staticEntities;

        public void AddEntity(GameEntity entity)
        {
            // Wrapping the entity in a one-item sequence sends single adds and removes through the
            // virtual batch methods, so a subclass that overrides those also handles these.
            AddEntities(Enumerable.Repeat(entity, 1), entity.Renderer.Layer);
        }

        public void RemoveEntity(GameEntity entity)
        {
            RemoveEntities(Enumerable.Repeat(entity, 1));
        }

        public virtual void AddEntities(IEnumerable<GameEntity> entities, string layer = "GameObject")
        {
            foreach (var entity in entities)
            {
                entity.EntityManager = this;
                _entities.Add(entity);
            }
        }

        public virtual void RemoveEntities(IEnumerable<GameEntity> entities)
        {
            foreach (var entity in entities)
            {
                _entities.Remove(entity);
                entity.EntityManager = null;
                entity.Dispose();
            }
        }

        public IEnumerable<GameEntity> GetNonGroundEntitiesAt(Cell cell, bool ignoreAgents = false)
        {
            if (ignoreAgents)
                return _entities.GetEntitiesOccupying(cell.X, cell.Y).Where(each => each.Renderer.Layer == "GameObject");
            // Agents are matched by their anchor Spatial.Cell, found by scanning every "Agent"
            // layer entity, not by occupancy; ignoreAgents drops that part and returns only
            // "GameObject" entities occupying the cell.
            return _entities.GetEntitiesOccupying(cell.X, cell.Y).Where(each => each.Renderer.Layer == "GameObject")
                 .Concat(_entities.GetEntitiesOfRendererLayer("Agent").Where(each => each.Spatial.Cell == cell));
        }

        public IEnumerable<GameEntity> GetLayerEntitiesAt(Cell cell, string layerName)
        {
            return _entities.GetEntitiesOccupying(cell.X, cell.Y).Where(each => each.Renderer.Layer == layerName);
        }
        
        public GameEntity GetGroundEntity(Cell cell)
        {
            // SingleOrDefault returns null when no ground entity is anchored at this cell and
            // throws if two are.
            return _entities.GetEntitiesOccupying(cell.X, cell.Y).SingleOrDefault(each => each.Renderer.Layer == "Ground" && each.Spatial.Cell == cell);
        }

        public IEnumerable<GameEntity> GetEntitiesOfRendererLayer(string layer)
        {
            return _entities.GetEntitiesOfRendererLayer(layer);
        }

        public IEnumerable<GameEntity> GetEntities()
        {
            return _entities;
        }

        public IEnumerable<GameEntity> GetEntitiesOfType(GameEntityType type)
        {
            return _entities.GetEntitiesOfTypeName(type);
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool explicitCall)
        {
            if (_disposed)
                return;
            // The collection is disposed only on an explicit call, not from the finalizer;
            // _disposed makes repeated calls do nothing.
            if (explicitCall)
            {
                _entities.Dispose();
            }
            _disposed = true;
        }

        ~SilentEntityManager()
        {
            Dispose(false);
        }

        /// <summary>
        /// Static entities live only in this list: they get no manager reference, are not disposed
        /// on removal and are never returned by the cell, layer or type lookups.
        /// </summary>
        public IEnumerable<GameEntity> GetStaticEntities()
        {
            return _staticEntities;
        }

        public void AddStaticEntity(GameEntity entity)
        {
            _staticEntities.Add(entity);
        }

        public void RemoveStaticEntity(GameEntity entity)
        {
            _staticEntities.Remove(entity);
        }
    }
}
