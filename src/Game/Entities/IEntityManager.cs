/*
 * Interface for the entity store of a map: entities go in and out one at a time or in batches, and
 * are looked up by cell (the non-ground ones, those of one layer, or the single ground entity), by
 * renderer layer, by entity type, or as a separate static set. It extends IDisposable, so a
 * manager can be released along with its map.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// Keeps the entities of a map and answers lookups by cell, renderer layer and type.
    /// </summary>
    public interface IEntityManager : IDisposable
    {
        void AddEntity(GameEntity entity);
        void RemoveEntity(GameEntity entity);
        /// <summary>
        /// The layer argument is optional and defaults to "GameObject", the layer the example's
        /// entities are rendered on.
        /// </summary>
        void AddEntities(IEnumerable<GameEntity> entities, string layer = "GameObject");
        void RemoveEntities(IEnumerable<GameEntity> entities);
        IEnumerable<GameEntity> GetNonGroundEntitiesAt(Cell cell, bool ignoreAgents = false);
        IEnumerable<GameEntity> GetLayerEntitiesAt(Cell cell, string layerName);
        GameEntity GetGroundEntity(Cell cell);
        IEnumerable<GameEntity> GetEntitiesOfRendererLayer(string layer);
        IEnumerable<GameEntity> GetEntities();
        IEnumerable<GameEntity> GetEntitiesOfType(GameEntityType type);
        IEnumerable<GameEntity> GetStaticEntities();
        void AddStaticEntity(GameEntity entity);
        void RemoveStaticEntity(GameEntity entity);
    }
}
