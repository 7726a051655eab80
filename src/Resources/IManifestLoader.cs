namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Loads a manifest, handing each of its elements to the loader added for its name.
    /// </summary>
    public interface IManifestLoader
    {
        void LoadManifest(string data);
        void AddLoader(string elementName, IGraphLoader loader);
    }
}
