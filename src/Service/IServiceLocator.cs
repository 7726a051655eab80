using System;

namespace GalsaNia.Core.Service
{
    /// <summary>
    /// Finds registered services by type and key.
    /// </summary>
    public interface IServiceLocator
    {
        bool HasService(Type service, string key);
        bool HasService(string key);
        bool HasService<T>();
        bool HasService<T>(string key);
        T GetService<T>();
        T GetService<T>(string key);
    }
}
