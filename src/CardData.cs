using LitJson;
using System.Collections.Generic;

/// <summary>
/// One row of the card table ("card.php?do=GetAllCard"), read from its JSON on every access like
/// RuneData. Stat arrays are indexed by card level. Optional columns read as their defaults when
/// they are missing.
/// </summary>
public class CardData
{
    /// <summary>
    /// Highest level before evolution, and after it.
    /// </summary>
    public static int MaxLevel = 10;
    public static int MaxLevelAfterEvolution = 15;

    /// <summary>
    /// Levels that open the second, third and ultimate skill slots.
    /// </summary>
    public static int m_cn32SkillLevel1 = 5;
    public static int m_cn32SkillLevel2 = 10;
    public static int m_cn32SkillLevel3 = 15;

    /// <summary>
    /// By star (index star - 1): the factor on a material card's experience, and the coin price per
    /// ten points of experience when a card of that star is strengthened.
    /// </summary>
    public readonly static int[] m_zn32CardBaseExp = { 1, 2, 3, 4, 5 };
    public readonly static int[] m_zn32CardBaseChg = { 10, 12, 20, 30, 40 };

    private JsonData m_pobjData;
    private int[] m_zn32ExpArray;
    private int[] m_zn32HpArray;
    private int[] m_zn32AttackArray;

    public CardData(JsonData data)
    {
        m_pobjData = data;
        m_zn32ExpArray = ReadArray("ExpArray");
        m_zn32HpArray = ReadArray("HpArray");
        m_zn32AttackArray = ReadArray("AttackArray");
        storeLevel = 0;
    }

    /// <summary>
    /// The row as the server sent it; equipment rows are read from it by EquipData.
    /// </summary>
    public JsonData OriginalData { get { return m_pobjData; } }

    public string CardId { get { return m_pobjData["CardId"].ToString(); } }

    public string CardName { get { return m_pobjData["CardName"].ToString(); } }

    /// <summary>
    /// Star count 1 to 5, kept under "Color" as for runes.
    /// </summary>
    public int Star { get { return int.Parse(m_pobjData["Color"].ToString()); } }

    /// <summary>
    /// Race code as text, "1" to "6" for the races (see CardDataBase.GetCardRaceStringId).
    /// </summary>
    public string Race { get { return m_pobjData["Race"].ToString(); } }

    /// <summary>
    /// Rounds the card waits before it fights, as text.
    /// </summary>
    public string Wait { get { return m_pobjData["Wait"].ToString(); } }

    public int Cost { get { return GetInt("Cost", 0); } }

    public int EvoCost { get { return GetInt("EvoCost", Cost); } }

    public int Price { get { return GetInt("Price", 0); } }

    public int BaseExp { get { return GetInt("BaseExp", 0); } }

    public int Glory { get { return GetInt("Glory", 0); } }

    /// <summary>
    /// Copies of this card allowed in one deck; 0 is no limit.
    /// </summary>
    public int MaxInDeck { get { return GetInt("MaxInDeck", 0); } }

    /// <summary>
    /// Fragments needed to make this card.
    /// </summary>
    public int SelfFragNeed { get { return GetInt("SelfFragNeed", 0); } }

    public int SoulMark { get { return GetInt("SoulMark", 0); } }

    public string CardRarity { get { return GetString("CardRarity", ""); } }

    /// <summary>
    /// Comma-separated season ids; "0" is a card of no season.
    /// </summary>
    public string SeasonCard { get { return GetString("SeasonCard", "0"); } }

    public string Skill { get { return GetString("Skill", ""); } }

    public string LockSkill1 { get { return GetString("LockSkill1", ""); } }

    public string LockSkill2 { get { return GetString("LockSkill2", ""); } }

    /// <summary>
    /// Contract cards go in the contract slots of a deck, not the card slots.
    /// </summary>
    public bool isContract { get { return GetString("IsContract", "0") != "0"; } }

    public bool CanDecompose { get { return GetString("CanDecompose", "1") != "0"; } }

    /// <summary>
    /// Level the card is shown with in a store or draw, set by the window that shows it.
    /// </summary>
    public int storeLevel { get; set; }

    public int[] ExpArray { get { return m_zn32ExpArray; } }

    public int[] HpArray { get { return m_zn32HpArray; } }

    public int[] AttackArray { get { return m_zn32AttackArray; } }

    private int[] ReadArray(string key)
    {
        if (!m_pobjData.Contains(key) || m_pobjData[key] == null || !m_pobjData[key].IsArray)
        {
            return new int[0];
        }
        int[] values = new int[m_pobjData[key].Count];
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = int.Parse(m_pobjData[key][i].ToString());
        }
        return values;
    }

    private int GetInt(string key, int def)
    {
        if (!m_pobjData.Contains(key) || m_pobjData[key] == null)
        {
            return def;
        }
        int value;
        return int.TryParse(m_pobjData[key].ToString(), out value) ? value : def;
    }

    private string GetString(string key, string def)
    {
        if (!m_pobjData.Contains(key) || m_pobjData[key] == null)
        {
            return def;
        }
        return m_pobjData[key].ToString();
    }

    /// <summary>
    /// Orders cards by star, then race, then card id, lowest first.
    /// </summary>
    public class ComparerByStar : IComparer<CardData>
    {
        public int Compare(CardData x, CardData y)
        {
            int c = x.Star - y.Star;
            if (c == 0)
            {
                c = int.Parse(x.Race) - int.Parse(y.Race);
                if (c == 0)
                {
                    c = int.Parse(x.CardId) - int.Parse(y.CardId);
                }
            }
            return c;
        }
    }
}
