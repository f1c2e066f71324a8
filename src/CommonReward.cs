/*
 * Shows one reward entry built from a JSON record and opens a detail view for it on click.
 * SetData, or SetCardOrContracts for cards given as plain values, records some state in fields:
 * the award type, the card, rune, prop or skin data it looked up, and the level, new skill and
 * contract values. OnClickCard later switches on that stored type and reads those fields, so it
 * follows whichever setter ran last. Images come from background loads, and their callbacks turn
 * their widgets on afterwards. CreatReward creates the shared reward prefab under a parent.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class CommonReward : MonoBehaviour
{
    //奖励可泛用一个预制体取消掉其余的
    //装备 卡牌 塔罗牌 宝箱 法阵 道具 
    public UISprite m_sprImg;                              //奖励图片
    public UITexture m_texImg;
    public GameObject m_pobjprop;
    public GameObject m_pobcardObj;                       //卡片实例化的gameobj
    public GameObject m_pobskinObj;                       //放置皮肤的gameobj
    public UILabel mLabNum;                               //数量
    private CardObject m_cardObj;
    public UITexture m_uiHeaderTex;                        //卡牌/形石/符文 头像
    public UISprite m_uiHeaderSprite;
    public StarNumManager m_StarNumManager;                //星级管理器
    public UITexture m_texChip;                //奖励为碎片
    public GameObject m_skillObj;               //新技能
    public UITexture m_skillIcon;               //新技能图片
    public UILabel m_skillNameLab;                                  //新技能名
    // 卡牌详情展示数据
    public UITexture mForm_ContSkill;
    public UITexture mForm_Cont;
    public UITexture mForm_Skillnew;
    public GameObject btn;
    public UILabel m_labName;                                           //道具名称
    /// <summary>
    /// Award type from the last SetData or SetCardOrContracts call; OnClickCard switches on it.
    /// </summary>
    private int awardtypes;
    /// <summary>
    /// Contract condition as text, with "0" stored as "20000"; it is null when the data gave no
    /// condition.
    /// </summary>
    private string cndSkill;
    /// <summary>
    /// New skill id passed to the card detail view; null or empty selects the detail call without a
    /// skill.
    /// </summary>
    private string skillNew;
    /// <summary>
    /// Card level for the detail view, where values above 10 count as remodelled. SetData keeps 0
    /// unless its new-skill branch applies, and SetCardOrContracts always uses 15.
    /// </summary>
    private int level = 0;
    /// <summary>
    /// Parsed from WashTime only for cards whose Level is above 10; otherwise it stays 0.
    /// </summary>
    private int washTime = 0;
    /// <summary>
    /// Lookup results kept for OnClickCard; each setter writes only the one that matches its award
    /// type.
    /// </summary>
    private RuneData m_runeData;
    private CardData m_cardData;
    private PropData m_propdata;
    private SkinData m_skinData;

    public void Init(JsonData data,bool needClick)
    {
        SetData(data);
        if(btn){
            // The click button is optional and is skipped when unassigned; otherwise needClick
            // decides whether it shows.
            btn.gameObject.SetActive(needClick);
        }
    }

    //设置奖励信息
    public void SetData( JsonData data,bool isShowEffect = true)
    {
        // Turns off every optional overlay first, so widgets left from an earlier call on the same
        // instance don't show; each case then turns on only what its type needs.
        m_pobjprop.gameObject.SetActive(true);
        mForm_Cont.gameObject.SetActive(false);
        mForm_ContSkill.gameObject.SetActive(false);
        m_skillObj.gameObject.SetActive(false);
        mLabNum.gameObject.SetActive(false);
        m_StarNumManager.gameObject.SetActive(false);
        mForm_Skillnew.gameObject.SetActive(false);
        m_texChip.gameObject.SetActive(false);
        m_pobskinObj.gameObject.SetActive(false);
        // Both key spellings are accepted, and the capitalised one wins when both exist. With
        // neither key present, awardType stays empty and int.Parse below throws a FormatException,
        // so one of the two is required.
        string awardType = "";
        if (data.Contains("AwardType"))
        {
            awardType = data["AwardType"].ToString();
        }
        else if (data.Contains("type"))
        {
            awardType = data["type"].ToString();
        }
        // awardValue holds an amount for the currency-style types and an id for cards, runes,
        // props and skins.
        string awardValue = "";
        if (data.Contains("AwardValue"))
        {
            awardValue = data["AwardValue"].ToString();
        }
        else if (data.Contains("value"))
        {
            awardValue = data["value"].ToString();
        }
        // Stored before the switch, so OnClickCard sees the type even when a case returns early
        // after a failed lookup.
        awardtypes = int.Parse(awardType);
        // Types with no case here, and the empty cases, leave only the reset state set up above.
        switch (int.Parse(awardType))
        {
            // Types 1 to 3 differ only in sprite name; the amount shown is awardValue as it
            // stands.
            case 1:
                    m_sprImg.gameObject.SetActive(true);
                    mLabNum.gameObject.SetActive(true);
                    mLabNum.text = awardValue;

                    m_texImg.gameObject.SetActive(false);
                    m_sprImg.spriteName = "icon_coin_1";
                    m_pobcardObj.SetActive(false);
                break;
            case 2:                    
                    m_sprImg.gameObject.SetActive(true);

                    m_texImg.gameObject.SetActive(false);
                    mLabNum.gameObject.SetActive(true);
                    mLabNum.text = awardValue;
                m_sprImg.spriteName = "icon_dimond_2";
                m_pobcardObj.SetActive(false);
                break;
            case 3:
               m_sprImg.gameObject.SetActive(true);
                m_texImg.gameObject.SetActive(false);
                mLabNum.gameObject.SetActive(true);
                mLabNum.text = awardValue;
                m_sprImg.spriteName = "icon_piece_1";
                m_pobcardObj.SetActive(false);
                break;
            // Card reward. The fields are cleared first so a reused instance doesn't pass the
            // previous card's skill, level or contract to OnClickCard.
            case 4:                
                m_pobjprop.SetActive(false);
                m_pobcardObj.SetActive(true);
                level = 0;
                washTime = 0;
                skillNew = null;
                cndSkill = null;
                // A CardNum of 1 or more shows the count; an absent, null or zero CardNum leaves
                // the label hidden.
                if (data.Contains("CardNum")){
                    if (data["CardNum"] != null){
                        int cardNum = int.Parse(data["CardNum"].ToString());
                        if (cardNum >= 1){
                            mLabNum.text = cardNum.ToString();
                            mLabNum.gameObject.SetActive(true);
                        }
                    }
                }
                CardData card = Singleton<CardDataBase>.Instance.GetCardForID(awardValue);
                m_cardData = card;
                // With an unknown card id m_cardData becomes null and the method returns, so the
                // card root stays active but empty and a click does nothing.
                if (card == null)
                    return;
                // Remodel branch: it needs a non-empty SkillNew and a Level above 10. Example:
                // Level 12 with SkillNew and ContractCondition shows mForm_ContSkill, while Level
                // 10 with the same data goes to the contract-only form.
                if (data.Contains("SkillNew") && data["SkillNew"] != null && data["SkillNew"].ToString() != "" && data.Contains("Level") && data["Level"] != null && int.Parse(data["Level"].ToString()) > 10){
                    m_uiHeaderSprite.gameObject.SetActive(false);
                    level = int.Parse(data["Level"].ToString());
                    skillNew = data["SkillNew"].ToString();
                    // When the skill id is unknown, m_skillObj still shows, but its icon and name
                    // are left as they were.
                    SkillData skillData = Singleton<SkillDataBase>.Instance.GetSkillData(skillNew);
                    m_skillObj.gameObject.SetActive(true);                                    
                    if (skillData != null){
                        // The icon path is built from the skill's category, and the icon appears
                        // only when its load calls back.
                        string skillPath = "UIAtlas/CardRuneObject/icon_skill_" + skillData.SkillCategory;
                        ResourceSystem.LoadAsync(skillPath, (UnityEngine.Object assets) => {
                            m_skillIcon.mainTexture = assets as Texture;
                            m_skillIcon.gameObject.SetActive(true);
                        });

                        m_skillNameLab.text = skillData.Name;
                        m_skillNameLab.gameObject.SetActive(true);
                    }
                    if (data.Contains("ContractCondition") && data["ContractCondition"] != null){
                        mForm_ContSkill.gameObject.SetActive(true);
                        cndSkill = data["ContractCondition"].ToString();
                        // A contract condition of "0" is stored as "20000"; any other value is
                        // kept as text.
                        if (cndSkill.Equals("0")){
                            cndSkill = "20000";
                        }
                    }
                    else{
                        mForm_Skillnew.gameObject.SetActive(true);
                    }
                }
                else if (data.Contains("ContractCondition") && data["ContractCondition"] != null){
                    // Contract-only branch: it applies when a contract exists but no qualifying
                    // new skill does. For example, Level 8 with SkillNew set still lands here, and
                    // skillNew stays null.
                    mForm_Cont.gameObject.SetActive(true);
                    cndSkill = data["ContractCondition"].ToString();
                    if (cndSkill.Equals("0")){
                        cndSkill = "20000";
                    }
                }
                else{
                    // Plain card with no skill or contract: the header sprite shows and no form
                    // overlay does.
                    m_uiHeaderSprite.gameObject.SetActive(true);
                    mForm_Skillnew.gameObject.SetActive(false);
                }
                // WashTime is read only when it is non-empty and Level is above 10. For example,
                // WashTime "3" with Level 8 leaves washTime at 0.
                if (data.Contains("WashTime")){
                    if (data["WashTime"] != null && data["WashTime"].ToString() != ""){
                        if (data.Contains("Level")){
                            if (data["Level"] != null){
                                if (int.Parse(data["Level"].ToString()) > 10){
                                    if (string.IsNullOrEmpty(data["WashTime"].ToString())){
                                        washTime = 0;
                                    }
                                    else{
                                        washTime = int.Parse(data["WashTime"].ToString());
                                    }
                                }
                            }
                        }
                    }
                }
                string cardHeaderPath = Common.GetCardHeadPath(card.CardId);
                // The header texture becomes visible only once its background load calls back.
                ResourceSystem.LoadAsync(cardHeaderPath, (UnityEngine.Object asset) => {
                    m_uiHeaderTex.mainTexture = asset as Texture;
                    m_uiHeaderTex.gameObject.SetActive(true);
                });
                m_StarNumManager.setStarNum(card.Star);
                m_StarNumManager.gameObject.SetActive(true);

                Common.LoadCardSkinHeadFliker(card, 0, m_pobcardObj.transform, 0.8f);
                break;
            // Rune reward: same layout as a card, but with no count, skill or contract handling.
            case 5:
                m_pobjprop.SetActive(false);
                m_pobcardObj.SetActive(true);
                m_uiHeaderSprite.gameObject.SetActive(true);
                // Uses awardValue, so either key spelling is accepted.
                RuneData rune = Singleton<RuneDataBase>.Instance.GetRuneForID(awardValue);
                m_runeData = rune;
                // An unknown rune id returns early, with the rune root and header sprite shown but
                // no texture or stars.
                if (rune == null)
                    return;
                m_uiHeaderSprite.gameObject.SetActive(true);
                string runeHeaderPath = Common.GetRuneImgPath(rune.RuneId);
                ResourceSystem.LoadAsync(runeHeaderPath, (UnityEngine.Object asset) => {
                    m_uiHeaderTex.mainTexture = asset as Texture;
                    m_uiHeaderTex.gameObject.SetActive(true);
                });
                m_StarNumManager.gameObject.SetActive(true);
                m_StarNumManager.setStarNum(rune.Star);
                break;

            case 6:
                break;
            // Card fragment: card header and stars plus the m_texChip marker. Unlike type 4, the
            // count comes from AwardNum and shows only above 1.
            case 7:
                m_pobjprop.SetActive(false);
                m_uiHeaderSprite.gameObject.SetActive(true);
                if (data.Contains("AwardNum")){
                    if (data["AwardNum"] != null){
                        int awardNum = int.Parse(data["AwardNum"].ToString());
                        if (awardNum > 1){
                            mLabNum.text = awardNum.ToString();
                            mLabNum.gameObject.SetActive(true);
                        }
                    }
                }
                // Uses awardValue as type 5 does, so either key spelling is accepted.
                CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(awardValue);
                m_cardData = cardData;
                if (cardData == null)
                    return;
                // Reuses the cardHeaderPath local declared in the type 4 case, because all switch
                // sections share one scope; moving or renaming that declaration breaks this line.
                cardHeaderPath = Common.GetCardHeadPath(cardData.CardId);
                ResourceSystem.LoadAsync(cardHeaderPath, (UnityEngine.Object assets) => {
                    m_uiHeaderTex.mainTexture = assets as Texture;
                    m_uiHeaderTex.gameObject.SetActive(true);
                });
                m_StarNumManager.gameObject.SetActive(true);
                m_StarNumManager.setStarNum(cardData.Star);
                m_pobcardObj.SetActive(true);
                m_texChip.gameObject.SetActive(true);
                break;
            case 8:
                break;
            case 9:
                break;
            // Prop reward: image by prop id, count from AwardNum when above 1, and m_propdata kept
            // so the click handler can branch on its Type.
            case 10:
                m_pobcardObj.SetActive(false);
                m_pobjprop.SetActive(true);

                Common.LoadPropImg(awardValue, m_texImg);
                m_texImg.gameObject.SetActive(true);
                m_sprImg.gameObject.SetActive(false);
                if (data.Contains("AwardNum")){
                    if (data["AwardNum"] != null){
                        int awardNum = int.Parse(data["AwardNum"].ToString());
                        if (awardNum > 1){
                            mLabNum.text = awardNum.ToString();
                            mLabNum.gameObject.SetActive(true);
                        }
                    }
                }  
                m_propdata =  Singleton<PropDataBase>.Instance.GetPropDataForID(awardValue);
                break;
            case 11:
                break;
            // Types 12 and 13 show a fixed texture with awardValue as the count; the texture is
            // set when its load completes.
            case 12:
                m_pobcardObj.SetActive(false);
                mLabNum.gameObject.SetActive(true);
                mLabNum.text = awardValue;
                ResourceSystem.LoadAsync("UIAtlas/strengthen/shangcheng_qiyuequan", (UnityEngine.Object asset) => {
                    m_texImg.mainTexture = asset as Texture;
                });
                // Unity's bool check on the object skips both an unassigned and a destroyed
                // m_cardObj.
                if (m_cardObj){
                    m_cardObj.gameObject.SetActive(false);
                }
                m_texImg.gameObject.SetActive(true);
                m_sprImg.gameObject.SetActive(false);
                break;
            case 13:
                m_pobcardObj.SetActive(false);
                mLabNum.gameObject.SetActive(true);
                mLabNum.text = awardValue;
                ResourceSystem.LoadAsync("UIAtlas/strengthen/Hero/longjin_icon", (UnityEngine.Object asset) => {
                    m_texImg.mainTexture = asset as Texture;
                });
                if (m_cardObj){
                    m_cardObj.gameObject.SetActive(false);
                }
                m_texImg.gameObject.SetActive(true);
                m_sprImg.gameObject.SetActive(false);
                break;
            case 14:
                break;
            // Unlike types 7 and 10, this reads AwardNum without checking for it, so the key must
            // be present; the count always shows, even for 1.
            case 15:
                m_sprImg.gameObject.SetActive(false);
                m_texImg.gameObject.SetActive(true);
                mLabNum.gameObject.SetActive(true);
                mLabNum.text = data["AwardNum"].ToString();
                Common.LoadPropImg(awardValue, m_texImg);
                m_pobjprop.SetActive(true);
                m_pobcardObj.SetActive(false);
                break;
            case 88:
                m_sprImg.gameObject.SetActive(true);
                mLabNum.gameObject.SetActive(true);
                mLabNum.text = awardValue;
                m_texImg.gameObject.SetActive(false);
                // Assigns a different atlas to m_sprImg before choosing the sprite; that atlas
                // stays on the component after this call.
                m_sprImg.atlas = Resources.Load("UIAtlas/Pray/Pray", typeof(UIAtlas)) as UIAtlas;
                m_sprImg.spriteName = "xingshi_xiaoicon";
                m_pobcardObj.SetActive(false);
                break;
            // Skin reward. The skin id is awardValue followed by AwardNum as text, so value "301"
            // with AwardNum "2" looks up "3012". The same two parts, with AwardNum parsed, go to
            // the CardSkinObject under m_pobskinObj.
            case 89:
                m_pobcardObj.SetActive(false);
                m_pobjprop.SetActive(false);
                mLabNum.gameObject.SetActive(false);
                m_pobskinObj.SetActive(true);
                SkinData skin = Singleton<SkinDataBase>.Instance.GetSkinForID(awardValue.ToString() + data["AwardNum"].ToString());
                m_skinData = skin;
                m_pobskinObj.GetComponentInChildren<CardSkinObject>().SetSkinData(awardValue.ToString(), int.Parse(data["AwardNum"].ToString()));
                break;
            // Types 1001 to 2002 switch m_sprImg to their own atlas. Only 1001, 2001 and 2002 turn
            // the count label on, so 1002 sets the text while the label stays hidden from the
            // reset.
            case 1001:
                mLabNum.gameObject.SetActive(true);
                mLabNum.text = awardValue;
                m_texImg.gameObject.SetActive(false);
                m_sprImg.atlas = Resources.Load("UIAtlas/CrystalAbyss/crystalabyss", typeof(UIAtlas)) as UIAtlas;
                m_sprImg.spriteName = "icon_shuijing";
                m_pobcardObj.SetActive(false);
                break;

            case 1002:
                mLabNum.text = awardValue;
                m_texImg.gameObject.SetActive(false);
                m_sprImg.atlas = Resources.Load("UIAtlas/CrystalAbyss/crystalabyss", typeof(UIAtlas)) as UIAtlas;
                m_sprImg.spriteName = "icon_shuijingtili";
                m_pobcardObj.SetActive(false);
                break;
            case 2001:
                mLabNum.text = awardValue;
                m_texImg.gameObject.SetActive(false);
                m_sprImg.atlas = Resources.Load("UIAtlas/common/ui_common", typeof(UIAtlas)) as UIAtlas;
                m_sprImg.spriteName = "icon_zhanling_exp";
                mLabNum.text = awardValue;
                mLabNum.gameObject.SetActive(true);
                m_sprImg.gameObject.SetActive(true);
                m_pobcardObj.SetActive(false);
                break;
            case 2002:
                mLabNum.text = awardValue;
                m_texImg.gameObject.SetActive(false);
                m_sprImg.atlas = Resources.Load("UIAtlas/common/ui_common", typeof(UIAtlas)) as UIAtlas;
                m_sprImg.spriteName = "icon_jinzhanlinbi";
                mLabNum.text = awardValue;
                mLabNum.gameObject.SetActive(true);
                m_sprImg.gameObject.SetActive(true);
                m_pobcardObj.SetActive(false);
                break;
        }
    }

    //设置佣兵/佣兵契约奖励的信息
    public void SetCardOrContracts(int CardId,int Attack , int HP , string SkillNew, int ContractCondition = -1)
    {
        // Builds the type 4 card state from plain values instead of JSON. Unlike SetData it hides
        // no overlays first, so any shown by an earlier call on this instance stay visible.
        awardtypes = 4;
        m_pobjprop.SetActive(false);
        m_pobcardObj.SetActive(true);
        level = 0;
        washTime = 0;
        skillNew = null;
        cndSkill = null;
        // An unknown id returns with m_cardData null, so a later click does nothing.
        CardData card = Singleton<CardDataBase>.Instance.GetCardForID(CardId.ToString());
        m_cardData = card;
        if (card == null)
            return;
        // An empty SkillNew means no new skill. Level is 15 in both branches, so OnClickCard
        // always treats these cards as remodelled.
        if (SkillNew.ToString() != "")
        {
            m_uiHeaderSprite.gameObject.SetActive(false);
            level = 15;
            skillNew = SkillNew.ToString();
            SkillData skillData = Singleton<SkillDataBase>.Instance.GetSkillData(skillNew);
            m_skillObj.gameObject.SetActive(true);
            if (skillData != null)
            {
                string skillPath = "UIAtlas/CardRuneObject/icon_skill_" + skillData.SkillCategory;
                ResourceSystem.LoadAsync(skillPath, (UnityEngine.Object assets) => {
                    m_skillIcon.mainTexture = assets as Texture;
                    m_skillIcon.gameObject.SetActive(true);
                });

                m_skillNameLab.text = skillData.Name;
                m_skillNameLab.gameObject.SetActive(true);
            }
            // -1 is the default and means no contract. 0 becomes "20000" as in SetData; for
            // example, ContractCondition 0 with a skill shows mForm_ContSkill and stores "20000".
            if (ContractCondition != -1)
            {
                mForm_ContSkill.gameObject.SetActive(true);
                cndSkill = ContractCondition.ToString();
                if (cndSkill.Equals("0"))
                {
                    cndSkill = "20000";
                }
            }
            else
            {
                mForm_Skillnew.gameObject.SetActive(true);
            }

        }
        else
        {
            level = 15;
            if (ContractCondition != -1)
            {
                mForm_Cont.gameObject.SetActive(true);
                cndSkill = ContractCondition.ToString();
                if (cndSkill.Equals("0"))
                {
                    cndSkill = "20000";
                }
            }
            else
            {
                m_uiHeaderSprite.gameObject.SetActive(true);
                mForm_Skillnew.gameObject.SetActive(false);
            }
        }

        // Header, stars and skin head are set up the same way as in SetData's type 4 case.
        string cardHeaderPath = Common.GetCardHeadPath(card.CardId);
        ResourceSystem.LoadAsync(cardHeaderPath, (UnityEngine.Object asset) => {
            m_uiHeaderTex.mainTexture = asset as Texture;
            m_uiHeaderTex.gameObject.SetActive(true);
        });
        m_StarNumManager.setStarNum(card.Star);
        m_StarNumManager.gameObject.SetActive(true);

        Common.LoadCardSkinHeadFliker(card, 0, m_pobcardObj.transform, 0.8f);
    }

    //点击卡牌/形石/符文 进入详情
    private async void OnClickCard()
    {
        // Reads the state left by the last setter; award types with no case here do nothing on
        // click. Because the method is async void, exceptions from the awaited windows are not
        // returned to any caller.
        switch (awardtypes)
        {
            case 4:
                if (m_cardData == null)
                    return;
                // Both branches build the same UserCardInfo except for the skill argument, which
                // is empty when there is no new skill. isRemodel is level > 10: level 15 from
                // SetCardOrContracts gives true, and level 0 gives false.
                if (string.IsNullOrEmpty(skillNew)){
                    bool isRemodel = level > 10;
                    await CardRuneDetailsWindow.ShowUserCard(new UserCardInfo("", m_cardData.CardId, level, isRemodel, "", 0, 0, 0, 0, 0, cndSkill, 0, 0, null, null, null, null),
                        CardRuneDetailsWindow.ButtonType.None,
                        CardRuneDetailsWindow.ButtonType.None);
                }else{
                    bool isRemodel = level > 10;
                    await CardRuneDetailsWindow.ShowUserCard(new UserCardInfo("", m_cardData.CardId, level, isRemodel, skillNew, 0, 0, 0, 0, 0, cndSkill, 0, 0, null, null, null, null),
                        CardRuneDetailsWindow.ButtonType.None,
                        CardRuneDetailsWindow.ButtonType.None);
                }
                break;
            case 5:
                await CardRuneDetailsWindow.ShowBaseRune(m_runeData);
                break;
            case 7:
                await CardRuneDetailsWindow.ShowBaseCard(m_cardData);
                break;
            case 10:
                // Props of Type 200 open a gift bag box built from the prop's name and id; other
                // props show their name and description through EndlessPalaceControl.
                if (m_propdata.Type == 200)
                {
                    JsonData item = new JsonData();
                    item["Name"] = m_propdata.Name;
                    item["PropId"] = m_propdata.PropId;
                    (await PropGiftBagBox.Create()).Init(item, 2, null);
                }
                else
                {
                    Singleton<EndlessPalaceControl>.Instance.ShowObjInfo(m_propdata.Name, m_propdata.Description);
                }
                break;
            case 89:
                await CardRuneDetailsWindow.ShowSkinCard(m_skinData);
                break;
        }


    }

    //创建 奖励实例化物体
    public static GameObject CreatReward(Transform _parentTra)
    {
        // Returns a new instance of the reward prefab, parented under _parentTra.
        GameObject obj = GameObject.Instantiate(Resources.Load("GUI/Common/AwardPrefab/CommonReward") as GameObject, _parentTra);

        return obj;
    }
}
