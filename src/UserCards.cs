using System.Collections.Generic;
using LitJson;

/// <summary>
/// The player's cards ("card.php?do=GetUserCards", the array under "Cards"), keyed by UserCardId.
/// The id lists come out in the order of the last SetCardsSortType or SetConstractSortType call,
/// largest first, which is how the card windows read them; by get time they keep the server's
/// order.
/// </summary>
public class UserCards
{
    private Dictionary<string, UserCardInfo> m_dictUserCardInfo = new Dictionary<string, UserCardInfo>();
    private SortList<UserCardInfo> m_listUserCardInfo;
    private IComparer<UserCardInfo> m_pobjComparer;
    private JsonData m_pobjData;

    public UserCards(JsonData data)
    {
        m_pobjData = data;
        // Throws on a duplicate UserCardId, as UserRunes does.
        if (m_pobjData != null && m_pobjData.Contains("Cards") && m_pobjData["Cards"].IsArray)
        {
            for (int i = 0; i < m_pobjData["Cards"].Count; ++i)
            {
                addCardInfo(new UserCardInfo(m_pobjData["Cards"][i]));
            }
        }
    }

    public UserCards()
    {
        m_pobjData = JsonMapper.ToObject("[]");
    }

    /// <summary>
    /// Highest star among the cards the player has had; raised by the windows when a better card
    /// comes in.
    /// </summary>
    public int MaxStar { get; set; }

    public UserCardInfo GetUserCardInfo(string userCardID)
    {
        if (userCardID != null && m_dictUserCardInfo.ContainsKey(userCardID))
        {
            return m_dictUserCardInfo[userCardID];
        }
        return null;
    }

    public bool addCardInfo(UserCardInfo userCard)
    {
        m_dictUserCardInfo.Add(userCard.UserCardId, userCard);
        CardData card = userCard.BaseCard;
        if (card != null && card.Star > MaxStar)
        {
            MaxStar = card.Star;
        }
        // A card added after sorting still shows up in the sorted lists.
        if (m_listUserCardInfo != null)
        {
            m_listUserCardInfo.Add(userCard);
        }
        return true;
    }

    /// <summary>
    /// Every card id in the current order.
    /// </summary>
    public string[] GetUserCardIDs()
    {
        return CollectIDs(0);
    }

    /// <summary>
    /// Card ids in the current order; with onlyContract just the contract cards.
    /// </summary>
    public string[] GetUserContractCardIDs(bool onlyContract = false)
    {
        return CollectIDs(onlyContract ? 1 : 0);
    }

    /// <summary>
    /// Ids of the cards whose god grace camp is campId.
    /// </summary>
    public List<string> getCardIDsByCamp(int campId)
    {
        List<string> ids = new List<string>();
        foreach (KeyValuePair<string, UserCardInfo> kvp in m_dictUserCardInfo)
        {
            if (kvp.Value.GodGraceCamp == campId)
            {
                ids.Add(kvp.Key);
            }
        }
        return ids;
    }

    public void SetCardsSortType(CardSortType type)
    {
        switch (type)
        {
            case CardSortType.OrderByAttack:
                Sort(new UserCardInfo.ComparerByAttack());
                break;
            case CardSortType.OrderByHp:
                Sort(new UserCardInfo.ComparerByHp());
                break;
            case CardSortType.OrderByCost:
                Sort(new UserCardInfo.ComparerByCost());
                break;
            case CardSortType.OrderByLevel:
                Sort(new UserCardInfo.ComparerByLevel());
                break;
            case CardSortType.OrderById:
                Sort(new UserCardInfo.ComparerById());
                break;
            default:
                // By get time the dictionary order is used; no list is kept.
                m_listUserCardInfo = null;
                break;
        }
    }

    /// <summary>
    /// Sorts for the contract window: by contract card or by contract condition, each within the
    /// card sort type; reorder and sort flip the parts as the comparers describe.
    /// </summary>
    public void SetConstractSortType(ConstractSortType type, CardSortType cardSortType, bool reorder, bool sort)
    {
        if (type == ConstractSortType.OrderByCondition)
        {
            Sort(new UserCardInfo.ComparerByCondition(cardSortType, reorder, sort));
        }
        else
        {
            Sort(new UserCardInfo.ComparerByCardsID(cardSortType, reorder, sort));
        }
    }

    public void UpdateCard(string id, int level, int exp)
    {
        if (m_dictUserCardInfo.ContainsKey(id))
        {
            m_dictUserCardInfo[id].UpdateCard(level, exp);
        }
        // Level changes move a card in every order but get time, so the list is rebuilt.
        if (m_listUserCardInfo != null)
        {
            Resort();
        }
    }

    public void UpdateCard(string id, string skillid)
    {
        if (m_dictUserCardInfo.ContainsKey(id))
        {
            m_dictUserCardInfo[id].UpdateCard(skillid, false);
        }
    }

    private void Sort(IComparer<UserCardInfo> comparer)
    {
        m_pobjComparer = comparer;
        Resort();
    }

    private void Resort()
    {
        m_listUserCardInfo = new SortList<UserCardInfo>(m_pobjComparer);
        foreach (UserCardInfo info in m_dictUserCardInfo.Values)
        {
            m_listUserCardInfo.Add(info);
        }
    }

    /// <summary>
    /// filter 0 keeps every card, 1 only contract cards. The sorted list is ascending, so it is
    /// read from the end to give the largest first.
    /// </summary>
    private string[] CollectIDs(int filter)
    {
        List<string> ids = new List<string>();
        if (m_listUserCardInfo == null)
        {
            foreach (UserCardInfo info in m_dictUserCardInfo.Values)
            {
                if (Keep(info, filter))
                {
                    ids.Add(info.UserCardId);
                }
            }
        }
        else
        {
            for (int i = m_listUserCardInfo.Count - 1; i >= 0; --i)
            {
                if (Keep(m_listUserCardInfo[i], filter))
                {
                    ids.Add(m_listUserCardInfo[i].UserCardId);
                }
            }
        }
        return ids.ToArray();
    }

    private static bool Keep(UserCardInfo info, int filter)
    {
        if (filter == 0)
        {
            return true;
        }
        CardData card = info.BaseCard;
        return card != null && card.isContract;
    }
}
