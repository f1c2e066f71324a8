/// <summary>
/// Outcome of a live-battle invite as the confirm notify reports it to both players. The
/// NEGOTIATE values are refusals for a reason the passport explains (the A one goes to the
/// inviter, the B one to the invited player); BATTLE_READY follows an acceptance once the battle
/// is about to start.
/// </summary>
public enum RealtimeBattleConfirmNotifyStatus
{
    ACCEPT = 1,
    OPPO_REFUSE = 2,
    OPPO_OFFLINE = 3,
    SOURCE_OCCUPIED = 4,
    TARGET_OCCUPIED = 5,
    NEGOTIATE_A = 6,
    NEGOTIATE_B = 7,
    BATTLE_READY = 8,
}
