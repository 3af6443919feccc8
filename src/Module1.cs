/*
 * Transforms strings by XOR-ing each character, either with one integer or with a repeating key
 * string; running the same call again with the same key gives back the input.
 */
using System.Reflection;
using System.Text;

internal class Module1
{
    public static string SERT(string text, int key)
    {
        // Returns null unless the caller is code in this same assembly.
        if (Assembly.GetExecutingAssembly().FullName == Assembly.GetCallingAssembly().FullName)
        {
            StringBuilder strBuild = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                // The cast keeps only the low 16 bits of ch ^ key.
                strBuild.Append((char)(ch ^ key));
            }

            return strBuild.ToString();
        }
        return null;
    }

    public static string XorStringWithKey(string text, string key) {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < text.Length; i++) {
            char c = text[i];
            // The key repeats: with a 3-character key, index 4 uses key[1]; an empty key throws
            // DivideByZeroException.
            int keyIndex = i % key.Length;
            char k = key[keyIndex];
            char encryptedChar = (char)(c ^ k);
            sb.Append(encryptedChar);
        }
        return sb.ToString();
}
    public static string XorStringWithKeyAlternate(string text, string key) {
        StringBuilder decrypted = new StringBuilder();
        for (int i = 0; i < text.Length; i++) {
            char c = text[i];
            int keyIndex = i % key.Length;
            char k = key[keyIndex];
            char decChar = (char)(c ^ k);
            decrypted.Append(decChar);
        }
        return decrypted.ToString();
}
}
