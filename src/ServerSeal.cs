using System;
using System.Text;
using Mineria.Network;

/// <summary>
/// Seals a value for the server: its data as text, mixed with a key (XOR over the UTF-8 bytes), in base64.
/// </summary>
public static class ServerSeal
{
    public static string Seal<T>(T value, string key)
    {
        byte[] text = Encoding.UTF8.GetBytes(DataSerializer.Serialize(value));
        byte[] mask = Encoding.UTF8.GetBytes(key);
        for (int i = 0; i < text.Length; i++)
        {
            text[i] ^= mask[i % mask.Length];
        }
        return Convert.ToBase64String(text);
    }
}
