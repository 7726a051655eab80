namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Fetches the data of a resource and hands it to the resource's type handler.
    /// </summary>
    public interface IResourceLoader
    {
        void LoadResource(ResourceDefinition def);
    }
}
