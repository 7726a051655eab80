using System.IO;

namespace GalsaNia.Core.Resources
{
	/// <summary>
	/// Loads a resource from the file at its location: hands the file's bytes to the resource's
	/// type handler, if it has one, runs the handler to its end and marks the resource loaded.
	/// </summary>
	public class FileResourceLoader : IResourceLoader
	{
		public void LoadResource(ResourceDefinition def)
		{
			var data = File.ReadAllBytes(def.location);
			if (def.typeHandler != null)
			{
				var routine = def.typeHandler.Handle(def, data);
				while (routine.MoveNext())
				{
				}
			}
			def.state = ResourceState.Loaded;
		}
	}
}
