/*
 * Holds a player's saved card groups, built from server JSON, and offers lookups, stats and sorted
 * views over them. One constructor reads a "Groups" array, where a Defense-type group gets index 0
 * and the rest get 1, 2, 3 and so on; the other reads arena groups from keys "1", "2", and so on.
 * Both skip Wizard-type groups and flatten every group's cards and runes into id-keyed maps, so
 * single items can be found without knowing their group. The sorted lists exist only after
 * SetCardsSortType or SetRunesSortType has been called.
 */
using System;
using System.Collections.Generic;
using LitJson;

/// 多套备用组合
public class UserCardGroups
{
    public static string m_strTmpName = "";
    public static string defenseGroupNameId = "对战卡组";
    /// <summary>
    /// Keys for default group names, looked up through the UI string table; position 0 holds the
    /// key for group 1.
    /// </summary>
    private static string[] g_szCardGroupTxtKey = new string[]
    {
        "第一卡组", "第二卡组", "第三卡组", "第四卡组", "第五卡组",
        "第六卡组", "第七卡组", "第八卡组", "第九卡组", "第十卡组",
        "cardGroundName11", "cardGroundName12", "cardGroundName13", "cardGroundName14", "cardGroundName15",
        "cardGroundName16", "cardGroundName17", "cardGroundName18", "cardGroundName19", "cardGroundName20"
    };

    /// <summary>
    /// Takes a 1-based index: 1 gives the first key and 20 the last; 0, negatives and anything
    /// above 20 give an empty string.
    /// </summary>
    public static string CardGroupName(int index)
    {
        if (index > g_szCardGroupTxtKey.Length || index < 1)
        {
            return "";
        }
        return LanguageSystem.Instance.IDTable.GetUIString(g_szCardGroupTxtKey[index - 1]);
    }
    SortList<UserCardInfo> m_listUserCardInfo;

    SortList<UserRuneInfo> m_listUserRuneInfo;

    CardSortType m_eCardsSortType;

    RuneSortType m_eRunesSortType;

    JsonData m_pobjData;
    /// <summary>
    /// Keyed by GroupId; Dictionary.Add throws on a repeated id, so the server data must not repeat
    /// a GroupId.
    /// </summary>
    Dictionary<string, UserCardGroup> m_dictUserCardGroups = new Dictionary<string, UserCardGroup>();
    /// <summary>
    /// Flattened map of all cards in all stored groups; a card found in several groups keeps the
    /// entry from the last group read.
    /// </summary>
    Dictionary<string, UserCardInfo> m_dictUserCards = new Dictionary<string, UserCardInfo>();
    Dictionary<string, UserRuneInfo> m_dictUserRunes = new Dictionary<string, UserRuneInfo>();
    /// <summary>
    /// 下一个可用的卡组号码
    /// </summary>
    public int NextAvailableIndex { get; protected set; }
    bool m_bIsArenaking = false;
    /// <summary>
    /// 下一个可用的卡组
    /// </summary>
    public string NextAvailableName
    {
        get
        {
            return CardGroupName(NextAvailableIndex);
        }
    }

    public string defenseGroupId { get; protected set; }

    public int TotalGroupNums { get { return m_dictUserCardGroups.Count; } }

    /// <summary>
    /// Leaves out the defense group, so with 4 stored groups, one of them defense, this gives 3.
    /// </summary>
    public int UserGroupNums { get { return hasDefenseGroup? TotalGroupNums - 1 : TotalGroupNums; } }

    public static string defenseGroupName { get { return LanguageSystem.Instance.IDTable.GetUIString(defenseGroupNameId); } }

    public bool hasDefenseGroup { get { return !string.IsNullOrEmpty(defenseGroupId); } }
    /// <summary>
    /// True only when the group count the player's current level allows is greater than one.
    /// </summary>
    public bool defenseGroupActive { get { return UserInfo.CardGroupNumThatLevel(UserData.Instance.Info.Level) > 1; } }

    public UserCardGroup GetDefenseGroup()
    {
        return GetUserCardGroup(defenseGroupId);
    }

    string m_sDefaultGroupId;

    public string DefaultGroup
    {
        get
        {
            return m_sDefaultGroupId;
        }
        set
        {
            m_sDefaultGroupId = value;
        }
    }

    public UserCardGroups(JsonData data)
    {
        m_pobjData = data;

        // If "Groups" is missing, not an array or empty, nothing is loaded: defenseGroupId stays
        // null and NextAvailableIndex stays 0, so NextAvailableName returns "".
        if (m_pobjData.Contains("Groups") && m_pobjData["Groups"].IsArray && m_pobjData["Groups"].Count > 0)
        {
            defenseGroupId = "";
            int groupIndex = 0;
            for (int i = 0; i < m_pobjData["Groups"].Count; i++)
            {
                int tmpIndex = 0;

                JsonData group = m_pobjData["Groups"][i];
                // Type is compared as text against the enum's number, so a numeric or string
                // "Type" field both match.
                if (group.Contains("Type") && group["Type"].ToString() == ((int)GroupType.Defense).ToString())
                {
                    tmpIndex = 0;
                }
                else
                {
                    // The count goes up before the Wizard filter below, so a Wizard group still
                    // takes a number and moves NextAvailableIndex on even though it is never
                    // stored.
                    groupIndex++;
                    tmpIndex = groupIndex;
                }
                UserCardGroup cardGroup = new UserCardGroup(m_pobjData["Groups"][i], tmpIndex);
                // Only groups the server sent without a name get a default one; named groups keep
                // theirs.
                if (string.IsNullOrEmpty(cardGroup.Name))
                {
                    if (cardGroup.Type == (int)GroupType.Defense)
                    {
                        cardGroup.Name = LanguageSystem.Instance.IDTable.GetUIString(defenseGroupNameId);
                        // Setting this here lets later groups in the loop see that a defense group
                        // was met and shift their name key down by one.
                        defenseGroupId = cardGroup.GroupId;
                    }
                    else
                    {
                        if (i < g_szCardGroupTxtKey.Length)
                        {
                            int stringIndex = i;
                            // Example: groups [Defense, A, B]; at i = 1 the defense id is already
                            // set, so stringIndex 0 gives A the first group name, and B gets the
                            // second.
                            if (!string.IsNullOrEmpty(defenseGroupId)) stringIndex--;
                            cardGroup.Name = LanguageSystem.Instance.IDTable.GetUIString(g_szCardGroupTxtKey[stringIndex]);
                        }
                    }
                }
                if (cardGroup.Type != (int)GroupType.Wizard)
                {
                    m_dictUserCardGroups.Add(cardGroup.GroupId, cardGroup);
                    // Needed for defense groups that came with a name, which skip the branch
                    // above.
                    if(cardGroup.Type == (int)GroupType.Defense) defenseGroupId = cardGroup.GroupId;
                    var cards = cardGroup.GetUserCardIDs(false);
                    foreach (var item in cards)
                    {
                        m_dictUserCards[item] = cardGroup.GetUserCardInfo(item);
                    }
                    var runes = cardGroup.GetUserRuneIDs();
                    foreach (var item in runes)
                    {
                        m_dictUserRunes[item] = cardGroup.GetUserRuneInfo(item);
                    }
                }
            }
            // Example: a defense group plus three normal groups gives groupIndex 3, so the next
            // new group is numbered 4.
            NextAvailableIndex = groupIndex + 1;
        }
    }


    /// <summary>
    /// Arena variant: marks IsArenaking, keeps the given id as the default group and leaves
    /// defenseGroupId null and NextAvailableIndex 0.
    /// </summary>
    public UserCardGroups(string defGroup, JsonData data)
    {
        m_bIsArenaking = true;
        m_sDefaultGroupId = defGroup;

        // Replaces the source with an empty JSON array, so the arena data itself is not kept.
        m_pobjData = JsonMapper.ToObject("[]");

        if (data == null)
            return;

        // Reads keys "1" up to data.Count, so the arena object must use those consecutive keys.
        for (int i = 0; i < data.Count; i++)
        {
            UserCardGroup cardGroup = new UserCardGroup(data[(i + 1).ToString()], true);
            if (cardGroup.Type != (int)GroupType.Wizard)
            {
                m_dictUserCardGroups.Add(cardGroup.GroupId, cardGroup);
                var cards = cardGroup.GetUserCardIDs(false);
                foreach (var item in cards)
                {
                    m_dictUserCards[item] = cardGroup.GetUserCardInfo(item);
                }

                var runes = cardGroup.GetUserRuneIDs();
                foreach (var item in runes)
                {
                    m_dictUserRunes[item] = cardGroup.GetUserRuneInfo(item);
                }
            }
        }
    }

    public UserCardGroup GetUserCardGroup(string groupID)
    {
        if (string.IsNullOrEmpty(groupID))
        {
            return null;
        }

        // Gives null for an empty id, an empty map or an unknown id, so callers must check for
        // null.
        if (m_dictUserCardGroups != null && m_dictUserCardGroups.Count > 0)
            if (m_dictUserCardGroups.ContainsKey(groupID))
                return m_dictUserCardGroups[groupID];
            else
                return null;
        else
            return null;
    }

    public UserCardInfo GetUserCardInfo(string userCardID)
    {
        if (m_dictUserCards != null)
            if (m_dictUserCards.ContainsKey(userCardID))
                return m_dictUserCards[userCardID];
            else
                return null;
        else
            return null;
    }

    public UserRuneInfo GetUserRuneInfo(string userRuneID)
    {
        if (m_dictUserRunes != null)
            if (m_dictUserRunes.ContainsKey(userRuneID))
                return m_dictUserRunes[userRuneID];
            else
                return null;
        else
            return null;
    }

    /// <summary>
    /// 战 斗 力 = (Σ攻击力＋血量上限)× Σ等级修正系数(卡牌星级) × 0.5 × Σ生命修正系数(卡牌费用) × 0.5  × Σ技能修正系数(卡牌技能数) × 0.5 × 0.005
    /// </summary>
    /// <returns></returns>
    public int GetPower(string groupID)
    {
        // Adds the player's EnergyMax and HP to the group attack, then multiplies by star, cost
        // and skill sums and the fixed factors. Example: attack 1000, EnergyMax 10, HP 90, star
        // 10, cost 20, skills 5 gives 1100 × 10 × 0.5 × 20 × 0.5 × 5 × 0.5 × 0.005 = 687.5, which
        // the int cast truncates to 687. An unknown id gives 0.
        if (m_dictUserCardGroups != null)
            if (m_dictUserCardGroups.ContainsKey(groupID))
                return (int)((m_dictUserCardGroups[groupID].GetAttack() + UserData.Instance.Info.EnergyMax + UserData.Instance.Info.HP) * m_dictUserCardGroups[groupID].GetStar() * 0.5 * m_dictUserCardGroups[groupID].GetCost() * 0.5 * m_dictUserCardGroups[groupID].GetSkillNum() * 0.5 * 0.005);
            else
                return 0;
        else
            return 0;
    }

    public int GetAttack(string groupID)
    {
        if (m_dictUserCardGroups != null)
            if (m_dictUserCardGroups.ContainsKey(groupID))
                return m_dictUserCardGroups[groupID].GetAttack();
            else return 0;
        else
            return 0;
    }

    public int GetEnergy(string groupID)
    {
        if (m_dictUserCardGroups != null)
            if (m_dictUserCardGroups.ContainsKey(groupID))
                return m_dictUserCardGroups[groupID].GetEnergy();
            else return 0;
        else
            return 0;
    }

    public bool IsInOneGroupForCard(string userCardId)
    {
        // Linear scan that stops at the first group holding the card.
        foreach (var item in m_dictUserCardGroups)
        {
            if (item.Value.HasCard(userCardId))
                return true;
        }
        return false;
    }

    public bool IsInOneGroupForRune(string userRuneId)
    {
        foreach (var item in m_dictUserCardGroups)
        {
            if (item.Value.HasRune(userRuneId))
                return true;
        }
        return false;
    }

    public int GetCost(string groupID)
    {
        if (m_dictUserCardGroups != null)
            if (m_dictUserCardGroups.ContainsKey(groupID))
                return m_dictUserCardGroups[groupID].GetCost();
            else return 0;
        else
            return 0;
    }

    public string[] GetUserCardGroupIDs()
    {
        // The array is sized by UserGroupNums but filled from groups whose isFightGroup is false,
        // so the count of such groups must not exceed that size; if it is smaller, the last
        // entries stay null.
        string[] groupID = new string[UserGroupNums];
        int index = 0;
        foreach (KeyValuePair<string, UserCardGroup> kvp in m_dictUserCardGroups)
        {
            if (!kvp.Value.isFightGroup)
            {
                groupID[index] = kvp.Key;
                index++;
            }
        }
        return groupID;
    }

    public string[] GetUserCardIDs()
    {
        // Throws if SetCardsSortType has not run yet, since the list is created only there; the
        // result follows that call's sort order.
        string[] userCardID = new string[m_listUserCardInfo.Count];

        for (int i = 0; i < m_listUserCardInfo.Count; i++)
        {
            userCardID[i] = m_listUserCardInfo[i].UserCardId;
        }
        return userCardID;
    }

    public string[] GetUserRuneIDs()
    {
        // Same rule as above: SetRunesSortType must be called first.
        string[] userRuneID = new string[m_listUserRuneInfo.Count];

        for (int i = 0; i < m_listUserRuneInfo.Count; i++)
        {
            userRuneID[i] = m_listUserRuneInfo[i].UserRuneId;
        }
        return userRuneID;
    }

    public void SetCardsSortType(CardSortType type)
    {
        m_eCardsSortType = type;
        // Each call builds a new list, and any type not named in a case sorts by attack.
        switch (type)
        {
            case CardSortType.OrderByAttack:
                {
                    m_listUserCardInfo = new SortList<UserCardInfo>(new UserCardInfo.ComparerByAttack());
                }
                break;
            case CardSortType.OrderByCost:
                {
                    m_listUserCardInfo = new SortList<UserCardInfo>(new UserCardInfo.ComparerByCost());
                }
                break;
            case CardSortType.OrderByHp:
                {
                    m_listUserCardInfo = new SortList<UserCardInfo>(new UserCardInfo.ComparerByHp());
                }
                break;
            case CardSortType.OrderByLevel:
                {
                    m_listUserCardInfo = new SortList<UserCardInfo>(new UserCardInfo.ComparerByLevel());
                }
                break;
            default:
                {
                    m_listUserCardInfo = new SortList<UserCardInfo>(new UserCardInfo.ComparerByAttack());
                }
                break;
        }
        // The list is a snapshot of the card map at this moment; later changes to the map do not
        // appear until this is called again.
        foreach (UserCardInfo item in m_dictUserCards.Values)
        {
            m_listUserCardInfo.Add(item);
        }
    }

    public void SetRunesSortType(RuneSortType type)
    {
        m_eRunesSortType = type;
        switch (type)
        {
            case RuneSortType.OrderByLevel:
                {
                    m_listUserRuneInfo = new SortList<UserRuneInfo>(new UserRuneInfo.ComparerByLevel());
                }
                break;
            case RuneSortType.OrderByStar:
                {
                    m_listUserRuneInfo = new SortList<UserRuneInfo>(new UserRuneInfo.ComparerByStar());
                }
                break;
            // Any type not named in a case sorts by star.
            default:
                {
                    m_listUserRuneInfo = new SortList<UserRuneInfo>(new UserRuneInfo.ComparerByStar());
                }
                break;
        }
        foreach (UserRuneInfo item in m_dictUserRunes.Values)
        {
            m_listUserRuneInfo.Add(item);
        }
    }

    /// <summary>
    /// Updates the card in every group that may hold it, then the flattened entry if there is one;
    /// an unknown id changes nothing.
    /// </summary>
    public void UpdateCard(string id, int level, int exp)
    {
        foreach (var item in m_dictUserCardGroups.Values)
        {
            item.UpdateCard(id, level, exp);
        }
        if (m_dictUserCards.ContainsKey(id)) m_dictUserCards[id].UpdateCard(level, exp);
    }

    /// <summary>
    /// Touches only the groups; the flattened card map is not changed by a skill update.
    /// </summary>
    public void UpdateCard(string id, string skillid)
    {
        foreach (var item in m_dictUserCardGroups.Values)
        {
            item.UpdateCard(id, skillid);
        }
    }

    /// <summary>
    /// Touches only the groups; the flattened rune map is not changed here.
    /// </summary>
    public void UpdateRune(string id, int level, int exp)
    {
        foreach (var item in m_dictUserCardGroups.Values)
        {
            item.UpdateRune(id, level, exp);
        }
    }

    /// <summary>
    /// True only for objects built with the arena constructor.
    /// </summary>
    public bool IsArenaking
    {
        get
        {
            return m_bIsArenaking;
        }
    }
}
