namespace GalsaNia.Core.Application
{
    /// <summary>
    /// The phase in which an IInitializable is initialized.
    /// </summary>
    public enum InitPriority
    {
        Init
    }
}
