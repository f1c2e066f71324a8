/*
 * Fills a row of seven card slots held in parallel arrays that share the slot index. Init fills
 * the first ids.Length slots from the card database and hides the rest, marking cards that are not
 * shown. Active fills all seven slots from CardData it is given. Each OnClickN opens details for
 * the card in slot N-1.
 */
using UnityEngine;

public class CardElementSet : MonoBehaviour {
    public UITexture[] m_uitexCardTex = new UITexture[7]; 
    public UISprite[] m_uiHeaderSprite = new UISprite[7];
    public StarNumManager[] m_StarNumManager = new StarNumManager[7];
    private string[] m_strID = new string[7];
    public GameObject[] m_objs = new GameObject[7];
	
    public void Init(Menu_Cards.CardShowSimple[] ids)
    {
        // More than seven ids runs past the seven-slot arrays and throws.
        for (int i = 0; i < ids.Length; ++i)
        {
            m_objs[i].SetActive(true);
            CardData info = Singleton<CardDataBase>.Instance.GetCardForID(ids[i].id);
            m_strID[i] = "";
            m_strID[i] = info.CardId;
            UITexture uitexCardTex = m_uitexCardTex[i];
            Common.LoadCardHead(info.CardId, uitexCardTex, 0);
            m_uitexCardTex[i].gameObject.SetActive(true);
            m_uiHeaderSprite[i].gameObject.SetActive(false);
            m_StarNumManager[i].gameObject.SetActive(true);
            m_StarNumManager[i].setStarNum(info.Star);


            // A card that is not shown still gets its head and stars, but the header sprite covers
            // it. With language "ru" its collider is also disabled, and nothing in this class
            // turns the collider back on.
            if (ids[i].show == false)
            {
                m_uiHeaderSprite[i].gameObject.SetActive(true);
                if(GameClient.Instance.m_strLanguage =="ru")
                {
                    m_objs[i].GetComponent<Collider>().enabled = false;
                }
            }
        }

        // Hides unused slots; for example, 4 ids leave slots 4 to 6 inactive.
        for (int i = ids.Length; i < 7; ++i)
        {
            m_objs[i].SetActive(false);
        }
    }

    public void Active(CardData[] info)
    {
        // Needs at least seven entries in info. It never touches m_objs, so slots hidden by Init
        // stay hidden.
        for (int i = 0; i < 7; ++i)
        {
            m_strID[i] = info[i].CardId;
            Common.LoadCardHead(info[i].CardId, m_uitexCardTex[i], 0);
            m_uitexCardTex[i].gameObject.SetActive(true);
            m_uiHeaderSprite[i].gameObject.SetActive(false);
            m_StarNumManager[i].gameObject.SetActive(true);
            m_StarNumManager[i].setStarNum(info[i].Star);
        }
    }
	
    /// <summary>
    /// Click handlers are numbered from 1, so OnClick1 reads slot index 0.
    /// </summary>
    void OnClick1()
    {
        if (m_strID[0] != "")
        {
            CardRuneDetailsWindow.ShowBaseCard(m_strID[0]);
        }
    }
    void OnClick2()
    {
        if (m_strID[1] != "")
        {
            CardRuneDetailsWindow.ShowBaseCard(m_strID[1]);
        }
    }
    void OnClick3()
    {
        if (m_strID[2] != "")
        {
            CardRuneDetailsWindow.ShowBaseCard(m_strID[2]);
        }
    }
    void OnClick4()
    {
        if (m_strID[3] != "")
        {
            CardRuneDetailsWindow.ShowBaseCard(m_strID[3]);
        }
    }
    void OnClick5()
    {
        if (m_strID[4] != "")
        {
            CardRuneDetailsWindow.ShowBaseCard(m_strID[4]);
        }
    }
    void OnClick6()
    {
        if (m_strID[5] != "")
        {
            CardRuneDetailsWindow.ShowBaseCard(m_strID[5]);
        }
    }
    void OnClick7()
    {
        if (m_strID[6] != "")
        {
            CardRuneDetailsWindow.ShowBaseCard(m_strID[6]);
        }
    }
}
