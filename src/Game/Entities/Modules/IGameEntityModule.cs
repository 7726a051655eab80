namespace GalsaNia.Core.Game.Entities.Modules
{
    /// <summary>
    /// A module that holds the entity it belongs to.
    /// </summary>
    public interface IGameEntityModule
    {
        GameEntity Owner { get; set; }
    }
}
