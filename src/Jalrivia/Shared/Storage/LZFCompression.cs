/*
 * Compress scans the input once and records, in a dictionary, the last position of every
 * three-byte sequence. When the current three bytes were seen within the allowed distance, it
 * extends the match as far as it goes and emits a back reference; otherwise it gathers literals
 * into runs of at most 32. Decompress reads control bytes and either copies literals or copies
 * bytes it has already produced. Empty input gives empty output in both directions. The remaining
 * methods only convert between UTF-8 text, bytes and Base64.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Jalrivia.Shared.Storage
{
    /// <summary>
    /// LZF compression of stored data, and the text and Base64 conversions around it. The format:
    /// a control byte below 32 is followed by that many plus one literal bytes; a higher one holds
    /// a back reference of (control >> 5) + 2 bytes (an extra length byte when that field is 7) at
    /// distance ((control &amp; 31) &lt;&lt; 8 | next byte) + 1.
    /// </summary>
    public static class LZFCompression
    {
        private const int MaxLiterals = 32;
        /// <summary>
        /// The stored offset is the distance minus one in 13 bits (5 in the control byte, 8 in the
        /// next), so distances from 1 up to 8192 fit.
        /// </summary>
        private const int MaxOffset = 1 << 13;
        /// <summary>
        /// Equals 7 + 255 + 2: with the extra length byte, lengthField - 7 must fit in one byte, so
        /// at most 255 + 7 + 2 = 264 bytes are copied.
        /// </summary>
        private const int MaxLength = 264;

        public static byte[] Compress(byte[] input)
        {
            var output = new List<byte>(input.Length);
            var literals = new List<byte>(MaxLiterals);
            var lastSeen = new Dictionary<int, int>();
            int i = 0;

            while (i < input.Length)
            {
                if (i + 2 < input.Length)
                {
                    // The three bytes are packed into 24 bits, so equal keys mean equal bytes; the
                    // dictionary keeps only the most recent position per key.
                    int key = input[i] << 16 | input[i + 1] << 8 | input[i + 2];
                    int candidate;
                    bool seen = lastSeen.TryGetValue(key, out candidate);
                    // The position is updated before the match test, so the next occurrence is
                    // compared with this, the nearest copy.
                    lastSeen[key] = i;

                    if (seen && i - candidate <= MaxOffset)
                    {
                        int length = 3;
                        int max = Math.Min(MaxLength, input.Length - i);
                        while (length < max && input[candidate + length] == input[i + length]) length++;

                        // Pending literals go out first so the decoder meets them in input order.
                        FlushLiterals(output, literals);
                        int offset = i - candidate - 1;
                        int lengthField = length - 2;
                        if (lengthField < 7)
                        {
                            // For "aaaaa", position 0 becomes a literal and position 1 matches
                            // position 0 at distance 1 and extends to length 4. That gives offset
                            // 0, lengthField 2 and control 64, so the output is 0, 'a', 64, 0.
                            output.Add((byte)(lengthField << 5 | offset >> 8));
                        }
                        else
                        {
                            output.Add((byte)(7 << 5 | offset >> 8));
                            output.Add((byte)(lengthField - 7));
                        }
                        output.Add((byte)offset);
                        // Positions inside a match are skipped without being added to lastSeen, so
                        // later matches can only point at positions that were hashed.
                        i += length;
                        continue;
                    }
                }

                literals.Add(input[i++]);
                // A literal control byte stores count - 1 in 5 bits, so a run is flushed at 32
                // bytes.
                if (literals.Count == MaxLiterals) FlushLiterals(output, literals);
            }

            FlushLiterals(output, literals);
            return output.ToArray();
        }

        public static byte[] Decompress(byte[] input)
        {
            var output = new List<byte>(input.Length * 2);
            int i = 0;

            while (i < input.Length)
            {
                int control = input[i++];
                if (control < MaxLiterals)
                {
                    // The loop runs while n <= control, copying control + 1 bytes.
                    for (int n = 0; n <= control; n++) output.Add(input[i++]);
                    continue;
                }

                int length = control >> 5;
                // A length field of 7 means the next byte holds extra length, which is added back
                // to the 7.
                if (length == 7) length += input[i++];
                int start = output.Count - (((control & 31) << 8 | input[i++]) + 1);
                // Copying forward one byte at a time lets a reference overlap its own output: for
                // 0, 'a', 64, 0 the start is 0 and four copies turn "a" into "aaaaa". Truncated or
                // malformed input runs off an array or list and throws an index exception rather
                // than returning partial data.
                for (int n = 0; n < length + 2; n++) output.Add(output[start + n]);
            }

            return output.ToArray();
        }

        public static byte[] GetBytes(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        public static string GetString(byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }

        public static string GetBase64String(byte[] bytes)
        {
            return Convert.ToBase64String(bytes);
        }

        public static byte[] GetBase64ByteArray(string base64)
        {
            return Convert.FromBase64String(base64);
        }

        private static void FlushLiterals(List<byte> output, List<byte> literals)
        {
            if (literals.Count == 0) return;
            // A control byte of count - 1 puts runs of 1 to 32 literals in the range 0 to 31,
            // below any back-reference control.
            output.Add((byte)(literals.Count - 1));
            output.AddRange(literals);
            literals.Clear();
        }
    }
}
