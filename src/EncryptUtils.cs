using System;
using System.Text;

/// <summary>
/// Keyed XOR over the UTF-8 bytes, kept as Base64 so the result is plain text; Decode undoes Encode
/// with the same key.
/// </summary>
public static class EncryptUtils
{
    public static string symmetry_Encode(string text, string key)
    {
        return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text), key));
    }

    public static string symmetry_Decode(string text, string key)
    {
        return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(text.Trim()), key));
    }

    static byte[] Xor(byte[] data, string key)
    {
        byte[] k = Encoding.UTF8.GetBytes(key);
        for (int i = 0; i < data.Length; i++)
        {
            data[i] ^= k[i % k.Length];
        }
        return data;
    }
}
