// Stand-in for ComponentAce zlib (the compression is handed to System.IO.Compression.ZLibStream): ZOutputStream, zlibConst.
using System.IO;
using System.IO.Compression;

namespace ComponentAce.Compression.Libs.zlib
{
    public sealed class zlibConst
    {
        public const int Z_BEST_COMPRESSION = 9;
    }

    /// <summary>
    /// Compresses what is written into zlib format (RFC 1950) on the wrapped stream. Close ends the
    /// zlib stream and closes the wrapped stream.
    /// </summary>
    public class ZOutputStream
    {
        private ZLibStream m_Stream;

        public ZOutputStream(Stream output, int level)
        {
            CompressionLevel compressionLevel = CompressionLevel.Optimal;
            if (level == 0)
            {
                compressionLevel = CompressionLevel.NoCompression;
            }
            else if (level >= 1 && level <= 3)
            {
                compressionLevel = CompressionLevel.Fastest;
            }
            else if (level >= 8)
            {
                compressionLevel = CompressionLevel.SmallestSize;
            }
            m_Stream = new ZLibStream(output, compressionLevel);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            m_Stream.Write(buffer, offset, count);
        }

        public void Close()
        {
            m_Stream.Close();
        }
    }
}
