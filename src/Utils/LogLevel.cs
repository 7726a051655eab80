namespace GalsaNia.Core.Utils
{
    /// <summary>
    /// The level of a Logger line.
    /// </summary>
    public enum LogLevel
    {
        Log,
        Warning,
        Error
    }
}
