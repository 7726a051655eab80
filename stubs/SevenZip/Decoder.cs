/*
 * Stand-in for the 7-Zip SDK's LZMA Decoder: SharpCompress's LZMA decoder has the very members the
 * library calls (SetDecoderProperties and Code), so this is only that class under the SDK's name.
 */
namespace SevenZip.Compression.LZMA
{
    public class Decoder : SharpCompress.Compressors.LZMA.Decoder
    {
    }
}
