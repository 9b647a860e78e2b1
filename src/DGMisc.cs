using System;
using System.Text;

/// <summary>
/// Base64 of UTF-8 text, used by the save data and the map editor's server requests.
/// </summary>
public static class DGMisc
{
    public static string EncodeBase64(string text)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
    }

    public static string DecodeBase64(string encoded)
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
    }
}
