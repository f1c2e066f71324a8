/*
 * Wraps the JSON of one ranking entry and reads each field when it is accessed. Level, Rank, HP
 * and Layer are parsed as integers on every read, so a non-numeric value throws at that point.
 */
using LitJson;

public class DevilTrialsRankUser {
    /// <summary>
    /// Holds the entry object from the Ranks array as given.
    /// </summary>
    private JsonData m_pobjData;
    public DevilTrialsRankUser(JsonData data){
        m_pobjData = data;
    }
    public string UID {
        get { return m_pobjData["Uid"].ToString(); }
    }
    public string Name {
        get { return m_pobjData["NickName"].ToString(); }
    }
    public int Level {
        get { return int.Parse(m_pobjData["Level"].ToString()); }
    }
    public int Rank {
        get { return int.Parse(m_pobjData["Rank"].ToString()); }
    }
    public string Sex {
        get { return m_pobjData["Sex"].ToString(); }
    }
    public string Avatar {
        get { return m_pobjData["Avatar"].ToString(); }
    }
    public int HP {
		get { return int.Parse(m_pobjData["HP"].ToString()); }
    }
	public int Layer {
		get { return int.Parse(m_pobjData["Layer"].ToString()); }
	}
} 
