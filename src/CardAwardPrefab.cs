/*
 * Fills one award slot from a JSON award entry and opens the matching detail window when clicked.
 * Init first hides every visual and clears the stored card, rune and item. It then builds a
 * caption from "Type" and runs at most one display branch chosen by "AwardType", which shows an
 * atlas icon or an asynchronously loaded texture, stars for cards and runes, and a count label.
 * The branch also stores what OnClickCard needs: card data with contract details, rune data, or an
 * m_item holding a name and description for the prop detail box. Because Init clears these first,
 * a slot holds at most one of them, and a click opens at most one window.
 */
using UnityEngine;
using LitJson;

public class CardAwardPrefab : MonoBehaviour
{
    private UIButtonMessage m_btn;

    public UITexture m_uitexCardTex;
    public UISprite m_uiHeaderSprite;

    public StarNumManager m_StarNumManager;

    //碎片
    public UITexture m_texChip;

    public UILabel m_LabelName;
    public UILabel m_LabelValue;
    public GameObject m_uiFrameTexture;
    /// <summary>
    /// Init clears m_runeData, m_cardData and m_item before a branch fills one of them, so
    /// OnClickCard sees only the current award.
    /// </summary>
    private RuneData m_runeData;
    private CardData m_cardData;
    public JsonData m_item;

    /// <summary>
    /// Contract frame; if none is linked, the card branch creates one and places it over the static
    /// frame.
    /// </summary>
    public UITexture m_pobj_Frame_Contract;
    /// <summary>
    /// cndSkill, skillNew, level and washTime carry contract details from Init to OnClickCard; of
    /// these, only skillNew is cleared by Init.
    /// </summary>
    private string cndSkill;
    private string skillNew;
    private int level;
    private int washTime;
    /// <summary>
    /// Header atlas captured on the first Init; branches 3 and 6 switch back to it after branches
    /// 1, 2 or 88 have put another atlas on the sprite.
    /// </summary>
    private UIAtlas m_defaultHeaderAtlas;

    public void Init(JsonData data)
    {
        // All visuals start hidden, so each branch turns on only what it uses. The chip overlay's
        // scale is set to 110 by 110 on every call, and only the type 7 branch shows it.
        m_uitexCardTex.gameObject.SetActive(false);
        m_uiHeaderSprite.gameObject.SetActive(false);
        m_StarNumManager.gameObject.SetActive(false);
        m_texChip.gameObject.SetActive(false);
        m_texChip.gameObject.transform.localScale = new Vector3(110,110,0);
        // This is read before any branch swaps the atlas, so the first Init caches the sprite's
        // own atlas.
        if (m_defaultHeaderAtlas == null)
            m_defaultHeaderAtlas = m_uiHeaderSprite.atlas;
        if (m_pobj_Frame_Contract != null)
        {
            m_pobj_Frame_Contract.gameObject.SetActive(false);
            // The static frame sits two levels above the card texture; it is shown again because a
            // previous contract award on this slot may have hidden it.
            m_uitexCardTex.transform.parent.parent.Find("staticsprite_frame").gameObject.SetActive(true);
        }
        skillNew = null;
        m_runeData = null;
        m_cardData = null;
        m_item = null;
        m_btn = this.GetComponent<UIButtonMessage>();
        // When no label is linked in the Inspector, a UILabel on a new game object is created so
        // the text writes below don't throw. It isn't under this slot, so the text is never shown.
        if (this.m_LabelName == null)
            m_LabelName = new GameObject("m_LabelName").AddComponent<UILabel>();
        else
            m_LabelName.gameObject.SetActive(false);
        if (this.m_LabelValue == null)
            m_LabelValue = new GameObject("m_LabelValue").AddComponent<UILabel>();
        else
            m_LabelValue.gameObject.SetActive(false);
        // The caption starts empty because a later step appends to it.
        m_LabelName.text = "";

        if (data.Contains("Type"))
        {
            // Types 1, 2, 3 and 6 begin with a date: a Time falling on 5 March becomes "3/5",
            // followed by the Award_login string and two spaces.
            if (data["Type"].ToString() == "1" || data["Type"].ToString() == "2" || data["Type"].ToString() == "3"|| data["Type"].ToString() == "6")
            {
                System.DateTime time = Common.GetTime(data["Time"].ToString());
                m_LabelName.gameObject.SetActive(true);
                m_LabelName.text = time.Month.ToString() + "/" + time.Day.ToString() + LanguageSystem.Instance.IDTable.GetUIString("Award_login") + "  ";
            }
            else if (data["Type"].ToString() == "24")
            {
                // Types 24, 25 and 26 begin with their own strings before the shared append.
                m_LabelName.gameObject.SetActive(true);
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_24");
            }
            else if (data["Type"].ToString() == "25")
            {
                m_LabelName.gameObject.SetActive(true);
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_25");
            }
            else if (data["Type"].ToString() == "26")
            {
                m_LabelName.gameObject.SetActive(true);
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_26");
            }
            // Every Type then has its Award_type_<Type> string appended; for Type 2 the caption
            // becomes the date part followed by that string.
            m_LabelName.gameObject.SetActive(true);
            m_LabelName.text += LanguageSystem.Instance.IDTable.GetUIString("Award_type_" + data["Type"].ToString());

            // Types 31, 41 and 42 replace the whole caption, which drops the text appended above.
            if (data["Type"].ToString() == "31")
            {
                m_LabelName.gameObject.SetActive(true);
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_type_31");
            }
            if (data["Type"].ToString() == "41")
            {
                m_LabelName.gameObject.SetActive(true);
                //返利元宝
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_41");
            }
            if (data["Type"].ToString() == "42")
            {
                m_LabelName.gameObject.SetActive(true);
                //返利晶钻
                m_LabelName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_type_42");
            }
        }


        // AwardType chooses the display; a value with no branch leaves the slot showing only the
        // caption.
        if (data["AwardType"].ToString() == "1")
        {
            //发放铜钱
            m_LabelValue.gameObject.SetActive(true);
            m_LabelValue.text = data["AwardValue"].ToString();
            // Coins use an icon from the common atlas and store nothing for OnClickCard, so
            // clicking this award opens no window.
            m_uiHeaderSprite.atlas = Resources.Load("UIAtlas/common/ui_common", typeof(UIAtlas)) as UIAtlas;
            m_uiHeaderSprite.spriteName = "icon_coin_1";
            m_uiHeaderSprite.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "2")
        {
            //发放元宝
            this.m_item = new JsonData();
            // Diamonds store a name and description in m_item, so a click opens the prop detail
            // box.
            m_item["Name"] = LanguageSystem.Instance.IDTable.GetUIString("晶钻");
            m_item["Description"] = LanguageSystem.Instance.IDTable.GetUIString("Diamonds_Setsumei");
            m_LabelValue.gameObject.SetActive(true);
            m_LabelValue.text = data["AwardValue"].ToString();

            m_uiHeaderSprite.atlas = Resources.Load("UIAtlas/common/ui_common", typeof(UIAtlas)) as UIAtlas;
            m_uiHeaderSprite.spriteName = "icon_dimond_2";
            m_uiHeaderSprite.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "3")  //显示魂章
        {
            if(m_pobj_Frame_Contract != null)//重置
            {
                m_pobj_Frame_Contract.gameObject.SetActive(false);
            }
            m_uitexCardTex.transform.parent.parent.Find("staticsprite_frame").gameObject.SetActive(true);
            m_LabelValue.gameObject.SetActive(true);
            m_LabelValue.text = data["AwardValue"].ToString();
            // Switches back to the cached default atlas, since types 1, 2 or 88 may have left
            // another atlas on this sprite.
            m_uiHeaderSprite.atlas = m_defaultHeaderAtlas;
            m_uiHeaderSprite.spriteName = "icon_piece_1";
            m_uiHeaderSprite.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "6")
        {
            m_LabelValue.gameObject.SetActive(true);
            m_LabelValue.text = data["AwardValue"].ToString();
            // Same restore of the default atlas as in the type 3 branch.
            m_uiHeaderSprite.atlas = m_defaultHeaderAtlas;
            m_uiHeaderSprite.spriteName = "button_rect_stimina";
            m_uiHeaderSprite.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "4")//显示武魂
        {
            // m_cardData is assigned before the null check, so an unknown id leaves it null and
            // returns with only the caption shown. The value label is never turned on in this
            // branch.
            CardData card = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
            this.m_cardData = card;
            if (card == null)
            {
                return;
            }
           
            if(data.Contains("ContractCondition"))//存在技能映射关系，说明是发放灵契
            {
                // A contract frame is created when none is linked, so the steps below always have
                // one to work with.
                if(m_pobj_Frame_Contract == null)
                {
                    m_pobj_Frame_Contract = new GameObject("m_pobj_Frame_Contract").AddComponent<UITexture>();
                }
                string type = "";
                // Level 15 picks the GaoJie frame and any other level picks DiJie; the texture is
                // assigned when loading finishes.
                if(int.Parse( data["Level"].ToString()) == 15)
                {
                    type = "GaoJie";
                }else
                {
                    type = "DiJie";
                }
                ResourceSystem.LoadAsync("Imgs/Defaults/Contract_"+ type, delegate(UnityEngine.Object o)
                {
                    m_pobj_Frame_Contract.mainTexture = o as Texture;
                    
                });
                this.cndSkill = data["ContractCondition"].ToString();//灵契特有的cndSkill仍然加进去
                // A condition of "0" is stored as "20000", which OnClickCard later passes on for
                // contract cards.
                if(this.cndSkill.Equals("0"))
                {
                    this.cndSkill = "20000";
                }
                // skillNew is set only at level 15 and is cleared by Init, so a reused slot does
                // not keep the previous contract's replacement skill.
                if(data.Contains("SkillNew") && data.Contains("Level"))//15级替换技能 
                {
                    this.level = int.Parse(data["Level"].ToString());
                    if(this.level == 15)
                    {
                        this.skillNew = data["SkillNew"].ToString();  
                    }
                    
                }
                
                // The contract frame takes the static frame's parent, scale and local position,
                // then replaces it on screen.
                Transform tf = m_uitexCardTex.transform.parent.parent.Find("staticsprite_frame");
                this.m_pobj_Frame_Contract.transform.parent = tf.parent;
                this.m_pobj_Frame_Contract.transform.localScale = tf.localScale;
                this.m_pobj_Frame_Contract.transform.localPosition = tf.localPosition;
                tf.gameObject.SetActive(false);
                this.m_pobj_Frame_Contract.gameObject.SetActive(true);
                // The collider and the message are added only when missing, so a reused slot does
                // not collect duplicates. The unit-size collider scales with the frame through the
                // copied local scale, and a click sends OnClick to this object.
                if(  this.m_pobj_Frame_Contract.GetComponent<BoxCollider>() == null)//添加点击
                {
                    BoxCollider boxBox = m_pobj_Frame_Contract.gameObject.AddComponent<BoxCollider>();
                    boxBox.size = Vector3.one;
                    boxBox.isTrigger = true;
                }
                if(this.m_pobj_Frame_Contract.GetComponent<UIButtonMessage>() == null)
                {
                    UIButtonMessage btnmessage  = m_pobj_Frame_Contract.gameObject.AddComponent<UIButtonMessage>();
                    btnmessage.target = gameObject;
                    btnmessage.functionName = "OnClick";
                }
                
            }
            
            // An empty WashTime counts as 0; any other value is parsed as an integer.
            if(data.Contains("WashTime"))//洗练状态
            {
                if (data["WashTime"].ToString().Equals(string.Empty))
                {
                    this.washTime = 0;
                }else
                {
                    this.washTime = int.Parse(data["WashTime"].ToString());
                }
            }
            // The head texture arrives later through the callback, while the stars come straight
            // from card.Star.
            ResourceSystem.LoadAsync(Common.GetCardHeadPath(card.CardId), delegate(UnityEngine.Object asset)
            {
                m_uitexCardTex.mainTexture = asset as Texture;
            });
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.setStarNum(card.Star);
            m_StarNumManager.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "5")
        {
            // Runes follow the card pattern: m_runeData is set before the null check, then the
            // rune image and star count are shown.
            RuneData rune = Singleton<RuneDataBase>.Instance.GetRuneForID(data["AwardValue"].ToString());
            this.m_runeData = rune;
            if (rune == null)
            {
                return;
            }
            ResourceSystem.LoadAsync(Common.GetRuneImgPath(rune.RuneId), delegate(UnityEngine.Object asset)
            {
                m_uitexCardTex.mainTexture = asset as Texture;
            });
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.setStarNum(rune.Star);
            m_StarNumManager.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "7")
        {
            m_LabelValue.gameObject.SetActive(true);
            // The count comes from AwardNum, else from Num; with neither key present, this branch
            // writes no label text.
            if (data.Contains("AwardNum"))
            {
                m_LabelValue.text = data["AwardNum"].ToString();
            }
            else if (data.Contains("Num"))
            {
                m_LabelValue.text = data["Num"].ToString();
            }
            CardData card = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
            this.m_cardData = card;
            if (card == null)
            {
                return;
            }
            ResourceSystem.LoadAsync(Common.GetCardHeadPath(card.CardId), delegate(UnityEngine.Object asset)
            {
                m_uitexCardTex.mainTexture = asset as Texture;
            });
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.setStarNum(card.Star);
            m_StarNumManager.gameObject.SetActive(true);
            // Type 7 is the only branch that shows the chip overlay on the card head.
            m_texChip.gameObject.SetActive(true);
        }
        else if (data["AwardType"].ToString() == "9")
        {
            //发放聚气石
            m_LabelValue.gameObject.SetActive(true);
            m_LabelValue.text = data["AwardValue"].ToString();
			// Stones show a fixed texture with AwardValue as the count and no stars.
			ResourceSystem.LoadAsync("Imgs/powerBattle/stone", delegate(UnityEngine.Object asset)
            {
                m_uitexCardTex.mainTexture = asset as Texture;
            });
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
        }
        else if (data["AwardType"].ToString() == "10")
        {
            m_LabelValue.gameObject.SetActive(true);
            if (data.Contains("AwardNum"))
            {
                m_LabelValue.text = data["AwardNum"].ToString();
            }
            else if (data.Contains("Num"))
            {
                m_LabelValue.text = data["Num"].ToString();
            }
            // Props load their image through Common.LoadPropImg and copy the prop's name and
            // description into m_item for the detail box.
            Common.LoadPropImg(data["AwardValue"].ToString(), m_uitexCardTex);
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
            PropData prop = Singleton<PropDataBase>.Instance.GetPropDataForID(data["AwardValue"].ToString());
            this.m_item = new JsonData();
            m_item["Name"] = prop.Name;
            m_item["Description"] = prop.Description;
        }
        else if (data["AwardType"].ToString() == "11")
        {
            // Type 11 shows a fixed texture with no count label.
            ResourceSystem.LoadAsync("UIAtlas/devilTrials/shilianzhizheng_60", delegate(UnityEngine.Object asset)
            {
                m_uitexCardTex.mainTexture = asset as Texture;
                // MakePixelPerfect runs in the callback after the texture is set, so the size
                // follows the loaded texture.
                m_uitexCardTex.MakePixelPerfect();
            });
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
        }
        else if (data["AwardType"].ToString() == "12")
        {
            m_LabelValue.gameObject.SetActive(true);
            ResourceSystem.LoadAsync("UIAtlas/strengthen/shangcheng_qiyuequan", delegate(UnityEngine.Object asset)
            {
                m_uitexCardTex.mainTexture = asset as Texture;
                m_uitexCardTex.MakePixelPerfect();
            });
            m_uitexCardTex.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
            m_LabelValue.text = data["AwardValue"].ToString();
        }

        else if (data["AwardType"].ToString() == "13")
        {
            m_LabelValue.gameObject.SetActive(true);
            ResourceSystem.LoadAsync("UIAtlas/strengthen/Hero/longjin_icon", delegate(UnityEngine.Object asset)
            {
                m_uitexCardTex.mainTexture = asset as Texture;
                m_uitexCardTex.MakePixelPerfect();
            });
            m_uitexCardTex.gameObject.SetActive(true);
            // Type 13 is the only branch that sets the card texture's scale, here to 100 by 100.
            m_uitexCardTex.transform.localScale = new Vector3(100,100,0);
            m_StarNumManager.gameObject.SetActive(false);
            m_LabelValue.text = data["AwardValue"].ToString();
        }
        else if (data["AwardType"].ToString() == "88")
        {
            // Star stones store a name and description in m_item and take their icon from the Pray
            // atlas.
            this.m_item = new JsonData();
            m_item["Name"] = LanguageSystem.Instance.IDTable.GetUIString("Award_88");
            m_item["Description"] = LanguageSystem.Instance.IDTable.GetUIString("StarsStone_Setsumei");
            m_uiHeaderSprite.atlas = Resources.Load("UIAtlas/Pray/Pray", typeof(UIAtlas)) as UIAtlas;
            m_uiHeaderSprite.spriteName = "xingshi_xiaoicon";
            m_uiHeaderSprite.gameObject.SetActive(true);
            m_LabelValue.gameObject.SetActive(true);
            m_LabelValue.text = data["AwardValue"].ToString();
        }
    }

    /// <summary>
    /// Opens the detail window for whatever Init stored; after one Init, at most one of the three
    /// checks passes. Contract cards pass level, the replacement skill (or "" when skillNew is
    /// unset), cndSkill and washTime, while other cards pass zeros and empty strings.
    /// </summary>
    public void OnClickCard()
    {
        if (this.m_cardData != null)
        {
            // isContract comes from the card data, not from whether the JSON entry had
            // ContractCondition.
            if(m_cardData.isContract)
            {
                if(skillNew != null)
                {
                    CardRuneDetailsWindow.ShowBaseCard(this.m_cardData, this.level, skillNew,cndSkill, washTime, 0);
                }else
                {
                    CardRuneDetailsWindow.ShowBaseCard(this.m_cardData, this.level, "",cndSkill, washTime, 0);
                }
                
            }else
            {
                CardRuneDetailsWindow.ShowBaseCard(this.m_cardData, 0, "","",0,0);
            }
            
        }
        if (this.m_runeData != null)
        {
            CardRuneDetailsWindow.ShowBaseRune(this.m_runeData);
        }
        if (this.m_item != null)
        {
            // The prop detail box is created from a prefab path, and the callback fills it with
            // m_item once it exists.
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropDetailBoxPrefab", delegate(UIMessageBox box)
            {
                box.GetComponent<PropDetailBox>().init(m_item);
            });
        }
    }


}
