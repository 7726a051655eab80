namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Whether a resource has been loaded.
    /// </summary>
    public enum ResourceState
    {
        Unloaded,
        Loaded
    }
}
