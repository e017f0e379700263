/*
 * Hashes a byte array with SHA-256 and returns the 32-byte digest as a 44-character Base64 string.
 */
using System;
using System.Security.Cryptography;

namespace BaseExtentionLibrary
{
    public static class Cryptography
    {
        public static string ComputeHashBase64String(byte[] data)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(data));
            }
        }
    }
}
