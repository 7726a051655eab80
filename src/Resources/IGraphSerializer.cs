/*
 * Interface for reading and editing one node of a tree of named nodes: its attributes by name,
 * typed attributes with a default, children by name, index or path, a link to its parent, and its
 * text as a string or XML.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// A node of a data graph, such as an element of a manifest, with its attributes and children.
    /// </summary>
    public interface IGraphSerializer
    {
        string Name { get; }
        string Text { get; set; }

        IEnumerable<KeyValuePair<string, string>> GetAttributes();
        bool HasAttribute(string attribute);
        /// <summary>
        /// Returns defaultValue, an empty string unless one is given, when the attribute is absent.
        /// </summary>
        string GetAttribute(string attribute, string defaultValue = "");
        /// <summary>
        /// T must be IConvertible, so the attribute's text can be converted to it; the default is
        /// default(T), for example 0 for int.
        /// </summary>
        T GetAttribute<T>(string attribute, T defaultValue = default(T)) where T : IConvertible;
        void SetAttribute(string attribute, string value);
        void SetAttribute(string attribute, object value);

        IGraphSerializer FindChildNode(string name, string attribute, string value);
        IGraphSerializer GetChildNode(string xpath);
        IGraphSerializer GetChildNode(string xpath, int index);
        IEnumerable<IGraphSerializer> GetChildNodes(string xpath);
        IEnumerable<IGraphSerializer> GetChildNodes();
        IGraphSerializer GetParent();
        IGraphSerializer CreateChildNode(string nodeName);
        void RemoveChildNode(IGraphSerializer serializer);

        string GetAsString(string lineEndings = null);
        string OuterXml();
        string InnerXml();
    }
}
