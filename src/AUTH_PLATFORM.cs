/// <summary>
/// Login platforms by the name the settings screen uses. This build has no TENCENT login, so no
/// login sets that value.
/// </summary>
public static class AUTH_PLATFORM
{
    public const GameClient.AuthPlatform TENCENT = (GameClient.AuthPlatform)(-2);
}
