/*
 * Slots for building a fixed-size card group. SelectCard is one slot with three states: locked,
 * empty and holding a card. SelectCardSet owns an array of them, unlocks the first slots up to a
 * maximum and fills the first free unlocked slot on each equip. A map from user card id to slot
 * lets unequip find the slot again, and getters return slot-ordered arrays with nulls for empty
 * slots. In prize-pick mode, a click on a filled slot reports its user card id to the
 * SetCardInterface two levels up instead of opening card details.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
 
public class SelectCard : MonoBehaviour
{
    public GameObject   m_objCardHead;
    public GameObject   m_objCardHeadMsg;
    public GameObject   m_objLockHead;
    public UITexture    m_uitexCardTex;
    public UILabel      m_labelNextLevel;
    public UILabel      m_labelTimeWait;
    public StarNumManager m_StarNumManager;

    /// <summary>
    /// Slot index in the set, assigned by SelectCardSet.Init; -1 until then.
    /// </summary>
    int m_n32Pos = -1;

    bool        m_bIsLock = true;
    string      m_strUserCardId = null;
    string      m_strCardId = null;
    int         m_n32Cost = 0;
    bool        m_bEquipCard = false;

    public GameObject m_objSelectFlag;
    /// <summary>
    /// Prize-pick mode, switched for all slots by SelectCardSet.EnableSetFlag and DisableSetFlag.
    /// </summary>
    bool m_bSetFlag = false;

    public bool GetSetFlag()
    {
        return m_bSetFlag;
    }

    public void SetSelectFlag(bool flag)
    {
        m_bSetFlag = flag;
    }

    /// <summary>
    /// With clean false only the flag changes and the visuals stay as they were. With clean true
    /// the slot is shown as locked or as an empty head, the level label and stars are hidden, and
    /// its user card id, equip flag and cost are cleared.
    /// </summary>
    public void setLock(bool bLock , bool clean)
    {
        m_bIsLock = bLock;
        if (clean)
        {
            m_objLockHead.SetActive(m_bIsLock);
            if (!m_bIsLock)
            {
                m_objCardHead.SetActive(true);
                m_objCardHeadMsg.SetActive(false);
            }
            else
            {
                m_objCardHead.SetActive(false);
            }
            m_labelNextLevel.gameObject.SetActive(false);
            m_StarNumManager.gameObject.SetActive(false);
            m_bEquipCard = false;
            m_strUserCardId = null;
            m_n32Cost = 0;
        }
    }

    public void SetNextLevel(int level)
    {

    }

    /// <summary>
    /// A locked slot is unlocked and cleaned first, so equipping always works on an unlocked slot.
    /// A null or empty userCardId empties the slot. Otherwise cardid must resolve in CardDataBase,
    /// since its cost, stars and wait are read without a null check. The head texture arrives later
    /// through an asynchronous load.
    /// </summary>
    public void setCardID(string userCardId,string cardid)
    {
        if (this.m_bIsLock)
        {
            setLock(false, true);
        }

        if (string.IsNullOrEmpty(userCardId))
        {
            m_objCardHead.SetActive(true);
            m_objCardHeadMsg.SetActive(false);
            m_StarNumManager.gameObject.SetActive(false);
            m_bEquipCard = false;
            m_strUserCardId = null;
            m_n32Cost = 0;
            m_strCardId = null;
            return;
        }

        m_objCardHead.SetActive(true);
        m_objCardHeadMsg.SetActive(true);

        m_bEquipCard = true ;
        this.m_strUserCardId = userCardId;
        this.m_strCardId = cardid;
        CardData data = Singleton<CardDataBase>.Instance.GetCardForID(cardid);
        m_n32Cost = data.Cost;
        m_StarNumManager.gameObject.SetActive(true);
        m_StarNumManager.setStarNum(data.Star);
        m_labelTimeWait.text = data.Wait;

        ResourceSystem.LoadAsync(Common.GetCardHeadPath(data.CardId), delegate(UnityEngine.Object asset)
        {
            m_uitexCardTex.mainTexture = asset as Texture;
        });
    }

    public string UserCardID
    {
        get { return m_strUserCardId;}
    }

    public string Cardid
    {
        get { return m_strCardId;}
    }

    public int CardCost
    {
        get { return m_n32Cost;}
    }

    public int Pos
    {
        get { return m_n32Pos; }
        set
        { m_n32Pos = value; }
    }

    public bool IsEquipCard
    {
        get { return m_bEquipCard; }
    }

    public bool IsLock
    {
        get { return m_bIsLock;}
    }

    /// <summary>
    /// async void lets the method wait for the details window before attaching the close handler.
    /// </summary>
    async void OnClick()
    {
        // SetPrize hides every flag first, so only this slot's flag is left showing.
        if (m_bSetFlag && !string.IsNullOrEmpty(m_strUserCardId))
        {
            this.transform.parent.parent.GetComponent<SetCardInterface>().SetPrize(m_strUserCardId);
            m_objSelectFlag.SetActive(true);
        }
        else if (!string.IsNullOrEmpty(m_strUserCardId))
        {
            // Details use a fixed level of 10 and the Unequip button. Pressing it sends
            // OnGUIUnEquipCard up the hierarchy with RequireReceiver, so some ancestor must handle
            // it.
            UserCardInfo userCardInfo = new UserCardInfo(
                        "0",
                        m_strCardId,
                        10,
                        false);
            (await CardRuneDetailsWindow.ShowUserCard(userCardInfo, CardRuneDetailsWindow.ButtonType.Unequip)).onClosed += delegate(CardRuneDetailsWindow.ButtonType ret)
            {
                if (ret == CardRuneDetailsWindow.ButtonType.Unequip)
                {
                    SendMessageUpwards("OnGUIUnEquipCard", m_strUserCardId, SendMessageOptions.RequireReceiver);
                }
            };
        }
    }
}

public class SelectCardSet : MonoBehaviour
{
    //record this set max equip num
    private int m_32MaxEquipNum = 0;
    /// <summary>
    /// Slot order is equip order: EquipCard fills the lowest free unlocked index.
    /// </summary>
    public SelectCard[] m_objCards = null;
    /// <summary>
    /// Number of filled slots, raised by EquipCard, lowered by UnEquipCard and reset to 0 by Init.
    /// </summary>
    public int m_n32Count = 0;

    /// <summary>
    /// Locks and cleans every slot and numbers them; call setMaxEquipNum afterwards to open slots
    /// again.
    /// </summary>
    public void Init()
    {
        for (int i = 0; i < m_objCards.Length; i++)
        {
            m_objCards[i].setLock(true, true);
            m_objCards[i].Pos = i;
        }

        HideSelectFlag();
        m_n32Count = 0;
    }

    public void HideSelectFlag()
    {
        for (int i = 0; i < m_objCards.Length; i++)
        {
            m_objCards[i].m_objSelectFlag.SetActive(false);
        }
    }

    public void EnableSetFlag()
    {
        for (int i = 0; i < m_objCards.Length; i++)
        {
           m_objCards[i].SetSelectFlag(true);
        }
    }

    public void DisableSetFlag()
    {
        for (int i = 0; i < m_objCards.Length; i++)
        {
            m_objCards[i].SetSelectFlag(false);
        }
    }

    /// <summary>
    /// Maps each user card id to its slot index; an id equipped twice keeps only its latest slot.
    /// </summary>
    private Dictionary<string, int> m_dicEquipCards = new Dictionary<string, int>();
    /// <summary>
    /// Returns false and logs a warning when every unlocked slot is full, for example for an eighth
    /// card after setMaxEquipNum(7).
    /// </summary>
    public bool EquipCard(string userCardid, string cardid)
    {
        for (int i = 0; i < m_objCards.Length; i++)
        {
            if (!m_objCards[i].IsLock && !m_objCards[i].IsEquipCard)
            {
                m_objCards[i].setCardID(userCardid, cardid);
                m_dicEquipCards[userCardid] = i;
                ++m_n32Count;
                return true;
            }
        }

        DebugLog.LogWarning("UICardPlaceMain->EquipCard err....");
        return false;
    }

    /// <summary>
    /// The slot is looked up by id, emptied and the count lowered; an unknown id logs a warning and
    /// returns false.
    /// </summary>
    public bool UnEquipCard(string userCardid)
    {
        if ( this.m_dicEquipCards.ContainsKey(userCardid ))
        {
            m_objCards[m_dicEquipCards[userCardid]].setCardID(null, null);
            --m_n32Count;
            return true;
        }

        DebugLog.LogWarning("UICardPlaceMain->UnEquipCard err....");
        return false;
    }

    /// <summary>
    /// Unlocks and cleans slots 0 to num - 1, so num must not exceed the slot array length; slots
    /// from num on keep their current state.
    /// </summary>
    public void setMaxEquipNum(int num)
    {
        m_32MaxEquipNum = num;
        for (int i = 0; i < m_32MaxEquipNum; i++ )
        {
            m_objCards[i].setLock(false,true);
        }
    }    

    //get user card id list
    public string[] GetEquipUserCards()
    {
        // A maximum of 0, as before setMaxEquipNum, returns null rather than an empty array.
        if (m_32MaxEquipNum == 0)
        {
            return null;
        }

        // Empty slots leave null at their index. With max 7 and cards only in slots 0 and 2, the
        // result is [a, null, b, null, null, null, null].
        string[] userCards = new string[m_32MaxEquipNum];

        for (int i = 0; i < m_32MaxEquipNum;i++)
        {
            if (m_objCards[i].IsEquipCard)
            {
                userCards[i] = m_objCards[i].UserCardID;
            }
        }

        return userCards;
    }

    //get all equip card id list
    public string[] GetEquipCardIDs()
    {
        if (m_32MaxEquipNum == 0)
        {
            return null;
        }

        string[] cardids = new string[m_32MaxEquipNum];
        for (int i = 0; i < m_32MaxEquipNum; i++ )
        {
            if (m_objCards[i].IsEquipCard)
            {
                cardids[i] = m_objCards[i].Cardid;
            }
        }
        return cardids;
    }

    //get total equip card number
    public int ValidCard()
    {
        return m_n32Count;
    }
}
