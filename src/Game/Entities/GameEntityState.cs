namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// The state of a GameEntity.
    /// </summary>
    public enum GameEntityState
    {
        Undefined
    }
}
