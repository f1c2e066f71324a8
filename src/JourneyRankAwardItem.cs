/*
 * Fills one reward row from a JSON entry: the rank range label, then an icon, name, type label and
 * count chosen by the entry's numeric type. The reward window reuses rows as the list scrolls, so
 * Init first resets the labels and cover that differ between types, and the switch then applies
 * the new ones. The stored entry is used again when the icon is clicked.
 */
using UnityEngine;
using LitJson;

public class JourneyRankAwardItem : MonoBehaviour
{
    public  UISprite m_sprHeaderPic = null;
    public UITexture m_texHeaderPic = null;
    public UILabel m_labelCoin = null;
    public UILabel m_labelRankNum = null;
    public StringIDLabel m_strlabelType = null;//Award_1 Award_2 Award_3
    public UILabel m_lblAwardDetailName = null;
    public UITexture m_texHeadCover = null;

    //物体数量
    public UILabel m_lblAwardCount = null;

    JsonData m_JsData = null;

    public void Init(JsonData data)
    {
        // Equal bounds show a single rank such as 3; otherwise both are joined, so start 4 and end
        // 10 read 4~10.
        if (data["range"]["start"].ToString() == data["range"]["end"].ToString())
        {
            m_labelRankNum.text = data["range"]["start"].ToString();
        }
        else
        {
            m_labelRankNum.text = data["range"]["start"].ToString() + "~" + data["range"]["end"].ToString();
        }
        m_JsData = data;
        m_lblAwardDetailName.text = "";
        // Every branch that has a count appends the value to this prefix, giving for example "x
        // 500".
        m_lblAwardCount.text = "x ";
        m_texHeadCover.gameObject.SetActive(false);
        // Parsed from the JSON text, so a non-numeric type throws a FormatException here.
        int type = int.Parse(data["type"].ToString());
        switch (type)
        {
            // Types 1 to 3 use a fixed atlas sprite and hide the texture; the count comes straight
            // from value.
            case 1:
                m_sprHeaderPic.gameObject.SetActive(true);
                m_sprHeaderPic.spriteName = "icon_coin_1";
                m_texHeaderPic.gameObject.SetActive(false);
                m_lblAwardCount.text += data["value"].ToString();
                m_strlabelType.stringID = "Award_1";
                m_sprHeaderPic.transform.localScale = new Vector3(70, 70, 0);
                break;
            case 2:
                m_sprHeaderPic.gameObject.SetActive(true);
                m_sprHeaderPic.spriteName = "icon_dimond_2";
                m_texHeaderPic.gameObject.SetActive(false);
                m_lblAwardCount.text += data["value"].ToString();
                m_strlabelType.stringID = "Award_2";
                m_sprHeaderPic.transform.localScale = new Vector3(70, 70, 0);
                break;
            case 3:
                m_sprHeaderPic.gameObject.SetActive(true);
                m_sprHeaderPic.spriteName = "icon_piece_1";
                m_texHeaderPic.gameObject.SetActive(false);
                m_lblAwardCount.text += data["value"].ToString();
                m_strlabelType.stringID = "Award_3";

                break;
            case 4:
                // The card head arrives asynchronously, so the texture is only set when the load
                // callback runs.
                ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["id"].ToString()), delegate(Object asset)
                {
                    m_texHeaderPic.mainTexture = asset as Texture;
                });
                m_sprHeaderPic.gameObject.SetActive(false);
                CardData cDatav4 = CardDataBase.Instance.GetCardForID(data["id"].ToString());
                if (cDatav4 != null)
                {
                    m_lblAwardDetailName.text = cDatav4.CardName;
                    m_strlabelType.stringID = "Award_4";
                }
                else{
                    m_lblAwardDetailName.text = "";
                    m_strlabelType.text = "";
                }
                
                m_lblAwardCount.text += data["value"].ToString();
                m_texHeaderPic.gameObject.SetActive(true);
                break;
            // These types, like any unlisted type, get only the rank text and the resets above.
            case 5:
            case 6:
            case 8:
            case 9:
                break;
            case 10:
                // Type 10 is an item: its image and name come from the prop table, and the count
                // is only appended when the id is found there.
                PropData pData = PropDataBase.Instance.GetPropDataForID(data["id"].ToString());
                if (pData != null)
                {
                    Common.LoadPropImg(pData.PropId, m_texHeaderPic);
                }
                m_sprHeaderPic.gameObject.SetActive(false);
                m_texHeadCover.gameObject.SetActive(false);
                if (pData != null)
                {
                    m_lblAwardDetailName.text = pData.Name;
                    m_lblAwardCount.text += data["value"].ToString();
                    m_strlabelType.stringID = "items";
                }
                else
                {
                    m_lblAwardDetailName.text = "";
                    m_strlabelType.text = "";
                }
                
                m_texHeaderPic.gameObject.SetActive(true);
                break;
            // Type 7 matches type 4 except that the head cover is shown over the card image and
            // the type label reads chip.
            case 7:
                ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["id"].ToString()), delegate(Object asset)
                {
                    m_texHeaderPic.mainTexture = asset as Texture;
                });
                m_sprHeaderPic.gameObject.SetActive(false);
                m_texHeadCover.gameObject.SetActive(true);
                CardData cDatav7 = CardDataBase.Instance.GetCardForID(data["id"].ToString());

                if (cDatav7 != null)
                {
                    m_lblAwardDetailName.text = cDatav7.CardName;
                    m_strlabelType.stringID = "chip";
                }
                else
                {
                    m_lblAwardDetailName.text = "";
                    m_strlabelType.text = "";
                }

                m_lblAwardCount.text += data["value"].ToString();
                m_texHeaderPic.gameObject.SetActive(true);

                break;

            default:
                break;
        }

    }

    void OnClickTex()
    {
        // Only card rewards (type 4) open the card detail window; other types ignore the click.
        if (!m_JsData["type"].Equals(4))
        {
            return;
        }
        CardRuneDetailsWindow.ShowBaseCard(CardDataBase.Instance.GetCardForID(m_JsData["id"].ToString()), 0, "", "", 0, 0);
    }
}
