/// <summary>
/// Status of the server's answer to a live-battle invite; 1 means the invite went out.
/// </summary>
public enum RealtimeBattleInviteAckType
{
    OPPO_OFFLINE = 2,
    ALREADY_INVITED = 3,
}
