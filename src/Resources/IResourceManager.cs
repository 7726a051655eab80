namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Knows the resources that manifests define, and loads them through their loaders.
    /// </summary>
    public interface IResourceManager
    {
        ResourceDefinition GetResourceDefinition(string name);
        void LoadResource(string name);
        void AddResourceLoader(string location, IResourceLoader loader);
        void AddResourceTypeHandler(string type, IResourceTypeHandler handler);
        bool IsPreloadDone { get; }
    }
}
