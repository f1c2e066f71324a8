/// <summary>
/// Singleton holding tournament type, day and status; the info window sets day.
/// </summary>
public class TournamentLogicData : Singleton<TournamentLogicData>
{
    public string type;
    public string day;
    public int status;
}
