/// <summary>
/// Login platforms by the name the passport data uses; APB_ZALLELIA is the game's own passport
/// login, GameClient.AuthPlatform.None.
/// </summary>
public static class AUTH_PLATFORMS_BITMARK
{
    public const GameClient.AuthPlatform APB_ZALLELIA = GameClient.AuthPlatform.None;
}
