/*
 * Tests resource loading: a manifest tree read from temporary XML files through ResourceManager,
 * ManifestLoader and FileResourceLoader, LoaderCollection dispatch by element name, LZMA packing
 * of a serializer to Base64, the serializer's read and edit helpers, and Definitions where a later
 * key replaces an earlier one. The shared factory field creates every serializer used here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GalsaNia.Core.Resources;
using Xunit;

namespace GalsaNia.Core.Tests
{
    public class ResourceTests
    {
        private readonly XmlGraphSerializerFactory _factory = new XmlGraphSerializerFactory();

        /// <summary>
        /// Records the element name followed by its x attribute for each element handed to it, so a
        /// test can see which elements arrived and in what order.
        /// </summary>
        private class RecordingLoader : IGraphLoader
        {
            public readonly List<string> Loaded = new List<string>();

            public void Load(IGraphSerializer data)
            {
                Loaded.Add(data.Name + data.GetAttribute("x"));
            }
        }

        /// <summary>
        /// Wraps AddDefinition in a public Add so the test can fill the table from outside.
        /// </summary>
        private class Names : Definitions<string, int>
        {
            public void Add(string key, int value)
            {
                AddDefinition(key, value);
            }
        }

        /// <summary>
        /// Builds one resource element of type manifest read by the file loader; the flag is
        /// written lower-case, as true or false.
        /// </summary>
        private static string Resource(string name, string file, bool preload)
        {
            return "<resource name=\"" + name + "\" url=\"" + file + "\" type=\"manifest\" loader=\"file\" preload=\"" + preload.ToString().ToLower() + "\"/>";
        }

        [Fact]
        public void ManifestTreeLoadsThroughTheResourceManager()
        {
            // A new folder under the temp path on each run, deleted in finally even when an
            // assertion fails.
            string folder = Path.Combine(Path.GetTempPath(), "resources-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string root = Path.Combine(folder, "root.xml"), second = Path.Combine(folder, "second.xml"), leaf = Path.Combine(folder, "leaf.xml");
                File.WriteAllText(leaf, "<manifest/>");
                // Root names second with preload on; second names third and fourth-ä, both
                // pointing at the empty leaf manifest and not preloaded.
                File.WriteAllText(second, "<manifest><resources>" + Resource("third", leaf, false) + Resource("fourth-ä", leaf, false) + "</resources></manifest>");
                File.WriteAllText(root, "<manifest><resources>" + Resource("second", second, true) + "</resources></manifest>");
                var resources = new ResourceManager();
                var manifestLoader = new ManifestLoader(_factory);
                // The manifest loader hands resources elements to the manager, and the manager
                // hands manifest-type resources back to the manifest loader, so one manifest can
                // name further manifests; the file loader reads each one from its url.
                manifestLoader.AddLoader("resources", resources);
                resources.AddResourceTypeHandler("manifest", manifestLoader);
                resources.AddResourceLoader("file", new FileResourceLoader());

                // fourth-ä is asked for before any manifest declares it; the assertion below finds
                // it Loaded after root is read, so a request for a name not yet defined is kept
                // until the name appears.
                resources.LoadResource("fourth-ä");
                // Root is loaded directly, outside the manager, so it has no definition of its
                // own; reading it declares second, whose preload flag makes the manager load it,
                // which in turn declares third and fourth-ä.
                new FileResourceLoader().LoadResource(new ResourceDefinition { location = root, typeHandler = manifestLoader });

                Assert.True(resources.IsPreloadDone);
                Assert.Equal(ResourceState.Loaded, resources.GetResourceDefinition("second").state);
                Assert.Equal(ResourceState.Unloaded, resources.GetResourceDefinition("third").state);
                Assert.Equal(ResourceState.Loaded, resources.GetResourceDefinition("fourth-ä").state);
                // A name that no manifest declared gives null rather than an exception.
                Assert.Null(resources.GetResourceDefinition("fifth"));
                // A resource that was not preloaded loads on demand.
                resources.LoadResource("third");
                Assert.Equal(ResourceState.Loaded, resources.GetResourceDefinition("third").state);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void LoaderCollectionHandsOnlyElementsWithALoader()
        {
            var loaders = new LoaderCollection();
            var loader = new RecordingLoader();
            // The same loader is registered under a and b and then b is removed, so only the two a
            // elements reach it, in document order, and b and c are skipped without error.
            loaders.AddLoader("a", loader);
            loaders.AddLoader("b", loader);
            loaders.RemoveLoader("b");

            loaders.Load(_factory.CreateSerializer("manifest", "<manifest><a x='1'/><b/><c/><a x='2'/></manifest>"));

            Assert.Equal(new[] { "a1", "a2" }, loader.Loaded);
        }

        [Fact]
        public void PackThenUnpackGivesTheSameXml()
        {
            var manifest = _factory.CreateSerializer("manifest", "<manifest><resources><resource name='a' url='b'/></resources></manifest>");
            var properties = new MemoryStream();
            // The first five bytes of the packed form must equal the property bytes a default LZMA
            // encoder writes.
            new SevenZip.Compression.LZMA.Encoder().WriteCoderProperties(properties);

            string packed = _factory.PackBase64(manifest);
            byte[] bytes = Convert.FromBase64String(packed);

            Assert.Equal(properties.ToArray(), bytes.Take(5));
            // The next eight bytes hold the uncompressed length as a 64-bit number: the three-byte
            // UTF-8 preamble plus the XML text with CRLF line ends.
            Assert.Equal(Encoding.UTF8.GetPreamble().Length + Encoding.UTF8.GetByteCount(manifest.GetAsString("\r\n")), BitConverter.ToInt64(bytes, 5));
            // Unpacking gives back the same XML text.
            Assert.Equal(manifest.GetAsString(), _factory.UnpackBase64(packed).GetAsString());
        }

        public enum Kind
        {
            Plain,
            Fancy
        }

        [Fact]
        public void XmlHelperReadsAndEditsNodes()
        {
            // The &apos; entity is read back as an apostrophe, which is why FindChildNode below
            // matches it's.
            var root = _factory.CreateSerializer("root", "<root n='5' k='Fancy' i='0'><item name='it&apos;s'/><item name='b'><sub/></item></root>");

            Assert.Equal("5", root.GetAttribute("n"));
            // A missing attribute returns the given default.
            Assert.Equal("none", root.GetAttribute("missing", "none"));
            Assert.Equal(5, root.GetAttribute<int>("n"));
            Assert.Equal(Kind.Fancy, root.GetAttribute<Kind>("k"));
            // i='0' parses to the enum value 0, Plain, so the default Fancy is not used.
            Assert.Equal(Kind.Plain, root.GetAttribute<Kind>("i", Kind.Fancy));
            // A slash-separated path walks down through children.
            Assert.Equal("sub", root.GetChildNode("item/sub").Name);
            // The number picks the second item element, counting from 0.
            Assert.Equal("b", root.GetChildNode("item", 1).GetAttribute("name"));
            Assert.Equal(2, root.GetChildNodes().Count());
            // Comment nodes are not counted as children.
            Assert.Single(_factory.CreateSerializer("a", "<a><!-- note --><b/></a>").GetChildNodes());
            Assert.NotNull(root.FindChildNode("item", "name", "it's"));
            Assert.Null(root.FindChildNode("item", "name", "c"));

            var created = root.CreateChildNode("extra");
            // Through the object overload the enum is written as its number, 1, not as the name
            // Fancy.
            created.SetAttribute("k", (object)Kind.Fancy);
            Assert.Equal("1", root.GetChildNode("extra").GetAttribute("k"));
            // Only the first item is removed; the output uses the given line break and two-space
            // indentation and keeps the attribute order.
            root.RemoveChildNode(root.GetChildNode("item"));
            Assert.Equal("<root n=\"5\" k=\"Fancy\" i=\"0\">\n  <item name=\"b\">\n    <sub />\n  </item>\n  <extra k=\"1\" />\n</root>", root.GetAsString("\n"));
        }

        [Fact]
        public void LaterDefinitionWinsAndAMissingKeyThrows()
        {
            var names = new Names();
            names.Add("a", 1);
            // The second Add replaces 1 with 2 and leaves a single key; an unknown key throws a
            // plain Exception, since Assert.Throws demands that exact type.
            names.Add("a", 2);

            Assert.Equal(2, names.GetEntry("a"));
            Assert.Equal(new[] { "a" }, names.GetKeys());
            Assert.Throws<Exception>(() => names.GetEntry("b"));
        }
    }
}
