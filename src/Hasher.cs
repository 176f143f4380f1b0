/*
 * Hashes a string with SHA-256 over its UTF-8 bytes and returns the 32-byte digest as 64 uppercase
 * hex characters.
 */
using UnityEngine;
using System.Text;
using System.Security.Cryptography;
public class Hasher
{
    private static HashAlgorithm hashcode = SHA256.Create();

    public static string Hash(string secret)
    {
        byte[] data = hashcode.ComputeHash(Encoding.UTF8.GetBytes(secret));
        StringBuilder sb = new StringBuilder();
        foreach (var item in data)
            sb.Append(item.ToString("X2"));

        return sb.ToString();
    }
}
