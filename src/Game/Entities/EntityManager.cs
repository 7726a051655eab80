/*
 * Adds message publishing to the silent manager, turning the batch into an array once so that the
 * entities stored and the entities reported are the same items. Adding publishes
 * EntitiesAddedMessage after the entities are stored, while removing publishes
 * EntitiesRemovedMessage before they are taken out and disposed, so handlers still get live
 * entities.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// This class manages all the entities that are on the map.
    /// </summary>
    public class EntityManager : SilentEntityManager
    {
        private readonly IMessageBus _messageBus;

        public EntityManager(IMessageBus messageBus) : base(messageBus)
        {
            _messageBus = messageBus;
        }

        public override void AddEntities(IEnumerable<GameEntity> entities, string layer = "GameObject")
        {
            var array = entities as GameEntity[] ?? entities.ToArray();
            
            base.AddEntities(array, layer);
            _messageBus.Publish(new EntitiesAddedMessage(this, array, layer));
        }

        public override void RemoveEntities(IEnumerable<GameEntity> entities)
        {
            var array = entities as GameEntity[] ?? entities.ToArray();
            _messageBus.Publish(new EntitiesRemovedMessage(this, array));
            
            base.RemoveEntities(array);
        }
    }
}
