/*
 * Fills one award cell from a single JSON award entry. Init first hides the shared icon widgets,
 * then switches on the numeric AwardType. Each case sets the name and count labels and shows
 * either a sprite icon from an atlas or a texture loaded asynchronously. Card and rune awards also
 * show stars, and card awards can show a skill icon and one of several contract or new-skill
 * frames. Skin awards show a rarity badge through SetSkinRaity, which picks a localized texture.
 */
using UnityEngine;
using LitJson;


public class SeasonReceiveAwardItem : MonoBehaviour
{
    public UITexture m_uitexCardTex;
    public UITexture m_uitexCardFrame;
    public UISprite m_uiHeaderSprite;
    public GameObject m_skillObj;
    public UITexture m_skillIcon;
    public UILabel m_skillNameLab;
    public StarNumManager m_StarNumManager;
    public UITexture m_texChip;
    public UILabel m_labName;
    public UILabel m_labCount;
    public UITexture mForm_ContSkill;
    public UITexture mForm_Cont;
    public UITexture mForm_Skillnew;
    string cndSkill;
    string skillNew;
    int level;
    int washTime;
    public UITexture m_skin_rarity;
    public GameObject m_sign;
    public void Init(JsonData data)
    {
        // These four widgets are reset to hidden so each case turns on only what it uses. The
        // skill object, the frames, m_sign and m_skin_rarity are not reset here, so they keep
        // their prefab state unless a case changes them.
        m_texChip.gameObject.SetActive(false);
        m_uitexCardTex.gameObject.SetActive(false);
        m_uiHeaderSprite.gameObject.SetActive(false);
        m_StarNumManager.gameObject.SetActive(false);
        // int.Parse throws on non-numeric text. A type with no case reaches default, which leaves
        // the labels unchanged and the reset widgets hidden.
        int AwardType = int.Parse(data["AwardType"].ToString());
        switch (AwardType)
        {
            // Types 1 to 3 share a pattern: the name comes from the "Award_" + type key and the
            // count from AwardValue. For example, type 2 with AwardValue 50 looks up "Award_2" and
            // shows "x50". The sprite name resolves against the header sprite's current atlas.
            case 1:
                m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString());
                m_labCount.text = "x" + data["AwardValue"].ToString();
                m_uiHeaderSprite.spriteName = "icon_coin_1";
                m_uiHeaderSprite.gameObject.SetActive(true);
                break;
            case 2:
                m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString());
                m_labCount.text = "x" + data["AwardValue"].ToString();
                m_uiHeaderSprite.spriteName = "icon_dimond_2";
                m_uiHeaderSprite.gameObject.SetActive(true);
                break;
            case 3:
                m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString());
                m_labCount.text = "x" + data["AwardValue"].ToString();
                m_uiHeaderSprite.spriteName = "icon_piece_1";
                m_uiHeaderSprite.gameObject.SetActive(true);
                break;
            case 4:
                // AwardValue holds the card ID here. If the lookup returns null, the method exits
                // early with the labels untouched and the icons hidden.
                CardData m_tmpcard = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
                if (m_tmpcard == null)
                    return;
                m_labName.text = m_tmpcard.CardName;
                m_labCount.text = "x1";
                m_uiHeaderSprite.gameObject.SetActive(false);
                // The skill branch needs both SkillNew and Level to be present, non-null and
                // non-empty. Otherwise the contract-only or plain branch is used.
                if (data.Contains("SkillNew") && data["SkillNew"] != null && data["SkillNew"].ToString() != "" && data.Contains("Level") && data["Level"] != null && data["Level"].ToString() != "")
                {
                    m_uitexCardFrame.gameObject.SetActive(false);
                    level = int.Parse(data["Level"].ToString());
                    skillNew = data["SkillNew"].ToString();
                    SkillData skillData = Singleton<SkillDataBase>.Instance.GetSkillData(skillNew);
                    m_skillObj.gameObject.SetActive(true);
                    // The skill icon is chosen by SkillCategory and loaded asynchronously, so it
                    // becomes visible only when the load callback runs.
                    if (skillData != null)
                    {
                        ResourceSystem.LoadAsync("UIAtlas/CardRuneObject/icon_skill_" + skillData.SkillCategory.ToString(), (assets) =>
                        {
                            m_skillIcon.mainTexture = assets as Texture;
                            m_skillIcon.gameObject.SetActive(true);

                        });
                        m_skillNameLab.text = skillData.Name;
                        m_skillNameLab.gameObject.SetActive(true);
                    }

                    // Frame choice: skill plus contract shows mForm_ContSkill, skill alone shows
                    // mForm_Skillnew, contract alone shows mForm_Cont, and neither shows the plain
                    // card frame.
                    if (data.Contains("ContractCondition") && data["ContractCondition"] != null)
                    {
                        mForm_ContSkill.gameObject.SetActive(true);
                        cndSkill = data["ContractCondition"].ToString();
                        if (cndSkill.Equals("0"))
                            cndSkill = "20000";
                    }
                    else
                    {
                        mForm_Skillnew.gameObject.SetActive(true);
                    }
                }
                else if (data.Contains("ContractCondition") && data["ContractCondition"] != null)
                {
                    mForm_Cont.gameObject.SetActive(true);
                    cndSkill = data["ContractCondition"].ToString();
                    if (cndSkill.Equals("0"))
                        cndSkill = "20000";
                }
                else
                {
                    m_uitexCardFrame.gameObject.SetActive(true);
                    mForm_Skillnew.gameObject.SetActive(false);
                }

                // If WashTime is absent, washTime keeps its previous value. An empty value sets 0,
                // and anything else goes through int.Parse.
                if (data.Contains("WashTime") && data["WashTime"] != null)
                {
                    if (string.IsNullOrEmpty(data["WashTime"].ToString()))
                    {
                        washTime = 0;
                    }
                    else
                    {
                        washTime = int.Parse(data["WashTime"].ToString());
                    }
                }

                // The texture is assigned only when loading finishes. Because the widget is
                // activated right away, it shows whatever texture it already had until then.
                ResourceSystem.LoadAsync(Common.GetCardHeadPath(m_tmpcard.CardId), (asset) =>
                {
                    m_uitexCardTex.mainTexture = asset as Texture;
                });
                m_uitexCardTex.gameObject.SetActive(true);
                m_StarNumManager.setStarNum(m_tmpcard.Star);
                m_StarNumManager.gameObject.SetActive(true);
                Common.LoadCardSkinHeadFliker(m_tmpcard, 0, m_uitexCardTex.transform, 0.8f);
                break;
            case 5:
                {
                    // The braces scope m_tmprune to this case. AwardValue is read as the rune ID.
                    RuneData m_tmprune = Singleton<RuneDataBase>.Instance.GetRuneForID(data["AwardValue"].ToString());
                    if (m_tmprune == null)
                        return;
                    m_labName.text = m_tmprune.RuneName;
                    m_labCount.text = "x1";

                    ResourceSystem.LoadAsync(Common.GetRuneImgPath(m_tmprune.RuneId), (asset) =>
                    {
                        m_uitexCardTex.mainTexture = asset as Texture;
                    });
                    m_uitexCardTex.gameObject.SetActive(true);
                    m_StarNumManager.setStarNum(m_tmprune.Star);
                    m_StarNumManager.gameObject.SetActive(true);
                    break;
                }
            case 7:
                {
                    // m_tmpcard was declared in case 4. A variable declared in a switch section is
                    // in scope for the whole switch block, so it can be assigned here without a
                    // new declaration.
                    m_tmpcard = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
                    if (m_tmpcard == null)
                        return;
                    m_labName.text = m_tmpcard.CardName + " " + LanguageSystem.Instance.IDTable.GetUIString("chip");
                    // AwardValue holds the card ID for chips, so the count comes from AwardNum
                    // instead.
                    m_labCount.text = "x" + data["AwardNum"].ToString();
                    ResourceSystem.LoadAsync(Common.GetCardHeadPath(m_tmpcard.CardId), (asset) =>
                    {
                        m_uitexCardTex.mainTexture = asset as Texture;
                    });
                    m_uitexCardTex.gameObject.SetActive(true);
                    m_StarNumManager.setStarNum(m_tmpcard.Star);
                    m_StarNumManager.gameObject.SetActive(true);
                    // The chip overlay is what visually separates a chip from a whole card, since
                    // both use the same head texture.
                    m_texChip.gameObject.SetActive(true);
                    break;
                }
            case 10:
                {
                    // AwardValue is used as the prop ID for both the image and the name, and the
                    // count comes from AwardNum.
                    Common.LoadPropImg(data["AwardValue"].ToString(), m_uitexCardTex);
                    m_uitexCardTex.gameObject.SetActive(true);
                    m_StarNumManager.gameObject.SetActive(false);
                    PropData m_temppropdata = Singleton<PropDataBase>.Instance.GetPropDataForID(data["AwardValue"].ToString());
                    m_labName.text = m_temppropdata.Name;
                    m_labCount.text = "x" + data["AwardNum"].ToString();
                }
                break;
            case 12:
                // Types 12 and 13 use fixed texture paths, and their AwardValue is the amount
                // shown.
                ResourceSystem.LoadAsync("UIAtlas/strengthen/shangcheng_qiyuequan", (asset) =>
                {
                    m_uitexCardTex.mainTexture = asset as Texture;
                    // Runs inside the callback because the widget can only be sized to the
                    // texture's native dimensions after the texture has loaded.
                    m_uitexCardTex.MakePixelPerfect();
                });
                m_uitexCardTex.gameObject.SetActive(true);
                m_StarNumManager.gameObject.SetActive(false);
                m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_12");
                m_labCount.text = "x" + data["AwardValue"].ToString();
                break;
            case 13:
                ResourceSystem.LoadAsync("UIAtlas/strengthen/Hero/longjin_icon", (asset) =>
                {
                    m_uitexCardTex.mainTexture = asset as Texture;
                });
                m_uitexCardTex.gameObject.SetActive(true);
                m_StarNumManager.gameObject.SetActive(false);
                m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_13");
                m_labCount.text = "x" + data["AwardValue"].ToString();
                break;
            case 88://星石
                m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString());
                m_labCount.text = "x" + data["AwardValue"].ToString();
                // The atlas is swapped before the sprite name is set because sprite names resolve
                // against the current atlas. The swap stays on this widget afterwards.
                m_uiHeaderSprite.atlas = Resources.Load("UIAtlas/Pray/Pray", typeof(UIAtlas)) as UIAtlas;
                m_uiHeaderSprite.spriteName = "xingshi_xiaoicon";
                m_uiHeaderSprite.gameObject.SetActive(true);
                m_StarNumManager.gameObject.SetActive(false);
                break;
            case 89://皮肤
                // The skin ID joins the AwardValue and AwardNum strings, so card "1001" with
                // AwardNum "2" gives "10012". The texture path is the card head path for "1001"
                // followed by "-2".
                SkinData skinData = Singleton<SkinDataBase>.Instance.GetSkinForID(data["AwardValue"].ToString() + data["AwardNum"].ToString());
                ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["AwardValue"].ToString()) + "-" + data["AwardNum"].ToString(), (asset) =>
                {
                    m_uitexCardTex.mainTexture = asset as Texture;
                });
                // A missing skin gives an empty name and a rarity of 0, which hides the rarity
                // badge.
                m_labName.text = skinData != null ? skinData.SkinName : "";
                m_labCount.text = "x" + 1;
                m_uiHeaderSprite.gameObject.SetActive(false);
                m_uitexCardTex.gameObject.SetActive(true);
                SetSkinRaity(skinData != null ? skinData.SkinRaity : 0);
                m_sign.SetActive(true);
                break;
            case 2001:
                m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString());
                m_labCount.text = "x" + data["AwardValue"].ToString();
                // Types 2001 and 2002 both switch to the common atlas before naming their sprites.
                m_uiHeaderSprite.atlas = Resources.Load("UIAtlas/common/ui_common", typeof(UIAtlas)) as UIAtlas;
                m_uiHeaderSprite.spriteName = "icon_zhanling_exp";
                m_uiHeaderSprite.gameObject.SetActive(true);
                break;
            case 2002:
                m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString());
                m_labCount.text = "x" + data["AwardValue"].ToString();
                m_uiHeaderSprite.atlas = Resources.Load("UIAtlas/common/ui_common", typeof(UIAtlas)) as UIAtlas;
                m_uiHeaderSprite.spriteName = "icon_jinzhanlinbi";
                m_uiHeaderSprite.gameObject.SetActive(true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// A rarity above zero shows the badge and loads its texture asynchronously. Zero or a negative
    /// value hides it.
    /// </summary>
    public void SetSkinRaity(int raity)
    {
        if (raity > 0)
        {
            m_skin_rarity.gameObject.SetActive(true);
            string texpath = "";
            // Only the "chs" language uses the chs folder, and every other language falls back to
            // en. For example, rarity 3 outside "chs" loads
            // "Localization/en/textures/text/text_skin_rarity_3".
            if (GameClient.Instance.m_strLanguage == "chs")
            {
                texpath = "Localization/chs/textures/text/text_skin_rarity_" + raity;
            }
            else
            {
                texpath = "Localization/en/textures/text/text_skin_rarity_" + raity;
            }
            ResourceSystem.LoadAsync(texpath, (asset) =>
            {
                m_skin_rarity.mainTexture = asset as Texture;
            });
        }
        else
        {
            m_skin_rarity.gameObject.SetActive(false);
        }
    }
}
