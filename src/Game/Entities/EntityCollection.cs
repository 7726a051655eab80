/*
 * Holds the entities of a manager and indexes each by the cells it occupies, by its renderer
 * layer and by its type name (the name of its class). It listens on the bus for moved, deformed
 * and flipped entities: an entity that it holds is dropped from the cells it held before and
 * indexed at its current ones. Dispose ends those subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// Every index holds an entity at most once under each key, and a key is dropped once its list
    /// is empty. Add and Remove read the renderer layer at the time of the call, so the layer index
    /// stays consistent only while an entity's layer does not change.
    /// </summary>
    public class EntityCollection : IEnumerable<GameEntity>, IDisposable
    {
        /// <summary>
        /// Keeps entities in the order they were added, which is the order the enumerator returns
        /// them in; membership checks are linear scans.
        /// </summary>
        private readonly List<GameEntity> _entities = new List<GameEntity>();
        private readonly Dictionary<Cell, List<GameEntity>> _entitiesByCell = new Dictionary<Cell, List<GameEntity>>();
        private readonly Dictionary<string, List<GameEntity>> _entitiesByLayer = new Dictionary<string, List<GameEntity>>();
        private readonly Dictionary<string, List<GameEntity>> _entitiesByTypeName = new Dictionary<string, List<GameEntity>>();
        /// <summary>
        /// One token per subscription made in the constructor, kept so that Dispose can end them.
        /// </summary>
        private readonly List<MessageSubscriptionToken> _tokens = new List<MessageSubscriptionToken>();

        public EntityCollection(IMessageBus messageBus)
        {
            // The moved, deformed and flipped messages are all handled alike, and only the cell
            // index is rebuilt; the layer and type name indexes are left as they are.
            _tokens.Add(messageBus.Subscribe<EntityMovedMessage>(msg => Reindex(msg.Entity, msg.OldOccupiedCells)));
            _tokens.Add(messageBus.Subscribe<EntityDeformedMessage>(msg => Reindex(msg.Entity, msg.OldOccupiedCells)));
            _tokens.Add(messageBus.Subscribe<EntityFlippedMessage>(msg => Reindex(msg.Entity, msg.OldOccupiedCells)));
        }

        public void Add(GameEntity entity)
        {
            // Adding an entity that is already held is ignored, so it is never indexed twice.
            if (_entities.Contains(entity))
                return;
            _entities.Add(entity);
            foreach (var cell in entity.Spatial.OccupiedCells)
                AddToIndex(_entitiesByCell, cell, entity);
            AddToIndex(_entitiesByLayer, entity.Renderer.Layer, entity);
            AddToIndex(_entitiesByTypeName, entity.GetType().Name, entity);
        }

        public void Remove(GameEntity entity)
        {
            // Removal uses the entity's current occupied cells; Reindex keeps the cell index
            // matching them after every move.
            if (!_entities.Remove(entity))
                return;
            foreach (var cell in entity.Spatial.OccupiedCells)
                RemoveFromIndex(_entitiesByCell, cell, entity);
            RemoveFromIndex(_entitiesByLayer, entity.Renderer.Layer, entity);
            RemoveFromIndex(_entitiesByTypeName, entity.GetType().Name, entity);
        }

        public IEnumerable<GameEntity> GetEntitiesOccupying(int x, int y)
        {
            return GetIndexed(_entitiesByCell, Cell.GetCell(x, y));
        }

        public IEnumerable<GameEntity> GetEntitiesOfRendererLayer(string layer)
        {
            return GetIndexed(_entitiesByLayer, layer);
        }

        public IEnumerable<GameEntity> GetEntitiesOfTypeName(string typeName)
        {
            return GetIndexed(_entitiesByTypeName, typeName);
        }

        public IEnumerator<GameEntity> GetEnumerator()
        {
            return _entities.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// After Dispose the indexes no longer follow moves; calling it again does nothing, because
        /// the token list has been cleared.
        /// </summary>
        public void Dispose()
        {
            foreach (var token in _tokens)
                token.Dispose();
            _tokens.Clear();
        }

        private void Reindex(GameEntity entity, IEnumerable<Cell> oldOccupiedCells)
        {
            // Every subscriber on the bus gets these messages, so entities not held here are
            // ignored.
            if (!_entities.Contains(entity))
                return;
            // The old cells are cleared before the new ones are added, so a cell in both sets
            // still lists the entity. Example: a one-cell entity moving from [6:6] to [10:3]
            // leaves [6:6], whose key is dropped once empty, and is added under [10:3].
            foreach (var cell in oldOccupiedCells)
                RemoveFromIndex(_entitiesByCell, cell, entity);
            foreach (var cell in entity.Spatial.OccupiedCells)
                AddToIndex(_entitiesByCell, cell, entity);
        }

        /// <summary>
        /// Returns a copy of the list, or an empty sequence (never null) for an unknown key, so
        /// callers can add or remove entities while iterating.
        /// </summary>
        private static IEnumerable<GameEntity> GetIndexed<TKey>(Dictionary<TKey, List<GameEntity>> index, TKey key)
        {
            List<GameEntity> entities;
            if (!index.TryGetValue(key, out entities))
                return Enumerable.Empty<GameEntity>();
            return entities.ToArray();
        }

        private static void AddToIndex<TKey>(Dictionary<TKey, List<GameEntity>> index, TKey key, GameEntity entity)
        {
            List<GameEntity> entities;
            // The list for a key is created the first time that key is used.
            if (!index.TryGetValue(key, out entities))
                index[key] = entities = new List<GameEntity>();
            if (!entities.Contains(entity))
                entities.Add(entity);
        }

        private static void RemoveFromIndex<TKey>(Dictionary<TKey, List<GameEntity>> index, TKey key, GameEntity entity)
        {
            List<GameEntity> entities;
            // Thanks to short-circuiting, the key is removed only if it existed, the entity was in
            // its list and the list is now empty, so the dictionary does not keep empty lists for
            // every cell ever used.
            if (index.TryGetValue(key, out entities) && entities.Remove(entity) && entities.Count == 0)
                index.Remove(key);
        }
    }
}
