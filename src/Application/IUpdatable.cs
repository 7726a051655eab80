namespace GalsaNia.Core.Application
{
    /// <summary>
    /// An object updated by an IUpdater; returning false takes it off the updater.
    /// </summary>
    public interface IUpdatable
    {
        bool TimedUpdate(float dtime);
    }
}
