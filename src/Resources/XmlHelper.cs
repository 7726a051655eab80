/*
 * Wraps one XmlElement together with its owning document as a graph node. Navigation methods wrap
 * each result in a new XmlHelper over the same document, so edits made through any wrapper change
 * the one shared tree. Attribute reads return a default when the attribute is absent, and typed
 * reads convert the text, with enums accepting either numbers or names. GetAsString writes out the
 * whole owning document, not just this element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;

namespace GalsaNia.Core.Resources
{
	public class XmlHelper : IGraphSerializer
	{
		private XmlElement xml;
		/// <summary>
		/// New child elements must be created by the owning document before they can be appended.
		/// </summary>
		private XmlDocument doc;

		public XmlHelper(XmlElement xml)
		{
			this.xml = xml;
			this.doc = xml.OwnerDocument;
		}

		public string Name
		{
			get { return xml.LocalName; }
		}

		public string Text
		{
			get { return xml.InnerText; }
			set { xml.InnerText = value; }
		}

		public IEnumerable<KeyValuePair<string, string>> GetAttributes()
		{
			foreach (XmlAttribute attribute in xml.Attributes)
			{
				yield return new KeyValuePair<string,string>(attribute.Name, attribute.Value);
			}
		}

		public bool HasAttribute(string attribute)
		{
			return xml.HasAttribute(attribute);
		}

		public string GetAttribute(string attribute, string defaultValue = "")
		{
			if (xml.HasAttribute(attribute))
				return xml.Attributes[attribute].Value;
			return defaultValue;
		}

		public T GetAttribute<T>(string attribute, T defaultValue = default(T)) where T : IConvertible
		{
			if (xml.HasAttribute(attribute))
			{
				if (typeof(T).IsEnum)
				{
					var strValue = xml.Attributes[attribute].Value;
					int intConvertible;
					// For example, "2" converts through Enum.ToObject to the member with value 2,
					// while "Red" goes through Enum.Parse, which is case-sensitive and throws on
					// unknown names.
					var isInt = int.TryParse(strValue, out intConvertible);
					

					if (isInt)
						return (T)Enum.ToObject(typeof(T), intConvertible);
					else
						return (T)Enum.Parse(typeof(T), strValue);
				}

				else
					return (T) Convert.ChangeType(xml.Attributes[attribute].Value, typeof(T));
			}
			else
			{
				return defaultValue;
			}
		}

		public void SetAttribute(string attribute, string value)
		{
			xml.SetAttribute(attribute, value);
		}

		public void SetAttribute(string attribute, object value)
		{
			// Enums are written as their numeric value, which the numeric branch of
			// GetAttribute<T> reads back.
			if (value.GetType().IsEnum)
				xml.SetAttribute(attribute, ((int)value).ToString());
			else
				xml.SetAttribute(attribute, value.ToString());
		}

		public IGraphSerializer FindChildNode(string name, string attribute, string value)
		{
			// .// searches descendants at any depth and returns the first match; the value is
			// quoted with ToXPathLiteral.
			var node = xml.SelectSingleNode(string.Format(".//{0}[@{1}={2}]", name, attribute, ToXPathLiteral(value))) as XmlElement;
			if (node != null)
				return new XmlHelper(node);
			return null;
		}

		/// <summary>
		/// XPath 1.0 literals have no escape character, so the value is wrapped in whichever quote
		/// it lacks. If it has both, it is split with concat: a'b"c becomes concat('a',"'",'b"c').
		/// </summary>
		private static string ToXPathLiteral(string value)
		{
			if (value == null)
				value = "";
			if (!value.Contains("'"))
				return "'" + value + "'";
			if (!value.Contains("\""))
				return "\"" + value + "\"";
			return "concat('" + value.Replace("'", "',\"'\",'") + "')";
		}

		public IGraphSerializer GetChildNode(string xpath)
		{
			var node = xml.SelectSingleNode(xpath) as XmlElement;
            return node == null ? null : new XmlHelper(node);
		}

		public IGraphSerializer GetChildNode(string xpath, int index)
		{
			// The XmlNodeList indexer returns null when index is past the end, so this returns
			// null rather than throwing.
			var node = xml.SelectNodes(xpath)[index] as XmlElement;
			if (node != null)
				return new XmlHelper(node);
			return null;
		}

		public IEnumerable<IGraphSerializer> GetChildNodes(string xpath)
		{
			// Each match is cast to XmlElement, so an XPath that selects text or attribute nodes
			// throws.
			foreach (XmlElement node in xml.SelectNodes(xpath))
			{
				yield return new XmlHelper(node);
			}
		}

		public IEnumerable<IGraphSerializer> GetChildNodes()
		{
			// OfType keeps only element children, skipping text and comment nodes.
			foreach (XmlElement node in xml.ChildNodes.OfType<XmlElement>())
			{
				yield return new XmlHelper(node);
			}
		}

		public IGraphSerializer GetParent()
		{
			var parent = xml.ParentNode as XmlElement;
			return parent == null ? null : new XmlHelper(parent);
		}

		public IGraphSerializer CreateChildNode(string nodeName)
		{
			var child = doc.CreateElement(nodeName);
			xml.AppendChild(child);
			return new XmlHelper(child);
		}

		public string GetAsString(string lineEndings = null)
		{
			if (lineEndings == null)
				lineEndings = Environment.NewLine;
			var sb = new StringWriter();
			var settings = new XmlWriterSettings();
			settings.NewLineChars = lineEndings;
			settings.Indent = true;
			settings.Encoding = System.Text.Encoding.UTF8;
			settings.OmitXmlDeclaration = true;
			var writer = XmlWriter.Create(sb, settings);
			// Writes the whole document, so calling this on a child node still returns the full
			// tree.
			doc.WriteTo(writer);
			writer.Flush();
			writer.Close();
			return sb.ToString();
		}

		public void RemoveChildNode(IGraphSerializer serializer)
		{
			// Only a direct child that is an XmlHelper is removed; anything else is ignored.
			if (!(serializer is XmlHelper))
				return;
			var helper = (XmlHelper)serializer;
			var list = xml.ChildNodes.Cast<XmlNode>();
			if (!list.Contains(helper.xml))
				return;
			xml.RemoveChild(helper.xml);
		}

		public string OuterXml()
		{
			return xml.OuterXml;
		}

		public string InnerXml()
		{
			return xml.InnerXml;
		}

		public override string ToString()
		{
			return xml.OuterXml;
		}
	}
}
