/*
 * Drives a row of up to seven card slots. Init binds an array of card entries to the slots: it
 * loads each head texture asynchronously, shows stars, disabled overlays, selection frames and
 * detail badges, and hides the unused slots. Per-slot click handlers route to ClickCard. ClickCard
 * either toggles selection when allowed or opens the detail window, then raises OnClickCard. The
 * array passed to Init is kept and mutated in place, so selection changes show through
 * SelectedCount, SelectedCards and the caller's own reference. Init must run before any click or
 * selection query, since those read m_cards.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class CardLine : MonoBehaviour
{
    public UITexture[] m_uitexCardTex = new UITexture[CARD_COUNT];
    public UISprite[] m_uiHeaderSprite = new UISprite[CARD_COUNT];
    public StarNumManager[] m_StarNumManager = new StarNumManager[CARD_COUNT];
    string[] m_strID = new string[CARD_COUNT];
    /// <summary>
    /// Fixed slot count; the public arrays are sized by it, and Init and Active address slots by
    /// index from 0 up to it.
    /// </summary>
    private const int CARD_COUNT = 7;
    public GameObject[] m_objs = new GameObject[CARD_COUNT];
    public UISprite[] m_SelectFrame = new UISprite[CARD_COUNT];
    public UITexture[] m_Details = new UITexture[CARD_COUNT];

    SelectCards.CardShowSimple[] m_cards;

    public event Action<SelectCards.CardShowSimple> OnClickCard;
    
    public int SelectedCount
    {
        get
        {
            return m_cards.Count(s => s.selected);
        }
    }
    public SelectCards.CardShowSimple[] SelectedCards
    {
        get
        {
            return m_cards.Where(c => c.selected).ToArray();
        }
    }

    /// <summary>
    /// ClickCard consults checkEnableSelect before letting an unselected card become selected. With
    /// a null delegate, an unselected card is never selected by clicking.
    /// </summary>
    public void Init(SelectCards.CardShowSimple[] ids, Func<bool> checkEnableSelect)
    {
        m_checkEnableSelect = checkEnableSelect;
        m_cards = ids;
        for (int i = 0; i < ids.Length; i++)
        {
            m_objs[i].SetActive(true);
            CardData data = Singleton<CardDataBase>.Instance.GetCardForID(ids[i].card_id);
            
            m_strID[i] = "";
            m_strID[i] = data.CardId;
            // Copied to a local so each async callback writes to its own slot; a lambda capturing
            // i would see the shared loop variable after the loop ends.
            UITexture tex = m_uitexCardTex[i];
            ResourceSystem.LoadAsync(Common.GetCardHeadPath(data.CardId),
                (asset) =>
                {
                    tex.mainTexture = asset as Texture;
                });
            m_uitexCardTex[i].gameObject.SetActive(true);
            m_uiHeaderSprite[i].gameObject.SetActive(false);
            m_StarNumManager[i].gameObject.SetActive(true);
            m_StarNumManager[i].setStarNum(data.Star);
            // Disabled entries show the header sprite overlay. The slot's collider is also turned
            // off only when the client language is "ru", so in other languages the card still
            // receives clicks.
            if (!ids[i].enable)
            {
                m_uiHeaderSprite[i].gameObject.SetActive(true);
                if (GameClient.Instance.m_strLanguage == "ru")
                    m_objs[i].GetComponent<Collider>().enabled = false;
            }
            m_SelectFrame[i].gameObject.SetActive(ids[i].selected);

            m_Details[i].gameObject.SetActive(ids[i].showDetail);
        }
        for (int i = ids.Length; i < CARD_COUNT; i++)
        {
            m_objs[i].SetActive(false);
        }
    }
    /// <summary>
    /// Fills every slot from info, so info needs at least CARD_COUNT entries. Unlike Init, it
    /// leaves m_cards, slot visibility, frames and detail badges unchanged.
    /// </summary>
    public void Active(CardData[] info)
    {
        for (int i = 0; i < CARD_COUNT; i++)
        {
            m_strID[i] = info[i].CardId;
            UITexture tex = m_uitexCardTex[i];
            ResourceSystem.LoadAsync(Common.GetCardHeadPath(info[i].CardId),
                (asset) =>
                {
                    tex.mainTexture = asset as Texture;
                });
            m_uitexCardTex[i].gameObject.SetActive(true);
            m_uiHeaderSprite[i].gameObject.SetActive(false);
            m_StarNumManager[i].gameObject.SetActive(true);
            m_StarNumManager[i].setStarNum(info[i].Star);
        }
    }
    void OnClick1()
    {
        ClickCard(0);
    }
    void OnClick2()
    {
        ClickCard(1);
    }
    void OnClick3()
    {
        ClickCard(2);
    }
    void OnClick4()
    {
        ClickCard(3);
    }
    void OnClick5()
    {
        ClickCard(4);
    }
    void OnClick6()
    {
        ClickCard(5);
    }
    void OnClick7()
    {
        ClickCard(6);
    }

    void OnClickDetail_01()
    {
        ShowDetailBox(0);
    }

    void OnClickDetail_02()
    {
        ShowDetailBox(1);
    }

    void OnClickDetail_03()
    {
        ShowDetailBox(2);
    }

    void OnClickDetail_04()
    {
        ShowDetailBox(3);
    }

    void OnClickDetail_05()
    {
        ShowDetailBox(4);
    }

    void OnClickDetail_06()
    {
        ShowDetailBox(5);
    }

    void OnClickDetail_07()
    {
        ShowDetailBox(6);
    }

    bool state;
    private Func<bool> m_checkEnableSelect;
    private bool enableSelect;
    /// <summary>
    /// Example: the card is unselected and m_checkEnableSelect returns false, so the detail window
    /// opens and the card stays unselected. OnClickCard fires in either branch.
    /// </summary>
    void ClickCard(int index)
    {
        if (m_cards[index].selected || (this.m_checkEnableSelect != null && this.m_checkEnableSelect()))
        {
            
            // Assigns the toggled value and then branches on it, so state mirrors the card's new
            // selection.
            if (m_cards[index].selected = !m_cards[index].selected)
            {
                state = true;
            }
            else
            {
                state = false;
            }
            m_SelectFrame[index].gameObject.SetActive(state);
        }
        else
        {
            ShowDetailBox(index);
        }
        if (OnClickCard != null)
        {
            OnClickCard(m_cards[index]);
        }
    }

    void ShowDetailBox(int index)
    {
        var userCard = new UserCardInfo(m_cards[index].user_card_id, m_cards[index].card_id, m_cards[index].level, true, m_cards[index].skill_new, m_cards[index].wash, 0, 0, 0, 0);
        // The window opens only when Init or Active has recorded a card id for this slot.
        if (m_strID[index] != "")
        {
            CardRuneDetailsWindow.ShowUserCard(userCard, CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
        }
    }

    /// <summary>
    /// Deselects every card whose user_card_id is not in exclude; an empty list clears all
    /// selections.
    /// </summary>
    public void UnSelectOther(List<SelectCards.CardShowSimple> exclude)
    {
        for (int i = 0; i < m_cards.Length; i++)
        {
            if (!exclude.Any(m => m.user_card_id == m_cards[i].user_card_id))
            {
                m_SelectFrame[i].gameObject.SetActive(false);
                m_cards[i].selected = false;
            }
        }
    }
}
