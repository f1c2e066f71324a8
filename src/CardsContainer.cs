/*
 * Holds a set of user cards built locally from card IDs and levels, keyed by their insertion index
 * as a string ("0", "1", ...). The index-based lookups that build formation arrays depend on those
 * keys staying contiguous. Totals for attack, HP and cost read per-level values from CardDataBase.
 * SetCardsSortType must run before a sorted GetUserCardIDs, since it builds the sorted list from
 * the cards held at that moment.
 */
using System.Collections.Generic;
using LitJson;
using System;

public class CardsContainer
{
    private int m_n32MaxStar;
    public int MaxStar
    {
        get
        {
            return m_n32MaxStar;
        }
    }

    /// <summary>
    /// Holds the enum's default value until SetCardsSortType sets it.
    /// </summary>
    private CardSortType m_eCardsSortType;

    private Dictionary<string, UserCardInfo> m_dictUserCardInfo = new Dictionary<string, UserCardInfo>();

    /// <summary>
    /// Null until SetCardsSortType runs.
    /// </summary>
    private SortList<UserCardInfo> m_listUserCardInfo;

    #region 手动添加卡牌部分

    //添加卡牌
    public void AddCard(string cardID, int level)
    {
        CardData objCardData = null;
        objCardData = CardDataBase.Instance.GetCardForID(cardID);
        JsonData objData = new JsonData();

        //计算出一张新卡的UserCardInfoData
        objData["UserCardId"] = m_dictUserCardInfo.Count;
        objData["Uid"] = "0";
        objData["CardId"] = cardID;
        objData["Level"] = level;
        objData["Exp"] = 0;

        // Exp stays 0 when the card is unknown to CardDataBase or the level is outside ExpArray;
        // otherwise it takes the array value at that level.
        if (objCardData != null)
        {
            if (level >= 0 && level < objCardData.ExpArray.Length)
            {
                objData["Exp"] = objCardData.ExpArray[level];
            }
        }

        //根据cardID和Level构造一个UserCardInfo,保存在获时容器中
        UserCardInfo objUserInfo = new UserCardInfo(objData);
        m_dictUserCardInfo.Add(m_dictUserCardInfo.Count.ToString(), objUserInfo);
    }

    //清空
    public void Clear()
    {
        m_dictUserCardInfo.Clear();
        // Re-running the sort setup with the current type replaces the sorted list with an empty
        // one, so the list no longer refers to the cleared cards.
        SetCardsSortType(m_eCardsSortType);
    }

    #endregion

    #region 数值获取部分

    //通过ID获取用户卡牌信息
    public UserCardInfo GetUserCardInfo(string userCardID)
    {
        if (m_dictUserCardInfo.ContainsKey(userCardID))
        {
            return m_dictUserCardInfo[userCardID];
        }
        else
        {
            return null;
        }
    }

    //获取排序后的用户所有卡牌的userCardID
    public string[] GetUserCardIDs()
    {
        string[] sequences = null;
        sequences = new string[m_dictUserCardInfo.Keys.Count];

        // OrderByGetTime relies on Keys order matching insertion, which holds only while cards are
        // added without removal.
        if (m_eCardsSortType == CardSortType.OrderByGetTime)
        {
            m_dictUserCardInfo.Keys.CopyTo(sequences, 0);
        }
        else
        {
            // m_listUserCardInfo is built by SetCardsSortType; a sort type other than OrderByGetTime
            // needs that call first, and cards added afterwards are not in the list.
            for (int i = 0; i < m_listUserCardInfo.Count; i++)
            {
                sequences[i] = m_listUserCardInfo[i].UserCardId;
            }
        }
        return sequences;
    }


    //表驱动用来战斗时改阵型的 2014.09.15
    public string[] GetUserCardIDs(string[] cardIds)
    {
        string[] sequences = new string[cardIds.Length];
        // temp[k] marks key k as taken, so a card ID repeated in cardIds maps to different held
        // cards.
        int[] temp = new int[m_dictUserCardInfo.Count];//每张卡同时只能出现在一个位置;

        for (int i = 0; i < cardIds.Length; i++)
        {
            for (int k = 0; k < m_dictUserCardInfo.Count; k++)
            {
                // Keys are looked up as "0" to Count-1, which matches what AddCard creates. For
                // example, held cards 0:A, 1:B, 2:A and cardIds [A, A, C] give ["0", "2", null]. A
                // card ID with no free match leaves its slot null.
                if (cardIds[i] == m_dictUserCardInfo[k + ""].CardId
                    && temp[k] == 0)
                {
                    sequences[i] = k + "";
                    temp[k] = 1;
                    break;
                }
            }
        }

        return sequences;

    }

    //根据usercardIds 返回CardIds
    public string[] GetCardIdsToArray(string[] userCardids)
    {
        // The result always has seven slots, so userCardids must have at most seven entries. Slots
        // past its length stay null.
        string[] CardIds = new string[7];

        for (int i = 0; i < userCardids.Length; i++)
        {
            CardIds[i] = m_dictUserCardInfo[userCardids[i]].CardId;
        }

        return CardIds;
    }

    public string GetCardIdsToString(string[] userCardids)
    {
        string Ids = "";
        // userCardids must hold at least one ID. IDs are joined with '_' with no trailing
        // separator, so ["0", "1"] with cards A and B gives "A_B".
        for (int i = 0; i < userCardids.Length - 1; i++)
        {
            Ids += m_dictUserCardInfo[userCardids[i]].CardId + "_";

        }

        Ids += m_dictUserCardInfo[userCardids[userCardids.Length - 1]].CardId;

        return Ids;
    }

    //获取该位置的cardId
    public string GetCardId(string pos)
    {
        // An unknown key throws KeyNotFoundException, unlike GetUserCardInfo, which returns null.
        return m_dictUserCardInfo[pos].CardId;
    }

    /// <summary>
    /// 返回用户总共持有卡牌的数量
    /// </summary>
    public int UserCardsNum
    {
        get
        {
            return m_dictUserCardInfo.Keys.Count;
        }
    }

    /// <summary>
    /// 获取总攻
    /// </summary>
    /// <returns></returns>
    public int GetAttack()
    {
        int attack = 0;

        foreach (UserCardInfo cardInfo in m_dictUserCardInfo.Values)
        {
            // Every held card's ID must exist in CardDataBase, and its Level must index
            // AttackArray. GetEnergy needs the same of HpArray.
            CardData cardData = CardDataBase.Instance.GetCardForID(cardInfo.CardId);
            attack += cardData.AttackArray[cardInfo.Level];
        }

        return attack;
    }

    /// <summary>
    /// 获取总血量
    /// </summary>
    /// <returns></returns>
    public int GetEnergy()
    {
        int hp = 0;

        foreach (UserCardInfo cardInfo in m_dictUserCardInfo.Values)
        {
            CardData cardData = CardDataBase.Instance.GetCardForID(cardInfo.CardId);
            hp += cardData.HpArray[cardInfo.Level];
        }

        return hp;
    }

    /// <summary>
    /// 获取总COST
    /// </summary>
    /// <returns></returns>
    public int GetCost()
    {
        int cost = 0;

        foreach (UserCardInfo cardInfo in m_dictUserCardInfo.Values)
        {
            CardData cardData = CardDataBase.Instance.GetCardForID(cardInfo.CardId);
            // Evolved cards count EvoCost in place of Cost.
            if (cardInfo.Evolution)
            {
                cost += cardData.EvoCost;
            }
            else
            {
                cost += cardData.Cost;
            }
        }
        return cost;
    }

    #endregion

    #region 数据操作部分

    //排序
    public void SetCardsSortType(CardSortType type)
    {
        m_eCardsSortType = type;

        // Each call discards the previous list and fills a new one from every card held now.
        switch (type)
        {
            case CardSortType.OrderByAttack:
                m_listUserCardInfo = new SortList<UserCardInfo>(new UserCardInfo.ComparerByAttack());
                break;

            case CardSortType.OrderByCost:
                m_listUserCardInfo = new SortList<UserCardInfo>(new UserCardInfo.ComparerByCost());
                break;

            case CardSortType.OrderByHp:
                m_listUserCardInfo = new SortList<UserCardInfo>(new UserCardInfo.ComparerByHp());
                break;
            case CardSortType.OrderByLevel:
                m_listUserCardInfo = new SortList<UserCardInfo>(new UserCardInfo.ComparerByLevel());
                break;

            // Unlisted sort types, including OrderByGetTime, still build an attack-ordered list.
            default:
                m_listUserCardInfo = new SortList<UserCardInfo>(new UserCardInfo.ComparerByAttack());
                break;
        }

        
        foreach (string key in m_dictUserCardInfo.Keys)
        {
            var v = m_dictUserCardInfo[key];

            m_listUserCardInfo.Add(v);
        }
    }

    //更新卡牌的等级与经验
    public void UpdateCard(string id, int level,int exp)
    {
        // An unknown id is ignored.
        if (m_dictUserCardInfo.ContainsKey(id))
        {
            m_dictUserCardInfo[id].UpdateCard(level, exp);
        }
    }
    #endregion
}
