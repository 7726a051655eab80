namespace GalsaNia.Core.Application
{
    /// <summary>
    /// Holds IUpdatable objects and updates them on request.
    /// </summary>
    public interface IUpdater
    {
        void AddUpdatable(IUpdatable updatable);
        void RemoveUpdatable(IUpdatable updatable);
        void Update(float dtime);
    }
}
