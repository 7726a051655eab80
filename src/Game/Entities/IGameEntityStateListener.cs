namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// A module told when its entity's state changes.
    /// </summary>
    public interface IGameEntityStateListener
    {
        void OnEntityStateChanged(GameEntityState oldState, GameEntityState newState);
    }
}
