namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Loads what a node of a manifest describes.
    /// </summary>
    public interface IGraphLoader
    {
        void Load(IGraphSerializer data);
    }
}
