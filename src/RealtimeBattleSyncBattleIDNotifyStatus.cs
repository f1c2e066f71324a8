/// <summary>
/// State of a live battle as the sync notify reports it. NOT_EXIST: no battle yet, the receiver
/// starts it. EXIST and AUTO_BATTLE: it runs and is fetched again; AUTO_BATTLE (2) also means the
/// opponent's side has finished playing. UNION: both players are in it. SOURCE_OFFLINE: the
/// inviter left.
/// </summary>
public enum RealtimeBattleSyncBattleIDNotifyStatus
{
    NOT_EXIST = 0,
    EXIST = 1,
    AUTO_BATTLE = 2,
    UNION = 3,
    SOURCE_OFFLINE = 4,
}
