/*
 * Creates XML-backed graph serializers, either empty or parsed from text, and converts a graph to
 * and from compressed Base64. The packed bytes are the 5 LZMA coder property bytes, then the
 * 8-byte length of the uncompressed UTF-8 text, then the LZMA stream. Unpacking reads that layout
 * back and parses the result, using "manifest" as the default root name.
 */
using System;
using System.Xml;
using System.IO;
using SevenZip.Compression.LZMA;

namespace GalsaNia.Core.Resources
{
	public class XmlGraphSerializerFactory : IGraphSerializerFactory
	{
		public IGraphSerializer CreateSerializer(string rootnodename)
		{
			var xdoc = new XmlDocument();
			var root = xdoc.CreateElement(rootnodename);
			xdoc.AppendChild(root);
			return new XmlHelper(root);
		}

		public IGraphSerializer CreateSerializer(string rootnodename, string data)
		{
			var xdoc = new XmlDocument();
			xdoc.LoadXml(data);

			// The indexer returns the first child element with this name, so the document's root
			// element must have rootnodename as its name.
			return new XmlHelper(xdoc[rootnodename]);
		}

		public string PackBase64(IGraphSerializer dataNode)
		{
			var inStream = new MemoryStream();
			var sw = new StreamWriter(inStream, System.Text.Encoding.UTF8);
			// Fixed "\r\n" line endings keep the packed text the same on every platform.
			sw.Write(dataNode.GetAsString("\r\n"));
			sw.Flush();
			// Rewinds so that both the encoder and the length read on the next line cover all of
			// the written text.
			inStream.Seek(0, SeekOrigin.Begin);

			var outStream = new MemoryStream();
			var coder = new Encoder();
			coder.WriteCoderProperties(outStream);
			// The 8 bytes of the long length sit right after the properties, which is where
			// UnpackBase64 reads them.
			outStream.Write(System.BitConverter.GetBytes(inStream.Length), 0, 8);
			coder.Code(inStream, outStream, inStream.Length, -1, null);
			outStream.Flush();
			return Convert.ToBase64String(outStream.ToArray());
		}

		public IGraphSerializer UnpackBase64(string data, string rootNode = "manifest")
		{
			byte[] buffer = Convert.FromBase64String(data);

			MemoryStream inStream = new MemoryStream(buffer);
			MemoryStream outStream = new MemoryStream();

			byte[] properties = new byte[5];
			inStream.Read(properties, 0, 5);

			byte[] fileLengthBytes = new byte[8];
			inStream.Read(fileLengthBytes, 0, 8);
			long fileLength = BitConverter.ToInt64(fileLengthBytes, 0);

			Decoder coder = new Decoder();
			coder.SetDecoderProperties(properties);
			// fileLength tells the decoder how many uncompressed bytes to produce.
			coder.Code(inStream, outStream, inStream.Length, fileLength, null);
			outStream.Flush();
			
			outStream.Seek(0, SeekOrigin.Begin);
			StreamReader sr = new StreamReader(outStream, System.Text.Encoding.UTF8);
			var xml = sr.ReadToEnd();

			return CreateSerializer(rootNode, xml);
		}
	}
}
