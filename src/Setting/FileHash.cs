using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace RenraNex.QrZahlteilScanner.WinUi.Setting
{
    internal static class FileHash
    {
        /// <summary>
        /// Compares two hashes with each other. If the two arguments refer to the same instance, the method returns true.
        /// </summary>
        /// <param name="expected">The expected value</param>
        /// <param name="actual">The actual calculcated value</param>
        /// <returns>true if the two hashes are the same; otherwise, false</returns>
        public static bool IsEqual(byte[] expected, byte[] actual)
        {
            // Two nulls count as equal, so an unset expected hash matches an unset actual hash.
            if (actual is null && expected is null)
            {
                return true;
            }

            if (actual is null || expected is null)
            {
                return false;
            }

            // Byte-by-byte comparison; arrays of different length are never equal.
            return actual.SequenceEqual(expected);
        }

        /// <summary>
        /// Computes a SHA256 hash of the contents of a binary file.
        /// </summary>
        /// <param name="path">The path to the file</param>
        /// <returns>a SHA256 hash byte array. An empty array if the file does not exist</returns>
        public static byte[] ComputeHash(string path)
        {
            // A missing file yields an empty array rather than null, so it only matches an
            // expected hash that is also empty.
            if (!File.Exists(path))
            {
                return System.Array.Empty<byte>();
            }

            using (var stream = File.OpenRead(path))
            {
                // Always 32 bytes for an existing file, including an empty one.
                return SHA256.Create().ComputeHash(stream);
            }
        }
    }
}
