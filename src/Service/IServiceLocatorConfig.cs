namespace GalsaNia.Core.Service
{
    /// <summary>
    /// Registers services on a ServiceManager when it is constructed.
    /// </summary>
    public interface IServiceLocatorConfig
    {
        void ConfigureServiceLocator(ServiceManager serviceManager);
    }
}
