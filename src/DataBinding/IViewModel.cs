namespace GalsaNia.Core.DataBinding
{
    /// <summary>
    /// Marks a view model.
    /// </summary>
    public interface IViewModel
    {
    }
}
