/// <summary>
/// Name some screens give the login platforms; PP is the passport (the game's own login), which
/// GameClient.AuthPlatform calls None.
/// </summary>
public static class AuthPlatforms
{
    public const GameClient.AuthPlatform PP = GameClient.AuthPlatform.None;
}
