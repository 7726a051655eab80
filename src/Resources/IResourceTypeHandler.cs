using System.Collections;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Turns the loaded data of a resource of one type into what the game uses; the returned
    /// routine is run to its end.
    /// </summary>
    public interface IResourceTypeHandler
    {
        IEnumerator Handle(ResourceDefinition def, object data);
    }
}
