/*
 * Computes MD5, SHA-1, SHA-256 and SHA-512 digests synchronously over a file or a stream, as raw
 * bytes or as a hexadecimal string. Each public method picks the algorithm through a type argument
 * to one of two generic helpers. The file helper opens the file read-only, hashes it through the
 * stream helper, and closes it. A stream is hashed from its current position to its end and is
 * left open for the caller.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Cyviza.Common.IO
{
    public class SyncChecksumGenerator
    {
        public static byte[] MD5(string fileToHash)
        {
            return HashFile<MD5CryptoServiceProvider>(fileToHash);
        }

        public static byte[] MD5(Stream streamToHash)
        {
            return HashStream<MD5CryptoServiceProvider>(streamToHash);
        }

        public static string MD5String(string fileToHash)
        {
            return BytesToString(MD5(fileToHash));
        }

        public static string MD5String(Stream streamToHash)
        {
            return BytesToString(HashStream<MD5CryptoServiceProvider>(streamToHash));
        }

        public static byte[] SHA1(string fileToHash)
        {
            return HashFile<SHA1CryptoServiceProvider>(fileToHash);
        }

        public static byte[] SHA1(Stream streamToHash)
        {
            return HashStream<SHA1CryptoServiceProvider>(streamToHash);
        }

        public static string SHA1String(string fileToHash)
        {
            return BytesToString(SHA1(fileToHash));
        }

        public static string SHA1String(Stream streamToHash)
        {
            return BytesToString(HashStream<SHA1CryptoServiceProvider>(streamToHash));
        }

        public static byte[] SHA256(string fileToHash)
        {
            return HashFile<SHA256CryptoServiceProvider>(fileToHash);
        }

        public static byte[] SHA256(Stream streamToHash)
        {
            return HashStream<SHA256CryptoServiceProvider>(streamToHash);
        }

        public static string SHA256String(string fileToHash)
        {
            return BytesToString(SHA256(fileToHash));
        }

        public static string SHA256String(Stream streamToHash)
        {
            return BytesToString(HashStream<SHA256CryptoServiceProvider>(streamToHash));
        }

        public static byte[] SHA512(string fileToHash)
        {
            return HashFile<SHA512CryptoServiceProvider>(fileToHash);
        }

        public static byte[] SHA512(Stream streamToHash)
        {
            return HashStream<SHA512CryptoServiceProvider>(streamToHash);
        }

        public static string SHA512String(string fileToHash)
        {
            return BytesToString(SHA512(fileToHash));
        }

        public static string SHA512String(Stream streamToHash)
        {
            return BytesToString(HashStream<SHA512CryptoServiceProvider>(streamToHash));
        }

        /// <summary>
        /// FileShare.Read lets other readers open the file during hashing, but the open fails if
        /// another handle already has the file open for writing.
        /// </summary>
        private static byte[] HashFile<HashProvider>(string fileToHash) where HashProvider : HashAlgorithm, new()
        {
            byte[] output = null;

            // The using block closes the file even when hashing throws.
            using (Stream stream = new FileStream(fileToHash, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                output = HashStream<HashProvider>(stream);
            }

            return output;
        }

        private static byte[] HashStream<HashProvider>(Stream streamToHash) where HashProvider : HashAlgorithm, new()
        {
            // A new algorithm object per call, so concurrent calls share no hashing state.
            return new HashProvider().ComputeHash(streamToHash);
        }

        private static string BytesToString(byte[] checksumBytes)
        {
            // BitConverter gives hyphenated uppercase pairs such as 0A-FF; removing the hyphens
            // gives 0AFF, two hex digits per byte.
            return BitConverter.ToString(checksumBytes).Replace("-", "");
        }
    }
}
