/*
 * Turns an entity's spatial callbacks into bus messages. Added to an entity, it acts as an
 * ISpatialStateListener and publishes each move, flip or deform as the matching message. Each
 * message carries this module as the sender, the owner, and the cells the entity occupied before
 * the change.
 */
using System.Collections.Generic;
using System.Threading;
using GalsaNia.Core.Messages;

namespace GalsaNia.Core.Game.Entities.Modules
{
    public class SpatialStatePublisherModule : IGameEntityModule, ISpatialStateListener
    {
        public static int InstanceCount = 0;

        private readonly IMessageBus _messageBus;
        private GameEntity _owner;

        public SpatialStatePublisherModule(IMessageBus messageBus)
        {
            _messageBus = messageBus;
            Interlocked.Increment(ref InstanceCount);
        }

        ~SpatialStatePublisherModule()
        {
            Interlocked.Decrement(ref InstanceCount);
        }

        public void OnSpatialMoved(Cell old, Cell @new, IEnumerable<Cell> oldOccupiedCells)
        {
             // The message is built from the _owner field, so Owner must be set before any spatial
             // change is reported.
             _messageBus.Publish(new EntityMovedMessage(this, _owner, old, @new, oldOccupiedCells));
        }

        public void OnSpatialFlipped(IEnumerable<Cell> oldOccupiedCells)
        {
            _messageBus.Publish(new EntityFlippedMessage(this, _owner, oldOccupiedCells));
        }

        public void OnDeformed(IEnumerable<Cell> oldOccupiedCells)
        {
            _messageBus.Publish(new EntityDeformedMessage(this, _owner, oldOccupiedCells));
        }

        public GameEntity Owner
        {
            get { return _owner; }
            set { _owner = value;  }
        }
    }
}
