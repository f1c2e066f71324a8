/// <summary>
/// Rule texts of CommonRole.init by name.
/// </summary>
public static class RULETYPE
{
    /// <summary>
    /// Card awakening (stigmata unlock) details.
    /// </summary>
    public const int UNLOCK_STIGMATA = 19;
}
