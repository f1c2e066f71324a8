using System.Collections.Generic;
using LitJson;

/// <summary>
/// One deck of the player: its cards (card and contract slots) and runes. Built from a group of
/// "card.php?do=GetCardGroup" (or of the arena-king groups): GroupId, Name, Type, the '_'-joined
/// "UserCardIds" and "UserRuneIds", and the card and rune records under "Cards" and "Runes".
/// Records missing there are looked up in the player's cards and runes (the arena-king ones for an
/// arena-king group).
/// </summary>
public class UserCardGroup
{
    private JsonData m_pobjData;
    private bool m_bIsArenaking;
    private List<string> m_listCardIds = new List<string>();
    private List<string> m_listRuneIds = new List<string>();
    private Dictionary<string, UserCardInfo> m_dictCards = new Dictionary<string, UserCardInfo>();
    private Dictionary<string, UserRuneInfo> m_dictRunes = new Dictionary<string, UserRuneInfo>();

    /// <summary>
    /// index is the group's number among the player's groups, 0 for the defence group.
    /// </summary>
    public UserCardGroup(JsonData data, int index)
    {
        Index = index;
        Init(data);
    }

    public UserCardGroup(JsonData data, bool isArenaking)
    {
        m_bIsArenaking = isArenaking;
        Init(data);
    }

    private void Init(JsonData data)
    {
        m_pobjData = data;
        Name = GetString("Name");
        if (m_pobjData.Contains("Cards") && m_pobjData["Cards"].IsArray)
        {
            for (int i = 0; i < m_pobjData["Cards"].Count; ++i)
            {
                UserCardInfo info = new UserCardInfo(m_pobjData["Cards"][i]);
                m_dictCards[info.UserCardId] = info;
                m_listCardIds.Add(info.UserCardId);
            }
        }
        if (m_pobjData.Contains("Runes") && m_pobjData["Runes"].IsArray)
        {
            for (int i = 0; i < m_pobjData["Runes"].Count; ++i)
            {
                UserRuneInfo info = new UserRuneInfo(m_pobjData["Runes"][i]);
                m_dictRunes[info.UserRuneId] = info;
                m_listRuneIds.Add(info.UserRuneId);
            }
        }
        // The id strings give the slot order; ids only found there are looked up later.
        if (m_pobjData.Contains("UserCardIds"))
        {
            m_listCardIds = SplitIds(GetString("UserCardIds"));
        }
        if (m_pobjData.Contains("UserRuneIds"))
        {
            m_listRuneIds = SplitIds(GetString("UserRuneIds"));
        }
    }

    public int Index { get; protected set; }

    public string GroupId { get { return GetString("GroupId"); } }

    public string Name { get; set; }

    /// <summary>
    /// GroupType as a number: 0 for the player's own decks.
    /// </summary>
    public int Type
    {
        get
        {
            int type;
            return int.TryParse(GetString("Type"), out type) ? type : 0;
        }
    }

    /// <summary>
    /// The defence deck, which the group lists leave out.
    /// </summary>
    public bool isFightGroup { get { return Type == (int)GroupType.Defense; } }

    /// <summary>
    /// Card ids of the deck joined with '_', contract cards included.
    /// </summary>
    public string UserCardIds { get { return string.Join("_", m_listCardIds.ToArray()); } }

    /// <summary>
    /// Count of cards per god grace camp, as sent under "CampNum" or else counted from the cards.
    /// </summary>
    public JsonData CampNum
    {
        get
        {
            if (m_pobjData.Contains("CampNum") && m_pobjData["CampNum"] != null && m_pobjData["CampNum"].IsObject)
            {
                return m_pobjData["CampNum"];
            }
            JsonData camps = JsonMapper.ToObject("{}");
            foreach (string id in m_listCardIds)
            {
                UserCardInfo info = GetUserCardInfo(id);
                if (info == null || info.GodGraceCamp == 0)
                {
                    continue;
                }
                string camp = info.GodGraceCamp.ToString();
                camps[camp] = camps.Contains(camp) ? (int)camps[camp] + 1 : 1;
            }
            return camps;
        }
    }

    public string[] GetUserCardIDs()
    {
        return m_listCardIds.ToArray();
    }

    /// <summary>
    /// The deck's contract cards (true) or its other cards; the arena-king hall names the flag
    /// isRandom.
    /// </summary>
    public string[] GetUserCardIDs(bool isRandom)
    {
        return GetUserCardIDs(m_listCardIds.ToArray(), isRandom);
    }

    /// <summary>
    /// Of the given card ids, the contract cards (contract true) or the others; empty ids and ids
    /// of unknown cards are left out.
    /// </summary>
    public string[] GetUserCardIDs(string[] userCardIds, bool contract)
    {
        List<string> ids = new List<string>();
        foreach (string id in userCardIds)
        {
            if (string.IsNullOrEmpty(id))
            {
                continue;
            }
            UserCardInfo info = HasCard(id) ? GetUserCardInfo(id) : (m_bIsArenaking ? UserData.Instance.ArenaKingCards : UserData.Instance.Cards)?.GetUserCardInfo(id);
            CardData card = info == null ? null : info.BaseCard;
            if (card != null && card.isContract == contract)
            {
                ids.Add(id);
            }
        }
        return ids.ToArray();
    }

    public string[] GetUserRuneIDs()
    {
        return m_listRuneIds.ToArray();
    }

    public bool HasCard(string userCardId)
    {
        return m_listCardIds.Contains(userCardId);
    }

    public bool HasRune(string userRuneId)
    {
        return m_listRuneIds.Contains(userRuneId);
    }

    public UserCardInfo GetUserCardInfo(string userCardId)
    {
        if (userCardId == null || !m_listCardIds.Contains(userCardId))
        {
            return null;
        }
        UserCardInfo info;
        if (m_dictCards.TryGetValue(userCardId, out info))
        {
            return info;
        }
        UserCards cards = m_bIsArenaking ? UserData.Instance.ArenaKingCards : UserData.Instance.Cards;
        return cards == null ? null : cards.GetUserCardInfo(userCardId);
    }

    public UserRuneInfo GetUserRuneInfo(string userRuneId)
    {
        if (userRuneId == null || !m_listRuneIds.Contains(userRuneId))
        {
            return null;
        }
        UserRuneInfo info;
        if (m_dictRunes.TryGetValue(userRuneId, out info))
        {
            return info;
        }
        UserRunes runes = m_bIsArenaking ? UserData.Instance.ArenaKingRunes : UserData.Instance.Runes;
        return runes == null ? null : runes.GetUserRuneInfo(userRuneId);
    }

    /// <summary>
    /// True when a card of the deck has no skill chosen, which arena-king decks need.
    /// </summary>
    public bool HaveNullSkillNew()
    {
        foreach (string id in m_listCardIds)
        {
            UserCardInfo info = GetUserCardInfo(id);
            if (info != null && (string.IsNullOrEmpty(info.SkillNew) || info.SkillNew == "0"))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sum of the cards' attack at their levels, bonus included.
    /// </summary>
    public int GetAttack()
    {
        int attack = 0;
        foreach (UserCardInfo info in Cards())
        {
            CardData card = info.BaseCard;
            if (card != null && info.Level >= 0 && info.Level < card.AttackArray.Length)
            {
                attack += card.AttackArray[info.Level] + info.AddAtk;
            }
        }
        return attack;
    }

    /// <summary>
    /// Sum of the cards' health at their levels, bonus included.
    /// </summary>
    public int GetEnergy()
    {
        int hp = 0;
        foreach (UserCardInfo info in Cards())
        {
            CardData card = info.BaseCard;
            if (card != null && info.Level >= 0 && info.Level < card.HpArray.Length)
            {
                hp += card.HpArray[info.Level] + info.AddHp;
            }
        }
        return hp;
    }

    /// <summary>
    /// Sum of the cards' stars.
    /// </summary>
    public int GetStar()
    {
        int star = 0;
        foreach (UserCardInfo info in Cards())
        {
            CardData card = info.BaseCard;
            if (card != null)
            {
                star += card.Star;
            }
        }
        return star;
    }

    /// <summary>
    /// Sum of the cards' cost, the evolved cost for evolved cards.
    /// </summary>
    public int GetCost()
    {
        int cost = 0;
        foreach (UserCardInfo info in Cards())
        {
            CardData card = info.BaseCard;
            if (card != null)
            {
                cost += info.Evolution ? card.EvoCost : card.Cost;
            }
        }
        return cost;
    }

    /// <summary>
    /// Count of the skills the cards have: the base skill, the two level skills and an evolved
    /// skill, where set.
    /// </summary>
    public int GetSkillNum()
    {
        int skillCount = 0;
        foreach (UserCardInfo info in Cards())
        {
            CardData card = info.BaseCard;
            if (card == null)
            {
                continue;
            }
            if (HasSkill(card.Skill)) skillCount++;
            if (HasSkill(card.LockSkill1)) skillCount++;
            if (HasSkill(card.LockSkill2)) skillCount++;
            if (HasSkill(info.SkillNew)) skillCount++;
        }
        return skillCount;
    }

    public void UpdateCard(string id, int level, int exp)
    {
        UserCardInfo info = GetUserCardInfo(id);
        if (info != null)
        {
            info.UpdateCard(level, exp);
        }
    }

    public void UpdateCard(string id, string skillid)
    {
        UserCardInfo info = GetUserCardInfo(id);
        if (info != null)
        {
            info.UpdateCard(skillid, false);
        }
    }

    public void UpdateRune(string id, int level, int exp)
    {
        UserRuneInfo info = GetUserRuneInfo(id);
        if (info != null)
        {
            info.UpdateRune(level, exp);
        }
    }

    private IEnumerable<UserCardInfo> Cards()
    {
        foreach (string id in m_listCardIds)
        {
            UserCardInfo info = GetUserCardInfo(id);
            if (info != null)
            {
                yield return info;
            }
        }
    }

    private static bool HasSkill(string skill)
    {
        return !string.IsNullOrEmpty(skill) && skill != "0";
    }

    private static List<string> SplitIds(string ids)
    {
        List<string> list = new List<string>();
        foreach (string id in ids.Split('_'))
        {
            if (!string.IsNullOrEmpty(id))
            {
                list.Add(id);
            }
        }
        return list;
    }

    private string GetString(string key)
    {
        if (!m_pobjData.Contains(key) || m_pobjData[key] == null)
        {
            return "";
        }
        return m_pobjData[key].ToString();
    }
}
