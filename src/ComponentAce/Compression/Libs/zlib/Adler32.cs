/*
 * Computes the Adler-32 checksum used by zlib and keeps a running value, so data can be fed in
 * over several calls. The value packs two sums, each kept modulo 65521: s1 is one plus the byte
 * total and sits in the low 16 bits; s2 is the total of every s1 and sits in the high 16 bits.
 */
namespace ComponentAce.Compression.Libs.zlib
{

    internal sealed class Adler32
	{
		// largest prime smaller than 65536
		private const int BASE = 65521;
		// NMAX is the largest n such that 255n(n+1)/2 + (n+1)(BASE-1) <= 2^32-1
		private const int NMAX = 5552;

		/// <summary>
		/// Pass 1 as adler to start a checksum, then feed each result back in as adler for the next
		/// block. Example: adler 1 with bytes {1, 2} gives s1 = 1+1+2 = 4 and s2 = 2+4 = 6, so it
		/// returns (6 &lt;&lt; 16) | 4 = 393220.
		/// </summary>
		internal long adler32(long adler, byte[] buf, int index, int len)
		{
			if (buf == null)
			{
				// A null buffer yields 1, the starting checksum, whatever adler was passed.
				return 1L;
			}
	        long s1 = adler & 0xffff;
	        long s2 = (adler >> 16) & 0xffff;
            while (len > 0)
            {
		        // Each pass takes at most NMAX bytes so s2 stays within 2^32-1 before the modulo
		        // below. Bytes are summed sixteen at a time, and the rest of the chunk one at a
		        // time.
		        int k = len < NMAX ? len : NMAX;
				len -= k;
                while (k >= 16)
                {
		            s1 += buf[index++] & 0xff; s2 += s1;
                    s1 += buf[index++] & 0xff; s2 += s1;
                    s1 += buf[index++] & 0xff; s2 += s1;
                    s1 += buf[index++] & 0xff; s2 += s1;
                    s1 += buf[index++] & 0xff; s2 += s1;
                    s1 += buf[index++] & 0xff; s2 += s1;
                    s1 += buf[index++] & 0xff; s2 += s1;
                    s1 += buf[index++] & 0xff; s2 += s1;
                    s1 += buf[index++] & 0xff; s2 += s1;
                    s1 += buf[index++] & 0xff; s2 += s1;
                    s1 += buf[index++] & 0xff; s2 += s1;
                    s1 += buf[index++] & 0xff; s2 += s1;
                    s1 += buf[index++] & 0xff; s2 += s1;
                    s1 += buf[index++] & 0xff; s2 += s1;
                    s1 += buf[index++] & 0xff; s2 += s1;
                    s1 += buf[index++] & 0xff; s2 += s1;
                    k -= 16;
                }
				if (k != 0)
				{
					do
					{
				        s1 += buf[index++] & 0xff; s2 += s1;
					}
					while (--k != 0);
				}
		        s1 %= BASE;
		        s2 %= BASE;
	        }
			return (s2 << 16) | s1;
		}
	}  // Adler32

}
