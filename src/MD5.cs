using System.Text;

/// <summary>
/// MD5 digest of request text for the game server's signatures.
/// </summary>
public static class MD5
{
    /// <summary>
    /// Lowercase hex MD5 of the UTF-8 bytes of the text; null counts as "".
    /// </summary>
    public static string GetMd5String(string text)
    {
        byte[] hash = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text ?? ""));
        StringBuilder sb = new StringBuilder(hash.Length * 2);
        foreach (byte b in hash)
        {
            sb.Append(b.ToString("x2"));
        }
        return sb.ToString();
    }
}
