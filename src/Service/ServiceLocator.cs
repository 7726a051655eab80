/*
 * Holds one process-wide IServiceLocator that can be assigned only while no non-null instance is
 * stored. ServiceDependency is a property attribute that carries a service name.
 */
using System;

namespace GalsaNia.Core.Service
{
    [AttributeUsage(System.AttributeTargets.Property)]
    public class ServiceDependency : Attribute
    {
        public string serviceName;
        public ServiceDependency(string serviceName)
        {
            this.serviceName = serviceName;
        }
    }

    public static class ServiceLocator
    {
        static IServiceLocator _instance;

        public static IServiceLocator Instance
        {
            get { return _instance; }
            // A null assignment leaves _instance null, so a later non-null assignment still
            // succeeds.
            set { if (_instance != null) throw new Exception("Only one service Locator may be set!"); _instance = value; }
        }
    }
}
