/*
 * Fills one row of the login reward list from a JSON entry holding range, type, value and status,
 * plus an id for some types. Types 4 and 7 show a card head, with 7 marked as a fragment; type 10
 * shows a prop texture; types 1, 2, 3 and 88 show a sprite. The label reads value x name, followed
 * by the localised Award_<type> text. Status selects which state object is shown, and a claim
 * click sends NetGetActReward with the range up the hierarchy.
 */
using System;
using UnityEngine;
using LitJson;

public class LastingLoginItem : MonoBehaviour
{
    public Texture[] m_RankNums;

    public StringIDLabel m_strlabLoginDay;
    public UILabel m_labelRes;
    public Transform m_tranCardParent;
    public UISprite m_objBackground;
    public UISprite m_objSpriteCard;
    public GameObject m_objweilinqu;
    public GameObject m_objyilinqu;
    public GameObject m_objlinqu;
    public UITexture m_item;

    /// <summary>
    /// Sent upward unchanged when the reward is claimed.
    /// </summary>
    string m_range = "";

    CardObject m_cardObject;

    public void Init(JsonData data)
    {
        m_range = data["range"].ToString();
        m_strlabLoginDay.Format(new string[] { m_range });

        string name = "";
        int type = int.Parse(data["type"].ToString());
        if (type == 4 || type == 7)
        {
            if (data.Contains("id"))
            {
                CardData carddata = Singleton<CardDataBase>.Instance.GetCardForID(data["id"].ToString());
                if (carddata != null)
                {
                    name = carddata.CardName + " ";
                }

                // The card head is created once and then reused by later Init calls on the same
                // item.
                if (!m_cardObject)
                {
                    m_cardObject = CardObject.Create(CardObject.Type.Head, m_tranCardParent);
                    m_cardObject.independentPanel = false;
                }
                else
                {
                    m_cardObject.gameObject.SetActive(true);
                }

                // When the id is unknown, carddata is null here and the name stays empty.
                m_cardObject.Init(carddata, 0);

                m_cardObject.isFragment = (type == 7);
            }
            m_objSpriteCard.gameObject.SetActive(false);
        }
        else
        {
            m_objSpriteCard.gameObject.SetActive(true);
            if (m_cardObject)
                m_cardObject.gameObject.SetActive(false);
        }

        // The prop texture shows only for type 10; every other type hides it.
        m_item.gameObject.SetActive(type == 10);

        switch (type)
        {
            case 1:
                m_objSpriteCard.spriteName = "icon_coin_1";
                break;

            case 2:
                m_objSpriteCard.spriteName = "icon_dimond_2";
                break;

            case 3:
                m_objSpriteCard.spriteName = "icon_piece_1";
                break;

            case 10:
                // Type 10 hides the sprite again after the else branch above activated it.
                m_objSpriteCard.gameObject.SetActive(false);
                Common.LoadPropImg(data["id"].ToString(),m_item);
                PropData ProData = Singleton<PropDataBase>.Instance.GetPropDataForID(data["id"].ToString());
                if (ProData!=null)
                {
                    name = ProData.Name;
                }
                break;
            case 88:
                // Loads the Pray atlas by resource path each time this case runs and assigns it to
                // the sprite.
                m_objSpriteCard.atlas = Resources.Load("UIAtlas/Pray/Pray", typeof(UIAtlas)) as UIAtlas;
                m_objSpriteCard.spriteName = "xingshi_xiaoicon";
                break;
        }

        // E.g. value 100 with type 1 gives "100 x " followed by the Award_1 string in the NGUI
        // colour markup [FFD26E]…[-].
        m_labelRes.text = data["value"].ToString() + " x " + name;
        m_labelRes.text += "[FFD26E]" + LanguageSystem.Instance.IDTable.GetUIString("Award_" + type.ToString()) + "[-]";

        int status = int.Parse(data["status"].ToString());

        // Statuses 0, 1 and 2 each show exactly one of the three state objects; any other value
        // leaves them as they were.
        switch (status)
        {
            case 0:
                m_objweilinqu.SetActive(true);
                m_objyilinqu.SetActive(false);
                m_objlinqu.SetActive(false);
                break;
            case 1:
                m_objweilinqu.SetActive(false);
                m_objyilinqu.SetActive(false);
                m_objlinqu.SetActive(true);
                break;
            case 2:
                m_objweilinqu.SetActive(false);
                m_objyilinqu.SetActive(true);
                m_objlinqu.SetActive(false);
                break;
        }
    }

    void OnGetActReward()
    {
        // With RequireReceiver, a parent must implement NetGetActReward, as LastingLogin does, or
        // Unity logs an error.
        SendMessageUpwards("NetGetActReward", m_range, SendMessageOptions.RequireReceiver);
    }

    void OnClickHead()
    {
        // Only an active card head that has card data opens details, so rows of other types ignore
        // the click.
        if (m_cardObject && m_cardObject.gameObject.activeSelf)
        {
            if (m_cardObject.baseCardData != null)
                CardRuneDetailsWindow.ShowBaseCard(m_cardObject.baseCardData, 0, "", "", 0, 0);
        }
    }
}
