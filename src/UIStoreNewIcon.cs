/*
 * Fills one store reward icon from a type code string, a count and an id, and opens the matching
 * detail view when the icon is clicked. Init stores the type, count and id in fields, picks the
 * random or fixed marker, and then runs the branch for that type code. That branch either names a
 * sprite or loads a texture asynchronously into the shared card texture, and for some types it
 * also sets stars, a fragment marker, a month-card marker or a skin rarity. OnClickItem reads the
 * fields left by the last Init call, so Init must run before a click can do anything. Init hides
 * only the month-card, fixed and random markers up front, so other widgets keep whatever state
 * they already had.
 */
using LitJson;
using UnityEngine;

public class UIStoreNewIcon : MonoBehaviour {

    /// <summary>
    /// Texture shared by the card, rune, prop and fixed-asset branches; each async load writes into
    /// it when it completes.
    /// </summary>
    public UITexture m_uitexCardTex;

    //头像
    public UISprite m_uiHeaderSprite;

    //星级
    public StarNumManager m_StarNumManager;

    //碎片标识
    public UITexture m_texChip;

    public UITexture m_texFixed;
    public UITexture m_texRandom;

    //数量
    public UILabel m_labNum;

    //月卡标识
    public UITexture m_texMonthCard;
    private bool random;

    /// <summary>
    /// Type code, count and id from the last Init; OnClickItem compares the type as a string, so
    /// "4" and "04" are different codes.
    /// </summary>
    private string type = "0";
    private string num = "0";
    private string id = "";
    private JsonData data = new JsonData();

    /// <summary>
    /// Set only by the type "89" branch of Init; OnClickItem opens the skin card from it.
    /// </summary>
    private SkinData skinData;

    public UITexture m_skin_rarity;
    //时限皮肤道具 标识
    public GameObject m_sign;

    public void Init(string _type, string _num, string _id = "", bool _random = false)
    {
        m_texMonthCard.gameObject.SetActive(false);
        type = _type;
        num = _num;
        id = _id;
        random = _random;
        m_texFixed.gameObject.SetActive(false);
        m_texRandom.gameObject.SetActive(false);
        m_labNum.text = _num;
        // A count of exactly "1" leaves the label blank, while "2" shows "2".
        if (_num == "1")
        {
            m_labNum.text = "";
        }
        if (random)
        {
            m_texRandom.gameObject.SetActive(true);
        }
        else
        {
            m_texFixed.gameObject.SetActive(true);
        }
        if (type == "1")
        {
            m_uiHeaderSprite.spriteName = "icon_coin_1";
            m_uiHeaderSprite.gameObject.SetActive(true);
        }
        else if (type == "2")
        {
            m_uiHeaderSprite.spriteName = "icon_dimond_2";
            m_uiHeaderSprite.gameObject.SetActive(true);
        }
        else if (type == "3")
        {
            m_uiHeaderSprite.spriteName = "icon_piece_1";
            m_uiHeaderSprite.gameObject.SetActive(true);
        }
        else if (type == "4")
        {
            // If the card is not found, Init returns here with the fixed or random marker already
            // shown and no picture set.
            CardData _data = Singleton<CardDataBase>.Instance.GetCardForID(id);
            if (_data == null)
            {
                return;
            }

            // The widget is switched on at once, and the texture appears only when the load
            // callback runs.
            ResourceSystem.LoadAsync(Common.GetCardHeadPath(_data.CardId), (Object asset) =>
            {
                m_uitexCardTex.mainTexture = asset as Texture;
            });
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.setStarNum(_data.Star);
            m_StarNumManager.gameObject.SetActive(true);
        }
        else if (type == "5")
        {
            RuneData _data = Singleton<RuneDataBase>.Instance.GetRuneForID(id);
            if (_data == null)
            {
                return;
            }

            ResourceSystem.LoadAsync(Common.GetRuneImgPath(_data.RuneId), (Object asset) =>
            {
                m_uitexCardTex.mainTexture = asset as Texture;
            });
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.setStarNum(_data.Star);
            m_StarNumManager.gameObject.SetActive(true);
        }
        else if (type == "7")
        {
            CardData _data = Singleton<CardDataBase>.Instance.GetCardForID(id);
            if (_data == null)
            {
                return;
            }

            ResourceSystem.LoadAsync(Common.GetCardHeadPath(_data.CardId), (Object asset) =>
            {
                m_uitexCardTex.mainTexture = asset as Texture;
            });
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.setStarNum(_data.Star);
            m_StarNumManager.gameObject.SetActive(true);
            // Same as the "4" branch, plus the fragment marker.
            m_texChip.gameObject.SetActive(true);
        }
        else if (type == "10")
        {
            // Prop pictures go through Common.LoadPropImg, and stars are hidden because props have
            // none.
            Common.LoadPropImg(id, m_uitexCardTex);
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
            PropData _data = Singleton<PropDataBase>.Instance.GetPropDataForID(id);
        }
        else if (type == "11") // 试炼之证
        {
            ResourceSystem.LoadAsync("UIAtlas/devilTrials/shilianzhizheng_60", (Object asset) =>
            {
                m_uitexCardTex.mainTexture = asset as Texture;
                // MakePixelPerfect resizes the widget to the texture, so it has to run after the
                // texture is assigned inside the callback.
                m_uitexCardTex.MakePixelPerfect();
            });
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
        }
        else if (type == "12") // 起源券
        {
            ResourceSystem.LoadAsync("UIAtlas/strengthen/shangcheng_qiyuequan", (Object asset) =>
            {
                m_uitexCardTex.mainTexture = asset as Texture;
                m_uitexCardTex.MakePixelPerfect();
            });
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
        }
        else if (type == "13") // 龙晶
        {
            ResourceSystem.LoadAsync("UIAtlas/strengthen/Hero/longjin_icon", (Object asset) =>
            {
                m_uitexCardTex.mainTexture = asset as Texture;
            });
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
        }
        else if (type == "88") // 星尘
        {
            // The atlas is loaded synchronously from Resources and assigned before the sprite
            // name, so the name is looked up in that atlas.
            m_uiHeaderSprite.atlas = Resources.Load("UIAtlas/Pray/Pray", typeof(UIAtlas)) as UIAtlas;
            m_uiHeaderSprite.spriteName = "xingshi_xiaoicon";
            m_uiHeaderSprite.gameObject.SetActive(true);
        }
        else if (type == "110") // 好礼月卡
        {
            m_texMonthCard.gameObject.SetActive(true);
        }
        else if (type == "89")
        {
            CardData data = Singleton<CardDataBase>.Instance.GetCardForID(id);
            if (data == null)
            {
                return;
            }
            // Here the count is a skin index. For card id 101 and count "2", the load path is the
            // card head path plus "-2" and the skin id is "1012".
            ResourceSystem.LoadAsync(Common.GetCardHeadPath(data.CardId) + "-" + _num, (Object asset) =>
            {
                m_uitexCardTex.mainTexture = asset as Texture;
            });
            m_uitexCardTex.gameObject.SetActive(true);
            skinData = Singleton<SkinDataBase>.Instance.GetSkinForID(data.CardId + _num);
            // A skin id that is not found leaves skinData null, and the rarity texture is then hidden.
            SetSkinRaity(skinData != null ? skinData.SkinRaity : 0);
            m_StarNumManager.gameObject.SetActive(false);
            // The count label is hidden because the count holds a skin index here, not a quantity.
            m_labNum.gameObject.SetActive(false);

            m_sign.SetActive(true);
        }
    }
    // 皮肤稀有度
    public void SetSkinRaity(int raity)
    {
        if (raity > 0)
        {
            m_skin_rarity.gameObject.SetActive(true);
            string path = "";

            if (GameClient.Instance.m_strLanguage == "chs")
            {
                path = "Localization/chs/textures/text/text_skin_rarity_" + raity.ToString();

            }
            else
            {
                path = "Localization/en/textures/text/text_skin_rarity_" + raity.ToString();
            }

            ResourceSystem.LoadAsync(path, (Object asset) =>
            {
                m_skin_rarity.mainTexture = asset as Texture;
            });
        }
        else
        {
            m_skin_rarity.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each branch looks its item up again by the stored id, so the window matches the last Init
    /// call.
    /// </summary>
    private async void OnClickItem()
    {
        if (type == "4")
        {
            await CardRuneDetailsWindow.ShowBaseCard(Singleton<CardDataBase>.Instance.GetCardForID(id), 0);
        }
        else if (type == "5")
        {
            await CardRuneDetailsWindow.ShowBaseRune((Singleton<RuneDataBase>.Instance.GetRuneForID(id)));
        }
        else if (type == "7")
        {
            CardData _data = Singleton<CardDataBase>.Instance.GetCardForID(id);
            if (_data == null)
            {
                return;
            }
            var info = await CardRuneDetailsWindow.ShowBaseCard(_data.CardId, 0);
            // The flag is set on the window info only after ShowBaseCard has finished.
            info.isFragment = true;
        }
        else if (type == "10")
        {
            PropData _data = Singleton<PropDataBase>.Instance.GetPropDataForID(id);
            // Name, description, prop id and type are copied into a JsonData, because both prop
            // boxes take their input in that form.
            JsonData jd = new JsonData();
            jd["Name"] = _data.Name;
            jd["Description"] = _data.Description;
            jd["PropId"] = _data.PropId;
            jd["Type"] = _data.Type;

            // Props of type 200 open the gift-bag box. Every other prop type opens the detail box
            // prefab, whose callback passes it the same JsonData.
            if (_data.Type == 200)
            {
                var box = await PropGiftBagBox.Create();
                box.Init(jd, 2, null);

            }
            else
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropDetailBoxPrefab", (UIMessageBox box) =>
                {
                    box.GetComponent<PropDetailBox>().init(jd);
                });
            }
        }
        else if (type == "89")
        {
            // If no skin was found during Init, clicking does nothing.
            if (skinData != null)
            {
                CardRuneDetailsWindow.ShowSkinCard(skinData);
            }
        }
    }

}
