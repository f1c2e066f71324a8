/// <summary>
/// The invited player's answer to a live-battle invite, sent in the confirm's opp field.
/// </summary>
public enum RealtimeBattleConfirmNotifyType
{
    ACCETP = 1,
    REFUSE = 2,
}
