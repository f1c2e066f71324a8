/*
 * Fills one row of the Devil Trials rank reward list from a JSON entry. The row holds a rank or
 * rank range, an icon and a count, with the reward type picking how the icon and labels are
 * filled. Init sets the id and chip flag only for card and card-fragment rewards, and OnClickTex
 * later uses them to open the card details window. Update resizes the row's colliders to the
 * background every frame.
 */
using UnityEngine;
using LitJson;

public class RankDevilTrialsAwardTarget : MonoBehaviour
{
    public BoxCollider		m_objBigCollider;
    public BoxCollider		m_objSmallCollider;
    public UISprite			m_objBackground;
    public UILabel			m_labelRankNum;
    JsonData m_JsData;
    public UISprite m_sprHeaderPic;
    public UITexture m_texHeaderPic;
    public UITexture m_texTitle;
    public UITexture m_tex_NewTitle;


    public UILabel			m_labelCoin;

    public StringIDLabel m_strlabelType;
    public UILabel m_lblAwardDetailName;
    public UITexture m_texHeadCover;
    public UILabel m_lblAwardCount;

    /// <summary>
    /// This is set only for reward types 4 and 7. When it is null, clicking the icon does nothing.
    /// </summary>
    string m_strID;
    bool m_bIsChip;

    public void Init(JsonData data)
    {
        if (!MainInterface.Instace.isOldDevil)
        {
            m_texTitle.gameObject.SetActive(false);
            m_tex_NewTitle.gameObject.SetActive(true);
        }
        else
        {
            m_texTitle.gameObject.SetActive(true);
            m_tex_NewTitle.gameObject.SetActive(false);
        }

        // These resets run before the switch so a row initialised again does not keep the previous
        // card id, texture size, detail name or cover.
        m_strID = null;
        m_texHeaderPic.transform.localScale = new Vector3(98, 98, 1);

        // Equal bounds show one number, such as "5". Different bounds show a range, such as
        // "4~10".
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
        // Types 1 to 4 append their amount to this "x " prefix. The other types overwrite the
        // whole text.
        m_lblAwardCount.text = "x ";
        m_texHeadCover.gameObject.SetActive(false);
        // int.Parse throws on a non-numeric type. Unlisted types leave only the resets above
        // applied.
        switch (int.Parse(data["type"].ToString()))
        {
            case 1:
                {
                    m_sprHeaderPic.gameObject.SetActive(true);
                    m_sprHeaderPic.spriteName = "icon_coin_1";
                    m_texHeaderPic.gameObject.SetActive(false);
                    // Types 1 to 3 differ only in sprite name, amount field "value" and label
                    // string id. They show the sprite and hide the texture.
                    m_lblAwardCount.text += data["value"].ToString();
                    m_strlabelType.stringID = "Award_1";
                }
                break;
            case 2:
                {
                    m_sprHeaderPic.gameObject.SetActive(true);
                    m_sprHeaderPic.spriteName = "icon_dimond_2";
                    m_texHeaderPic.gameObject.SetActive(false);
                    m_lblAwardCount.text += data["value"].ToString();
                    m_strlabelType.stringID = "Award_2";
                }
                break;
            case 3:
                {
                    m_sprHeaderPic.gameObject.SetActive(true);
                    m_sprHeaderPic.spriteName = "icon_piece_1";
                    m_texHeaderPic.gameObject.SetActive(false);
                    m_lblAwardCount.text += data["value"].ToString();
                    m_strlabelType.stringID = "Award_3";
                }
                break;
            case 4:
                {
                    m_strID = data["id"].ToString();
                    m_bIsChip = false;
                    // The texture is assigned when the async load finishes, so the icon can be
                    // blank until then. It keeps the 98×98 scale set above.
                    ResourceSystem.LoadAsync(Common.GetCardHeadPath(m_strID), (asset) =>
                    {
                        m_texHeaderPic.mainTexture = asset as Texture;
                    });
                    m_sprHeaderPic.gameObject.SetActive(false);

                    var itemData = Singleton<CardDataBase>.Instance.GetCardForID(m_strID);
                    if (itemData != null)
                    {
                        m_lblAwardDetailName.text = itemData.CardName;
                        m_strlabelType.stringID = "Award_4";
                    }
                    else
                    {
                        m_lblAwardDetailName.text = "";
                        m_strlabelType.text = "";
                    }

                    m_lblAwardCount.text += data["num"].ToString();
                    m_texHeaderPic.gameObject.SetActive(true);
                }
                break;
            case 7:
                {
                    m_strID = data["id"].ToString();
                    // The fragment flag and the cover overlay are what set type 7 apart from the
                    // plain card reward in type 4.
                    m_bIsChip = true;
                    ResourceSystem.LoadAsync(Common.GetCardHeadPath(m_strID), (asset) =>
                    {
                        m_texHeaderPic.mainTexture = asset as Texture;
                    });
                    m_sprHeaderPic.gameObject.SetActive(false);
                    m_texHeadCover.gameObject.SetActive(true);

                    var itemData = Singleton<CardDataBase>.Instance.GetCardForID(m_strID);
                    if (itemData != null)
                    {
                        m_lblAwardDetailName.text = itemData.CardName;
                        m_strlabelType.stringID = "chip";
                    }
                    else
                    {
                        m_lblAwardDetailName.text = "";
                        m_strlabelType.text = "";
                    }

                    m_lblAwardCount.text = "x " + data["num"].ToString();
                    m_texHeaderPic.gameObject.SetActive(true);
                }
                break;
            case 10:
                {
                    // Type 10 reads the item name from the prop database by the same id, and uses
                    // "num" for the count.
                    Common.LoadPropImg(data["id"].ToString(), m_texHeaderPic);
                    m_texHeaderPic.gameObject.SetActive(true);
                    m_sprHeaderPic.gameObject.SetActive(false);
                    m_texHeadCover.gameObject.SetActive(false);
                    m_lblAwardCount.text = "x " + data["num"].ToString();
                    m_strlabelType.text = Singleton<PropDataBase>.Instance.GetPropDataForID(data["id"].ToString()).Name;
                }
                break;
            case 11:
                {
                    //试炼勋章
                    ResourceSystem.LoadAsync("UIAtlas/devilTrials/shilianzhizheng_60", (asset) =>
                    {
                        m_texHeaderPic.mainTexture = asset as Texture;
                        // MakePixelPerfect runs after the texture arrives, so it replaces the
                        // 98×98 scale with the loaded image's own size.
                        m_texHeaderPic.MakePixelPerfect();
                    });

                    m_texHeaderPic.gameObject.SetActive(true);
                    m_texHeadCover.gameObject.SetActive(false);
                    m_sprHeaderPic.gameObject.SetActive(false);
                    m_lblAwardCount.text = "x " + data["value"].ToString();
                    m_strlabelType.stringID = "ui_devilTrials_award_11";
                }
                break;
            case 12:
                {
                    //契约券
                    ResourceSystem.LoadAsync("UIAtlas/strengthen/shangcheng_qiyuequan", (asset) =>
                    {
                        m_texHeaderPic.mainTexture = asset as Texture;
                        m_texHeaderPic.MakePixelPerfect();
                    });

                    m_texHeaderPic.gameObject.SetActive(true);
                    m_texHeadCover.gameObject.SetActive(false);
                    m_sprHeaderPic.gameObject.SetActive(false);
                    // Types 11 and 12 take their count from "value", not "num".
                    m_lblAwardCount.text = "x " + data["value"].ToString();
                    m_strlabelType.stringID = "ui_devilTrials_award_12";
                }
                break;
            default:
                break;
        }
    }

    void Update()
    {
        // The big collider matches the background width and is 20 taller. Its center is half the
        // width, so it spans from the local origin to the right edge. For example, a 300×80
        // background gives a 300×100 box centered at (150, 10).
        m_objBigCollider.size = new Vector3(m_objBackground.transform.localScale.x, m_objBackground.transform.localScale.y + 20, m_objBigCollider.size.z);
        m_objBigCollider.center = new Vector3(m_objBackground.transform.localScale.x / 2, 10, m_objBigCollider.center.z);
        // This keeps the small collider's left edge at the local origin, whatever its size.
        m_objSmallCollider.center = new Vector3(m_objSmallCollider.size.x / 2, m_objSmallCollider.center.y, m_objSmallCollider.center.z);
    }

    async void OnClickTex()
    {
        if (string.IsNullOrEmpty(m_strID))
            return;
        (await CardRuneDetailsWindow.ShowBaseCard(m_strID, 0)).isFragment = m_bIsChip;
    }
}
