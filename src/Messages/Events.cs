/*
 * Message types describing changes to game entities, each passing its sender to MessageBase and
 * carrying the affected entities. The move, flip and deform messages also carry the cells the
 * entity occupied before the change, as handed over by the sender. Every sequence is stored
 * exactly as passed: a lazy sequence is re-evaluated each time a receiver enumerates it.
 */
using GalsaNia.Core.Game;
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;

namespace GalsaNia.Core.Messages
{
    public class EntitiesAddedMessage : MessageBase
    {
        /// <summary>
        /// Stored as given and never copied, so changes the sender later makes to the underlying
        /// collection show through here.
        /// </summary>
        public readonly IEnumerable<GameEntity> Entities;
        /// <summary>
        /// The layer string is kept unchanged from the sender.
        /// </summary>
        public readonly string Layer;
        public EntitiesAddedMessage(
            object sender,
            IEnumerable<GameEntity> entities,
            string layer) : base(sender)
        {
            Entities = entities;
            Layer = layer;
        }
    }

    public class EntityDeformedMessage : MessageBase
    {
        public readonly GameEntity Entity;
        /// <summary>
        /// Read-only view over a readonly field, set once in the constructor.
        /// </summary>
        public IEnumerable<Cell> OldOccupiedCells { get { return _oldOccupiedCells; } }
        private readonly IEnumerable<Cell> _oldOccupiedCells;
        public EntityDeformedMessage(
            object sender,
            GameEntity entity,
            IEnumerable<Cell> oldOccupiedCells) : base(sender)
        {
            Entity = entity;
            _oldOccupiedCells = oldOccupiedCells;
        }
    }

    public class EntityFlippedMessage : MessageBase
    {
        public readonly GameEntity Entity;
        public IEnumerable<Cell> OldOccupiedCells { get { return _oldOccupiedCells; } }
        private readonly IEnumerable<Cell> _oldOccupiedCells;
        public EntityFlippedMessage(
            object sender,
            GameEntity entity,
            IEnumerable<Cell> oldOccupiedCells) : base(sender)
        {
            Entity = entity;
            _oldOccupiedCells = oldOccupiedCells; 
        }
    }

    public class EntityMovedMessage : MessageBase
    {
        /// <summary>
        /// Old and New can only be assigned inside this class, and are set solely by the
        /// constructor.
        /// </summary>
        public Cell Old { get; private set; }
        public Cell New { get; private set; }
        public readonly GameEntity Entity;
        public IEnumerable<Cell> OldOccupiedCells { get { return _oldOccupiedCells; } }
        private readonly IEnumerable<Cell> _oldOccupiedCells;
        public EntityMovedMessage(
            object sender,
            GameEntity entity,
            Cell old,
            Cell @new,
            IEnumerable<Cell> oldOccupiedCells) : base(sender)
        {
            Old = old;
            // The @ prefix lets the keyword new be used as a parameter name.
            New = @new;
            Entity = entity;
            _oldOccupiedCells = oldOccupiedCells;
        }
    }

    public class EntitiesRemovedMessage : MessageBase
    {
        /// <summary>
        /// Unlike EntitiesAddedMessage, this message carries no layer.
        /// </summary>
        public readonly IEnumerable<GameEntity> Entities;
        public EntitiesRemovedMessage(
            object sender,
            IEnumerable<GameEntity> entities) : base(sender)
        {
            Entities = entities;
        }
    }

    public class EntityStateChangedMessage : MessageBase
    {
        public readonly GameEntity Entity;
        /// <summary>
        /// Carries only the entity, with no record of its previous state.
        /// </summary>
        public EntityStateChangedMessage(object sender, GameEntity entity) : base(sender) { Entity = entity; }
    }
}
