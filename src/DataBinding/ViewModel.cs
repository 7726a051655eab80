namespace GalsaNia.Core.DataBinding
{
    /// <summary>
    /// Base class for ViewModel
    /// </summary>
    public abstract class ViewModel : IViewModel
    {
        protected ViewModel()
        {

        }
    }
}
