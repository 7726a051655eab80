/*
 * Registers resources from "resource" nodes and passes each load request to the loader named in
 * the resource's definition. A request for a name that is not yet registered is remembered and
 * carried out once a definition with that name is registered. Preload definitions start loading as
 * soon as they are registered. This class itself only ever sets a definition's state to Unloaded.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.Core.Resources
{
	public class ResourceManager : IGraphLoader, IResourceManager
	{
		private Dictionary<string, ResourceDefinition> _resources;
		private Dictionary<string, IResourceLoader> _loaders;
    	private Dictionary<string, IResourceTypeHandler> _typeHandlers;
        private HashSet<string> _unknownRequestedResources;

		public ResourceManager()
		{
			_resources = new Dictionary<string, ResourceDefinition>();
			_loaders = new Dictionary<string, IResourceLoader>();
			_typeHandlers = new Dictionary<string, IResourceTypeHandler>();
            _unknownRequestedResources = new HashSet<string>();
		}

		/// <summary>
		/// The handler is looked up from the type on every call, so a handler added after
		/// registration is still found; an unknown type leaves typeHandler null.
		/// </summary>
		public ResourceDefinition GetResourceDefinition(string name)
		{
			if (!_resources.ContainsKey(name))
				return null;
			var res = _resources[name];
			IResourceTypeHandler handler;
			_typeHandlers.TryGetValue(res.type, out handler);
			res.typeHandler = handler;
			return res;
		}

		public void LoadResource(string name)
		{
            var res = GetResourceDefinition(name);
            // Only an Unloaded resource starts a load, so a resource already in any other state is
            // not loaded twice.
            if (res != null && res.state != ResourceState.Unloaded)
                return;

            if (res != null)
            {
                // A loader must already be registered under res.loader, or the dictionary indexer
                // throws.
                _loaders[res.loader].LoadResource(res);
            }
            else
            {
                _unknownRequestedResources.Add(name);
            }

		}

		public void AddResourceLoader(string location, IResourceLoader loader)
		{
			_loaders[location] = loader;
		}

		public void AddResourceTypeHandler(string type, IResourceTypeHandler handler)
		{
			_typeHandlers[type] = handler;
		}

		public void Load(IGraphSerializer element)
		{
			foreach (var resourceNode in element.GetChildNodes("resource"))
			{
				RegisterResource(resourceNode);
			}
		}

		private void RegisterResource(IGraphSerializer resourceNode)
		{
			var def = new ResourceDefinition();
			// Falls back to the url when there is no name attribute.
			def.name = resourceNode.GetAttribute("name", resourceNode.GetAttribute("url", ""));
			def.loader = resourceNode.GetAttribute("loader", "");
			def.type = resourceNode.GetAttribute("type", "");
			// Any name containing "scatter", for example "forest_scatter_01", has its type forced
			// to multispriteSpritesheet, overriding the type attribute.
			if (def.name.Contains("scatter")) def.type = "multispriteSpritesheet";
			def.location = resourceNode.GetAttribute("url", "");
			// bool.Parse accepts only "true" or "false", in any case, and throws on other text;
			// lowmem defaults to true, the other two flags to false.
			def.preload = bool.Parse(resourceNode.GetAttribute("preload", "false"));
	    	def.isAssetBundle = bool.Parse(resourceNode.GetAttribute("assetbundle", "false"));
	    	def.lowMem = bool.Parse(resourceNode.GetAttribute("lowmem", "true"));

			RegisterResource(def);
		}

		private void RegisterResource(ResourceDefinition def)
		{
			// A later definition with the same name overwrites the earlier one and resets it to
			// Unloaded.
			_resources[def.name] = def;
			def.state = ResourceState.Unloaded;

            // The else-if means a resource that was both requested earlier and marked preload is
            // loaded only once.
            if (_unknownRequestedResources.Contains(def.name))
            {
                _unknownRequestedResources.Remove(def.name);
                LoadResource(def.name);
            }
			else if (def.preload)
				LoadResource(def.name);
		}

		public bool IsPreloadDone
		{
		    get
		    {
		       // With no preload resources this is true, since All over an empty sequence returns
		       // true.
		       return _resources.Values.Where(each => each.preload).All(each => each.state == ResourceState.Loaded);
		    }
		}
	}
}
