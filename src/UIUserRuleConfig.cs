/// <summary>
/// Rule popups of the screens, by screen.
/// </summary>
public static class UIUserRuleConfig
{
    /// <summary>
    /// Rule text numbers for CommonRole.init.
    /// </summary>
    public static class RuleType
    {
        public const int CrystalAbyssTianxuanBlessings = 14;
    }
}
