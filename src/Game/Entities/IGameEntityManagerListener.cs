namespace GalsaNia.Core.Game.Entities
{
    /// <summary>
    /// A module told when its entity gets another entity manager.
    /// </summary>
    public interface IGameEntityManagerListener
    {
        void OnNewEntityManager(IEntityManager oldManager);
    }
}
