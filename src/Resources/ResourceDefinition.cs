/*
 * Holds one resource's manifest attributes, its resolved type handler and its current load state,
 * as filled in by ResourceManager.
 */
namespace GalsaNia.Core.Resources
{
	public class ResourceDefinition
	{
		public string name;
		public string loader;
		public string location;
		public string type;
		public bool preload;
		public IResourceTypeHandler typeHandler;
		public bool isAssetBundle;
		public ResourceState state;
        public bool lowMem;
	}
}
