// Stand-in for the string extension-method package (not served): only the members the settings form calls.
using System;
using System.Security.Cryptography;
using System.Text;

public static class StringExtensions
{
    public static string Left(this string s, int length) => s.Substring(0, Math.Min(length, s.Length));

    public static string Right(this string s, int length) => s.Substring(Math.Max(0, s.Length - length));

    public static string GetBetween(this string s, string start, string end)
    {
        var i = s.IndexOf(start, StringComparison.Ordinal);
        var j = i < 0 ? -1 : s.IndexOf(end, i + start.Length, StringComparison.Ordinal);
        return j < 0 ? "" : s.Substring(i + start.Length, j - i - start.Length);
    }

    public static string[] Split(this string s, string separator, StringSplitOptions options) => s.Split(new[] { separator }, options);

    static RSACryptoServiceProvider Rsa(string key) => new RSACryptoServiceProvider(new CspParameters { KeyContainerName = key });

    public static string EncryptRSA(this string s, string key)
    {
        using (var rsa = Rsa(key)) return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(s), false));
    }

    public static string DecryptRSA(this string s, string key)
    {
        using (var rsa = Rsa(key)) return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(s), false));
    }
}
