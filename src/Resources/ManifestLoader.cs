/*
 * Parses manifest text into a graph rooted at a "manifest" element and hands its child nodes to
 * the loaders registered by element name. As a resource type handler, it decodes the raw bytes as
 * UTF-8, loads them synchronously, then yields once.
 */
using System.Collections;
using System.Text;

namespace GalsaNia.Core.Resources
{
	public class ManifestLoader : IManifestLoader, IResourceTypeHandler
    {
		public readonly IGraphSerializerFactory GraphSerializerFactory;
		public readonly LoaderCollection ManifestLoaders;

		public ManifestLoader(IGraphSerializerFactory factory)
		{
			GraphSerializerFactory = factory;
            ManifestLoaders = new LoaderCollection();
		}

		public void LoadManifest(string data)
		{
			var manifest = GraphSerializerFactory.CreateSerializer("manifest", data);
            ManifestLoaders.Load(manifest);
		}

		public void AddLoader(string elementName, IGraphLoader loader)
		{
			ManifestLoaders.AddLoader(elementName, loader);
		}

		public IEnumerator Handle(ResourceDefinition def, object data)
		{
			var encoding = new UTF8Encoding();
			// data must be a byte array; any other type makes the cast throw.
			var xml = encoding.GetString((byte[])data);
			LoadManifest(xml);

			yield return null;
		}
	}
}
