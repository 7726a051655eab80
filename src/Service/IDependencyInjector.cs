namespace GalsaNia.Core.Service
{
    /// <summary>
    /// Fills the dependencies of an object that was built elsewhere.
    /// </summary>
    public interface IDependencyInjector
    {
        void InjectDependencies(object instance);
    }
}
