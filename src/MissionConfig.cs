/// <summary>
/// Plain holder for one mission's decoded enemy data, with its ID as the JSON key string and its
/// cards, contract cards and runes filled by ExplorersController.DecodeJson.
/// </summary>
public class MissionConfig {
    public MissionConfig(string id) {
        ID = id;
    }
    public string ID;
    public string Hp;
    public int Level;
    public string Name;
    public string Point;
    public UserCardInfo[] cards;
    public UserCardInfo[] contracts;
    public UserRuneInfo[] runes;
}
