/// <summary>
/// Passport login kinds by the name the anti-addiction checks use; GameStore is the game's own
/// passport login, GameClient.AuthPlatform.None.
/// </summary>
public static class PassportAuthType
{
    public const GameClient.AuthPlatform GameStore = GameClient.AuthPlatform.None;
}
