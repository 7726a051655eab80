/*
 * Dispatches each direct child node of a graph to the loader registered under that node's element
 * name, skipping nodes that have no loader. Registering a second loader under the same name
 * replaces the first.
 */
using System.Collections.Generic;

namespace GalsaNia.Core.Resources
{
    public class LoaderCollection : IGraphLoader
    {
        private Dictionary<string, IGraphLoader> _loaders = new Dictionary<string, IGraphLoader>();

        public LoaderCollection()
        {
        }

        public void AddLoader(string elementName, IGraphLoader loader)
        {
            _loaders[elementName] = loader;
        }

        public void RemoveLoader(string elementName)
        {
            if (_loaders.ContainsKey(elementName))
                _loaders.Remove(elementName);
        }

        public void Load(IGraphSerializer data)
        {
            // The XPath "*" selects every direct child element, whatever its name.
            foreach (var node in data.GetChildNodes("*"))
            {
                var name = node.Name;
                if (_loaders.ContainsKey(name))
                {
                    _loaders[name].Load(node);
                }
            }
        }
    }
}
