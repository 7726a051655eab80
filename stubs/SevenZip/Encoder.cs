/*
 * Stand-in for the 7-Zip SDK's LZMA Encoder, handing the work on to SharpCompress's LzmaStream.
 * WriteCoderProperties writes the five property bytes of that stream's encoder, and Code
 * compresses inSize bytes of the input onto the output, which it leaves open.
 */
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
    public class Encoder
    {
        private readonly LzmaEncoderProperties _properties = new LzmaEncoderProperties();

        public void WriteCoderProperties(Stream outStream)
        {
            byte[] properties = new LzmaStream(_properties, false, Stream.Null).Properties;
            outStream.Write(properties, 0, properties.Length);
        }

        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            using (var lzmaStream = new LzmaStream(_properties, false, outStream))
            {
                byte[] buffer = new byte[4096];
                long remaining = inSize;
                while (remaining > 0)
                {
                    int read = inStream.Read(buffer, 0, (int)System.Math.Min(buffer.Length, remaining));
                    if (read <= 0)
                        break;
                    lzmaStream.Write(buffer, 0, read);
                    remaining -= read;
                }
            }
        }
    }
}
