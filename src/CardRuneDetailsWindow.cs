/*
 * Shows one detail window for either a card or a rune, and keeps the single live instance in
 * current. Each static Show overload turns its input into base data, plus the player's owned
 * record for user items. It then awaits createInstance, which closes any window already held in
 * current and opens a new one. Next it stores the Options and data on current and calls
 * refreshCard or refreshRune, then refreshExtraButtons. Lock and Unlock clicks toggle the owned
 * card's lock through a server request; every other button closes the window and reports its
 * ButtonType through onClosed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;
using LitJson;
using Spine;
using Spine.Unity;
using System.IO;

/// <summary>
/// Callers get an instance only from the static Show methods, which always fill current after
/// createInstance returns.
/// </summary>
public class CardRuneDetailsWindow : UIWindow
{
    /// <summary>
    /// Each value doubles as an index into obj_buttons. getButtonIndex casts an array index to
    /// ButtonType, and refreshExtraButtons indexes obj_buttons by (int)btnUp and (int)btnDown, so
    /// the enum order must match the button array order. Both loops skip index 0 (None).
    /// </summary>
    public enum ButtonType : int
    {
        None = 0,           // 无可显示按钮
        Unlock = 1,         // 解锁
        Lock = 2,           // 锁定
        Equip = 3,          // 装备(武器或坐骑)
        Unequip = 4,        // 卸下(武器或坐骑)
        ConfigureDeck = 5,  // 配牌
        ConfigureSkill = 6, // 配合技
        Hide = 7,           // 隐藏按钮
        Power = 8,          // power up the card (button 8 of obj_buttons)
        Forget = 9,         // forget (button 9 of obj_buttons)
    }

    /// <summary>
    /// 显示参数
    /// </summary>
    public class Options
    {
        /// <summary>
        /// refreshExtraButtons can overwrite btnUp and btnDown with Lock or Unlock, and
        /// RefreshBaseCard sets both to Hide, so the caller's Options object is changed in place.
        /// </summary>
        public ButtonType btnUp;        // 上面的按钮
        public ButtonType btnDown;      // 下面的按钮
        /// <summary>
        /// 0 means "not given": refreshCard then uses the owned card's Level when there is one.
        /// </summary>
        public int level;               // 显示等级(卡片)
        /// <summary>
        /// When non-empty this replaces the owned card's SkillNew as the ultimate; several ids may
        /// be joined with '_'.
        /// </summary>
        public string spellUltima;      // 技能-置换大〇技能(卡片)
        /// <summary>
        /// When non-empty this overrides slot 1 of the base skills, and it wins over the owned
        /// card's NewSkill1.
        /// </summary>
        public string spellBase;        // 技能-置换小技能(卡片)
        /// <summary>
        /// A non-zero value overrides the owned card's SuperWashTime in addSpellUltima; 0 keeps the
        /// card's own count. superWashHigh works the same way for SuperHighWashTime.
        /// </summary>
        public int superWash;           // 超洗
        public int superWashHigh;        // 高超洗
        public int seasonSpecific;          // 赛季专属卡片编号
        public bool spellDescSpecialMode = false;  // 直接描述内容中不再读取技能描述修改中提供的数值，直接描述中进行描述
        /// <summary>
        /// 卡片皮肤展示参数
        /// </summary>
        public bool ShowCardFormSkinAward = false; // 展示卡皮肤卡奖励卡
        public int curShowSkinId = 0; //展示的皮肤id
        /// <summary>
        /// When true, OnClickStrengthenBtn opens the growth window on baseCard even if an owned
        /// card is shown.
        /// </summary>
        public bool fromBaseCard = false;
    }

    //显示
    public GameObject obj_cardruneObjectParent; //卡片对象
    /// <summary>
    /// Holds the enlarged, rotated copy of the card. Every refresh hides it, ShowBigCard shows it,
    /// and the second ShowBigCardImage click hides it again.
    /// </summary>
    public GameObject obj_cardBigParent; //
    /// <summary>
    /// Update scales this together with the card parent.
    /// </summary>
    public Transform tran_infoParent;
    
    public UILabel label_name;                  //卡片名称
    public StringIDLabel label_static_race;     //卡片种族(static)
    public StringIDLabel label_race;            //卡片种族
    public UILabel label_level;                 //卡片等级

    public UITexture texture_sp;                //卡片soul mark
    public UITexture texture_camp;              //经过 camp的翻牌后的控制点增强

    public GameObject obj_superscript;          //角标
    public StringIDLabel label_superscript;     //角标文字

    public UIDraggablePanel panel_skills;       //技能基础
    public GameObject obj_ultimaSkillRoot;      //大招技能
    public GameObject obj_commonSkillRoot;      //基础技能
    public GameObject obj_runeSkillRoot;        //符文技能
    
    public DetailSkillItem obj_ultimaSkill;                 //大招技能控件 -- 卡片
    public DetailSkillItem[] obj_commonSkills;              //基础技能控件 -- 卡片&&符文
    
    public DetailSkillItem obj_runeSkill;                   //技能控件 -- 符文
    public UIGrid obj_buttonGrid;                           //按钮组件
    /// <summary>
    /// Indexed by ButtonType; element 0 is never shown. Buttons not in use are moved under the
    /// grid's parent and deactivated.
    /// </summary>
    public UIButtonMessage[] obj_buttons;                   //按钮列表

    public UIButton btn_seasonCardSkill;

    public UIButton btn_LeftDetail;
    public UIButton btn_RightDetail;
    public UITexture tex_JuexingLevel;
    public UILabel label_JuexingLevel;
    /// <summary>
    /// Awakening entry for the current card. Its Order, NewSkillN and AwakingMaxLevel keys are
    /// read; null hides the awakening label group.
    /// </summary>
    public JsonData cardAwakenData;
    /// <summary>
    /// Hidden while a CardGrowthWindow is open, shown otherwise.
    /// </summary>
    public GameObject strengthenBtn;
    /// <summary>
    /// Skill slots cloned beyond the prefab slots. refreshCard destroys and clears them before it
    /// refills, so repeated refreshes do not pile them up.
    /// </summary>
    List<DetailSkillItem> objExtraUltimaSkills = new List<DetailSkillItem>();
    List<DetailSkillItem> objExtraCommonSkills = new List<DetailSkillItem>();
    /// <summary>
    /// Awakening level being previewed. -1 means "not read yet", so the next refreshCard loads it
    /// from the owned card; RefreshBaseCard puts it back to -1. The arrow buttons move it between 0
    /// and AwakingMaxLevel.
    /// </summary>
    int cardAwakenLevel = -1;
    /// <summary>
    /// If baseCard is set, its id is returned even when baseRune is also set; null when neither is
    /// set.
    /// </summary>
    public string baseId
    {
        get
        {
            if (baseCard != null)
                return baseCard.CardId;
            if (baseRune != null)
                return baseRune.RuneId;
            return null;
        }
    }

    public CardData baseCard { get; protected set; }
    public UserCardInfo userCard { get; protected set; }
    public RuneData baseRune { get; protected set; }
    public UserRuneInfo userRune { get; protected set; }

    /// <summary>
    /// Raised only from OnClickButton, after the window has been closed, with the ButtonType that
    /// closed it.
    /// </summary>
    public event Action<ButtonType> onClosed;

    public Options Opt { get; protected set; }

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.transparent = true;
        op.startTransferEffect = false;
    }


    /// <summary>
    /// 展示对应的神皮的卡片详情
    /// </summary>
    /// <param name="skinProtoData"></param>
    /// <returns></returns>
    public async static System.Threading.Tasks.Task<CardRuneDetailsWindow> ShowSkinCard(SkinData skinProtoData)
    {
        // Skin preview: shows the skin's card at level 0 with no skill or wash overrides.
        // ShowCardFormSkinAward makes both card objects render curShowSkinId.
        return await ShowBaseCard(Singleton<CardDataBase>.Instance.GetCardForID(skinProtoData.CardId.ToString()), new Options()
        {
            level = 0,
            spellUltima = "",
            spellBase = "",
            superWash = 0,
            superWashHigh = 0,
            curShowSkinId = skinProtoData.SkinId,
            ShowCardFormSkinAward = true
        });
    }

    /// <summary>
    /// Looks up the id through CardDataBase, then passes it on; every base-card overload ends in
    /// ShowBaseCard(CardData, Options).
    /// </summary>
    public async static System.Threading.Tasks.Task<CardRuneDetailsWindow> ShowBaseCard(string baseCardId, int _level = 0, string _skillNew = "", string _basicSkill = "", int _superwash = 0, int _highsuperwash = 0)
    {
        return await ShowBaseCard(Singleton<CardDataBase>.Instance.GetCardForID(baseCardId), _level, _skillNew, _basicSkill, _superwash, _highsuperwash);
    }

    public async static System.Threading.Tasks.Task<CardRuneDetailsWindow> ShowBaseCard(CardData cardProtoData, int _level = 0, string _skillNew = "", string _basicSkill = "", int _superwash = 0, int _highsuperwash = 0)
    {
        return await ShowBaseCard(cardProtoData, new Options()
        {
            level = _level,
            spellUltima = _skillNew,
            spellBase = _basicSkill,
            superWash = _superwash,
            superWashHigh = _highsuperwash,
        });
    }

    /// <summary>
    /// createInstance runs first, so any earlier detail window is closed before the new one is
    /// filled. userCard stays null on the fresh instance, so refreshCard takes the base-card path.
    /// </summary>
    public async static System.Threading.Tasks.Task<CardRuneDetailsWindow> ShowBaseCard(CardData cardProtoData, Options opt)
    {
        if (opt == null)
            opt = new Options();

        await createInstance();

        current.Opt = opt;
        current.baseCard = cardProtoData;
        current.refreshCard();
        current.refreshExtraButtons();

        return current;
    }

    /// <summary>
    /// Swaps the card shown in the open window without recreating it; OnLinkClicked uses this for
    /// "card:" links.
    /// </summary>
    public void RefreshBaseCard(string baseCardId)
    {
        RefreshBaseCard(Singleton<CardDataBase>.Instance.GetCardForID(baseCardId));
    }

    public void RefreshBaseCard(CardData cardProtoData)
    {
        // Both buttons are forced to Hide and the owned card is dropped. cardAwakenLevel goes back
        // to -1 so refreshCard reads it anew; without an owned card it then becomes 0.
        Opt.btnUp = ButtonType.Hide;
        Opt.btnDown = ButtonType.Hide;
        current.baseCard = cardProtoData;
        current.userCard = null;
        current.cardAwakenLevel = -1;
        current.refreshCard();
        current.refreshExtraButtons();
    }

    public async static System.Threading.Tasks.Task<CardRuneDetailsWindow> ShowUserCard(string userCardId, ButtonType btnUp = ButtonType.None, ButtonType btnDown = ButtonType.None)
    {
        return await ShowUserCard(userCardId, new Options() { btnUp = btnUp, btnDown = btnDown });
    }

    public async static System.Threading.Tasks.Task<CardRuneDetailsWindow> ShowUserCard(UserCardInfo userCardInfo, ButtonType btnUp = ButtonType.None, ButtonType btnDown = ButtonType.None)
    {
        return await ShowUserCard(userCardInfo, new Options() { btnUp = btnUp, btnDown = btnDown });
    }

    /// <summary>
    /// Searches CardGroup first, then Cards. If neither holds the id, null is passed on and the
    /// window shows the "????" placeholder.
    /// </summary>
    public async static System.Threading.Tasks.Task<CardRuneDetailsWindow> ShowUserCard(string userCardId, Options opt)
    {
        UserCardInfo userCard = null;
        if (UserData.Instance.CardGroup != null)
            userCard = UserData.Instance.CardGroup.GetUserCardInfo(userCardId);
        if (userCard == null && UserData.Instance.Cards != null)
            userCard = UserData.Instance.Cards.GetUserCardInfo(userCardId);

        return await ShowUserCard(userCard, opt);
    }

    public async static System.Threading.Tasks.Task<CardRuneDetailsWindow> ShowUserCard(UserCardInfo userCardInfo, Options opt)
    {
        if (opt == null)
            opt = new Options();

        await createInstance();

        current.Opt = opt;
        // userCardInfo may be null. The id overloads pass null when the card is found in
        // neither collection.
        current.baseCard = userCardInfo?.BaseCard;
        // Keeping the owned record lets refreshCard apply the owned level, replaced skills, soul
        // mark, camp and extra skills, and lets the lock button be offered.
        current.userCard = userCardInfo;
        current.refreshCard();
        current.refreshExtraButtons();

        return current;
    }

    public async static System.Threading.Tasks.Task<CardRuneDetailsWindow> ShowBaseRune(string baseRuneId)
    {
        // Looks up the id through RuneDataBase; every base-rune overload ends in
        // ShowBaseRune(RuneData, Options).
        return await ShowBaseRune(Singleton<RuneDataBase>.Instance.GetRuneForID(baseRuneId));
    }

    public async static System.Threading.Tasks.Task<CardRuneDetailsWindow> ShowBaseRune(RuneData runeProtoData)
    {
        return await ShowBaseRune(runeProtoData, new Options());
    }

    public async static System.Threading.Tasks.Task<CardRuneDetailsWindow> ShowBaseRune(RuneData runeProtoData, Options opt)
    {
        if (opt == null)
            opt = new Options();

        await createInstance();

        current.Opt = opt;
        current.baseRune = runeProtoData;
        current.refreshRune();
        current.refreshExtraButtons();

        return current;
    }

    public async static System.Threading.Tasks.Task<CardRuneDetailsWindow> ShowUserRune(string userRuneId, ButtonType btnUp = ButtonType.None, ButtonType btnDown = ButtonType.None)
    {
        return await ShowUserRune(userRuneId, new Options() { btnUp = btnUp, btnDown = btnDown });
    }

    public async static System.Threading.Tasks.Task<CardRuneDetailsWindow> ShowUserRune(UserRuneInfo userRuneInfo, ButtonType btnUp = ButtonType.None, ButtonType btnDown = ButtonType.None)
    {
        return await ShowUserRune(userRuneInfo, new Options() { btnUp = btnUp, btnDown = btnDown });
    }

    /// <summary>
    /// The search order is Runes, then CardGroup, which is the reverse of the card lookup.
    /// </summary>
    public async static System.Threading.Tasks.Task<CardRuneDetailsWindow> ShowUserRune(string userRuneId, Options opt)
    {
        UserRuneInfo userRune = null;
        if (UserData.Instance.Runes != null)
            userRune = UserData.Instance.Runes.GetUserRuneInfo(userRuneId);
        if (userRune == null && UserData.Instance.CardGroup != null)
            userRune = UserData.Instance.CardGroup.GetUserRuneInfo(userRuneId);

        return await ShowUserRune(userRune, opt);
    }

    public async static System.Threading.Tasks.Task<CardRuneDetailsWindow> ShowUserRune(UserRuneInfo userRuneInfo, Options opt)
    {
        if (opt == null)
            opt = new Options();

        await createInstance();

        current.Opt = opt;
        // A null rune record leaves baseRune null, and refreshRune shows the placeholder.
        current.baseRune = userRuneInfo?.BaseRune;
        current.userRune = userRuneInfo;
        current.refreshRune();
        current.refreshExtraButtons();

        return current;
    }

    public bool isFragment
    {
        get
        {
            // Without a card object (for example after a rune was shown) the getter returns false
            // and the setter does nothing.
            if (!cardObj)
                return false;
            return cardObj.isFragment;
        }
        set
        {
            if (cardObj)
                cardObj.isFragment = value;
        }
    }

    void Update()
    {
        base.Update();

        // Recomputes the scale only when the width changes. screenWidthCached starts at 0, so the
        // first frame always applies it. Example: 1920x1080 gives 1080/1920 = 0.5625, which is
        // 0.59375 or less, so the scale is 1. 2048x1536 gives 0.75, so both panels shrink to 0.96.
        if (Screen.width != screenWidthCached)
        {
            screenWidthCached = Screen.width;
            float resScale = Screen.height / (float)Screen.width;
            if (resScale > 0.59375f)
            {
                //0.59375 = 1080:1820
                resScale = 0.96f;
            }
            else
            {
                resScale = 1f;
            }
            Vector3 cardObjScale = new Vector3(resScale, resScale, 1f);
            obj_cardruneObjectParent.transform.localScale = cardObjScale;
            tran_infoParent.localScale = cardObjScale;
        }
    }
    /// <summary>
    /// 显示活动角标
    /// </summary>
    public void ShowActSubscript()
    {
        // refreshCard rewrites obj_superscript, so this must be called after the Show call has
        // returned, or the tag will be overwritten.
        obj_superscript.SetActive(true);
        label_superscript.stringID = "event_card";
    }


    #region extraButtons
    ButtonType getButtonIndex(UIButtonMessage button)
    {
        // Reverse lookup of a button's array index as a ButtonType. A button not in the array, or
        // the one at index 0, yields None.
        for (int i = 1; i < obj_buttons.Length; ++i)
        {
            if (button == obj_buttons[i])
                return (ButtonType)i;
        }
        return ButtonType.None;
    }

    public void OnLinkClicked(string linkText)
    {
        var popup = UISystem.Instance.FindMessageBox<CardRuneDetailsBox>();
        // A "card:" prefix swaps this window to that base card in place, e.g. "card:1234" leads to
        // RefreshBaseCard("1234"). Any other link closes an open keyword box and opens a new one
        // with the raw link text.
        if (linkText.StartsWith("card:"))
        {
            // refresh card
            RefreshBaseCard(linkText.Replace("card:", ""));
            return;
        }

        if (popup != null)
            popup.Cancel();

        const string windowPrefab = "GUI/CommonWindows/CardRuneInfo/CardRuneDetailsKeywordBoxPrefab";
        // The box is created asynchronously, so popup is only reassigned inside the callback.
        UISystem.Instance.CreateMessageBox(windowPrefab,
            UILayer.ZOrder.Layer_Dialogue,
            delegate (UIMessageBox layer)
            {
                popup = layer as CardRuneDetailsBox;
                popup.Init(linkText);
            });
    }

    void OnClickButton(GameObject button)
    {
        ButtonType type = getButtonIndex(button.GetComponent<UIButtonMessage>());
        // Lock and Unlock keep the window open and need an owned card; every other type closes the
        // window and then raises onClosed with that type.
        if (type == ButtonType.Lock || type == ButtonType.Unlock)
        {
            if (userCard == null)
                return;

            // The response callback always clears the loading indicator first, whether or not the
            // request succeeded.
            UISystem.Instance.StartLoading(gameObject);

            WWWForm form = new WWWForm();
            // Sends the wanted new state: "1" locks a card that is unlocked now, "0" unlocks a
            // locked one.
            form.AddField("Lock", userCard.Lock ? "0" : "1");
            form.AddField("UserCardId", userCard.UserCardId);      
            
            GameServer.Instance.Request("card.php?do=LockCard", form, (GameServer.Response ret) =>
            {
                UISystem.Instance.OnLoadOK(gameObject);

                // 调用成功
                if (ret.Success)
                {
                    // Local state flips only on success; refreshExtraButtons then swaps the Lock
                    // button for Unlock or back.
                    userCard.Lock = !userCard.Lock;
                    refreshExtraButtons();
                }
            });
        }
        else
        {            
            UISystem.Instance.Backward(gameObject, delegate
            {
                if (onClosed != null)
                    onClosed(type);
            });
        }
    }

    void OnGUIClickBtnCancel()
    {
        // Closes without raising onClosed.
        UISystem.Instance.Backward(gameObject);
    }

    void OnClickBtnSeasonCardSkill()
    {
        // An underscore means several ids are joined, and the raw string goes to SecInit;
        // otherwise it is a single id resolved through SkillDataBase. The button is only shown
        // when refreshCard found extra skills on the owned card.
        if (ExtraSkills.ToString().Contains("_"))
        {
            UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/FightCooperationPower", UILayer.ZOrder.Layer_MessageBox_Medium, delegate (UIMessageBox box)
            {
                box.GetComponent<FightCooperationPower>().SecInit(ExtraSkills);
            });
        }
        else
        {
            UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/FightCooperationPower", UILayer.ZOrder.Layer_MessageBox_Medium, delegate (UIMessageBox box)
            {
                box.GetComponent<FightCooperationPower>().Init(Singleton<SkillDataBase>.Instance.GetSkillData(ExtraSkills));
            });
        }

    }
    #endregion

    #region refreshCard

    /// <summary>
    /// Counts base-skill slots filled in the current refresh. The first obj_commonSkills.Length ids
    /// reuse prefab slots; later ones are clones. countSpellUltima works the same way, with one
    /// prefab slot.
    /// </summary>
    int countSpellBase = 0;
    int countSpellUltima = 0;
    /// <summary>
    /// Toggled by ShowBigCardImage between the framed big card and the enlarged art.
    /// </summary>
    bool showImageOnly = false;
    string ExtraSkills;
    int screenWidthCached;

    #region 换皮肤相关
    public CardSkinManager cardSkinManager;
    public GameObject m_cardSkinOpenDoor;
    #endregion
    /// <summary>
    /// 初始化卡的皮肤相关
    /// </summary>
    /// <param name="baseCardInfo">卡基础数据</param>
    public void SetCardSkin(CardData baseCardInfo)
    {
        // Called at the end of every refreshCard. When an owned card is shown but is missing from
        // both CardGroup and Cards, its skin list is dropped. A null list grays the door sprites
        // and the sibling "b1". The manager is initialised in every case, with the list (possibly
        // null) and the current Options.
        cardSkinManager.gameObject.SetActive(true);
        List<SkinData> allCardSkin = Singleton<SkinDataBase>.Instance.GetSkinDatasForCardID(baseCardInfo.CardId);
        // 一定有玩家有卡已经获得的情况判断
        if (userCard != null && allCardSkin != null)
        {
            UserCardInfo userCardInfo = null;
            if (UserData.Instance.CardGroup != null)
                userCardInfo = UserData.Instance.CardGroup.GetUserCardInfo(userCard.UserCardId);
            if (userCardInfo == null && UserData.Instance.Cards != null)
                userCardInfo = UserData.Instance.Cards.GetUserCardInfo(userCard.UserCardId);

            if (userCardInfo == null)
                allCardSkin = null;
        }

        if (allCardSkin == null)
        {
            // 立绘置灰
            foreach (var skinOpenDoor in m_cardSkinOpenDoor.GetComponentsInChildren<UISprite>())
            {
                Common.setGrayColor(skinOpenDoor.gameObject, true);
            }
            Common.setGrayColor(m_cardSkinOpenDoor.transform.parent.Find("b1").gameObject, true);
            Debug.Log("SetCardSkin::card :" + baseCardInfo.CardId + "not skins");
        }
        cardSkinManager.InitCardSkinData(allCardSkin, Opt);
    }

    /// <summary>
    /// 刷新一下卡牌的皮肤使用部分
    /// </summary>
    /// <param name="skinId">Skin identifier.</param>
    public void RefreshCardSkin(int skinId)
    {
        // Redraws both card objects with the given skin; either may still be null if no card has
        // been shown yet.
        cardObj?.refreshShowCardSkin(skinId);
        cardBigObj?.refreshShowCardSkin(skinId);
    }
    CardObject cardObj; //卡片对象
    RuneObject runeObj; //符文对象
    CardObject cardBigObj; //卡片大图对象

    /// <summary>
    /// Redraws every card part from baseCard, userCard, Opt and cardAwakenLevel. A null baseCard
    /// gives a placeholder with the skill roots hidden. Otherwise it picks the level, initialises
    /// the card objects on the contract, base or owned path, and resolves the awakening level and
    /// the skill strings. It then refills the skill slots, rebuilds the colliders a tick later, and
    /// loads the skins.
    /// </summary>
    void refreshCard()
    {
        obj_cardBigParent.gameObject.SetActive(false);
        btn_seasonCardSkill.gameObject.SetActive(false);
        texture_sp.gameObject.SetActive(false);

        if (baseCard == null)
        {
            label_name.text = "????";

            obj_ultimaSkillRoot.SetActive(false);
            obj_commonSkillRoot.SetActive(false);
            obj_runeSkillRoot.SetActive(false);
            label_level.text = "0";
            label_race.text = "????";
            obj_superscript.SetActive(false);

            // Card objects are created once and reused across refreshes; on the placeholder path
            // they are still initialised, with null data.
            if (!cardObj)
                cardObj = CardObject.Create(CardObject.Type.Big, obj_cardruneObjectParent.transform);
            if (!cardBigObj)
                cardBigObj = CardObject.Create(CardObject.Type.Big, obj_cardBigParent.transform);

            cardObj.Init(baseCard, Opt.ShowCardFormSkinAward ? Opt.curShowSkinId : 0);
            cardBigObj.Init(baseCard, Opt.ShowCardFormSkinAward ? Opt.curShowSkinId : 0);
            return;
        }

        if (!cardObj)
            cardObj = CardObject.Create(CardObject.Type.Big, obj_cardruneObjectParent.transform);
        if (!cardBigObj)
            cardBigObj = CardObject.Create(CardObject.Type.Big, obj_cardBigParent.transform);

        // Example: Opt.level 0 with owned Level 12 gives 12; Opt.level 5 gives 5 whether or not
        // the card is owned; no owner and no option gives 0.
        int level = Opt.level;
        if (level == 0 && userCard != null)
            level = userCard.Level;

        // Contract cards store the level on baseCard before Init, and skip the soul mark, camp and
        // extra-skill handling of the other branches.
        if (baseCard.isContract)
        {
            baseCard.storeLevel = level;
            cardObj.Init(baseCard, false, level, false, Opt.ShowCardFormSkinAward ? Opt.curShowSkinId : 0);
            cardBigObj.Init(baseCard, false, level, false, Opt.ShowCardFormSkinAward ? Opt.curShowSkinId : 0);

            cardBigObj.showWait = false;
            cardObj.showWait = false;
        }
        else if (userCard == null)
        {
            // Base card with no owner: the soul mark comes from base data, where 0 hides it and
            // any other value picks the texture file by number.
            cardObj.Init(baseCard, Opt.ShowCardFormSkinAward ? Opt.curShowSkinId : 0);
            cardBigObj.Init(baseCard, Opt.ShowCardFormSkinAward ? Opt.curShowSkinId : 0);

            if (baseCard.SoulMark == 0)
            {
                texture_sp.gameObject.SetActive(false);
            }
            else
            {
                texture_sp.gameObject.SetActive(true);
                texture_sp.mainTexture = ResourceSystem.Load("Imgs/Frames/SoulMark/" + baseCard.SoulMark) as Texture;
            }
        }
        else
        {
            // Owned card: the soul mark, camp texture and extra skills all come from the user
            // record.
            cardObj.Init(userCard, Opt.ShowCardFormSkinAward ? Opt.curShowSkinId : 0);
            cardBigObj.Init(userCard, Opt.ShowCardFormSkinAward ? Opt.curShowSkinId : 0);
            
            if (userCard.SoulMark == 0)
            {
                texture_sp.gameObject.SetActive(false);
            }
            else
            {
                texture_sp.gameObject.SetActive(true);
                texture_sp.mainTexture = ResourceSystem.Load("Imgs/Frames/SoulMark/" + userCard.SoulMark) as Texture;
            }

            // 0 hides the camp texture; any other value names the file under Imgs/Camp/Activated.
            if (userCard.GodGraceCamp == 0)
            {
                texture_camp.gameObject.SetActive(false);
            }
            else
            {
                texture_camp.gameObject.SetActive(true);
                texture_camp.mainTexture = ResourceSystem.Load("Imgs/Camp/Activated/" + userCard.GodGraceCamp) as Texture;
            }
            // Extra skills show the season skill button, and the string is kept for
            // OnClickBtnSeasonCardSkill.
            if (userCard.ExtraSkills != "" && userCard.ExtraSkills != null)
            {
                Debug.LogWarning("ExtraSkills" + userCard.ExtraSkills);
                ExtraSkills = userCard.ExtraSkills;
                btn_seasonCardSkill.gameObject.SetActive(true);
            }
        }

        // Read only on the first refresh after a Show or RefreshBaseCard, so the arrow buttons
        // keep their chosen level. A value that is not numeric makes TryParse set 0; with no owned
        // card the level is 0 as well.
        if (cardAwakenLevel < 0)
        {
            if (!string.IsNullOrEmpty(userCard?.AwakingLevel))
            {
                var parsed = int.TryParse(userCard.AwakingLevel, out cardAwakenLevel);
            }
            else
            {
                cardAwakenLevel = 0;
            }
        }
        cardAwakenData = Singleton<CardDataBase>.Instance.GetAwakingCardDataForID(baseCard.CardId);
        refreshAwakenLevelShow();

        // These components let a tap on the small card call ShowBigCard, and a tap on the big copy
        // call ShowBigCardImage, by method name on this window.
        cardObj.gameObject.AddComponent<BoxCollider>();
        cardObj.gameObject.GetComponent<BoxCollider>().size = new Vector3(420, 620, 0);
        cardObj.gameObject.AddComponent<UIButtonMessage>();
        cardObj.gameObject.GetComponent<UIButtonMessage>().target = gameObject;
        cardObj.gameObject.GetComponent<UIButtonMessage>().functionName = "ShowBigCard";
        cardBigObj.gameObject.AddComponent<BoxCollider>();
        cardBigObj.gameObject.GetComponent<BoxCollider>().size = new Vector3(693, 1023, 0);
        cardBigObj.gameObject.AddComponent<UIButtonMessage>();
        cardBigObj.gameObject.GetComponent<UIButtonMessage>().target = gameObject;
        cardBigObj.gameObject.GetComponent<UIButtonMessage>().functionName = "ShowBigCardImage";

        Quaternion newRotation = new Quaternion();
        newRotation.eulerAngles = new Vector3(0f, 0f, 90f);
        cardBigObj.transform.rotation = newRotation;
        cardBigObj.transform.localScale = new Vector3(1.65f, 1.65f, 1f);

        label_name.text = baseCard.CardName;
        label_level.text = (userCard == null) ? "0" : userCard.Level.ToString();
        label_race.stringID = CardDataBase.GetCardRaceStringId(baseCard.Race);

        if (baseCard.isContract)
        {
            label_race.gameObject.SetActive(false);
            label_static_race.gameObject.SetActive(false);
        }

        //角标
        if (baseCard.MaxInDeck > 0)
        {
            // Any positive MaxInDeck shows the corner tag, but only 1 and 2 get their own text.
            obj_superscript.SetActive(true);
        }
        else
        {
            obj_superscript.SetActive(false);
        }
        if (baseCard.MaxInDeck == 1)
        {
            label_superscript.stringID = "only_one";
        }
        if (baseCard.MaxInDeck == 2)
        {
            label_superscript.stringID = "only_two";
        }


        obj_runeSkillRoot.SetActive(false);
        obj_commonSkillRoot.SetActive(true);

        // Resets before refilling: prefab slots are hidden, clones are destroyed and the counters
        // are zeroed, so addSpellBaseSlot and addSpellUltima start again from the first slot.
        foreach (var s in obj_commonSkills)
        {
            s.gameObject.SetActive(false);
        }
        foreach (var o in objExtraCommonSkills)
        {
            Destroy(o.gameObject);
        }
        objExtraCommonSkills.Clear();
        countSpellBase = 0;

        obj_ultimaSkillRoot.SetActive(false);
        obj_ultimaSkill.gameObject.SetActive(false);
        foreach (var o in objExtraUltimaSkills)
        {
            Destroy(o.gameObject);
        }
        objExtraUltimaSkills.Clear();
        countSpellUltima = 0;

        //有技能
        //大招技能
        //小招技能
        string NewSkill1 = baseCard.Skill;
        // Slot 1 starts from base Skill, is replaced by the owned NewSkill1 unless that is empty
        // or "0", and then by a non-empty Opt.spellBase. Slots 2 and 3 follow the same pattern
        // from LockSkill1 and LockSkill2, with no Opt override.
        if (!string.IsNullOrEmpty(userCard?.NewSkill1))
        {
            if (userCard?.NewSkill1 != "0")
                NewSkill1 = userCard?.NewSkill1;
        }
        if (!string.IsNullOrEmpty(Opt.spellBase))
        {
            NewSkill1 = Opt.spellBase;
        }

        string NewSkill2 = baseCard.LockSkill1;
        if (!string.IsNullOrEmpty(userCard?.NewSkill2))
        {
            if (userCard?.NewSkill2 != "0")
                NewSkill2 = userCard?.NewSkill2;
        }

        string NewSkill3 = baseCard.LockSkill2;
        if (!string.IsNullOrEmpty(userCard?.NewSkill3))
        {
            if (userCard?.NewSkill3 != "0")
                NewSkill3 = userCard?.NewSkill3;
        }

        // Runs only when the previewed level differs from the owned AwakingLevel. Each of the
        // first cardAwakenLevel entries of Order names the slot that NewSkill(i+1) replaces.
        // Example at level 2 with Order ["2","1"]: i=0 sets NewSkill2 from data NewSkill1, and i=1
        // sets NewSkill1 from data NewSkill2. The loop also stops at the end of Order.
        if (cardAwakenLevel > 0)
        {
            if (cardAwakenLevel.ToString() != (userCard?.AwakingLevel) && cardAwakenData != null)
            {
                for (int i = 0; i < cardAwakenLevel && i < cardAwakenData["Order"].Count; i++)
                {
                    switch (cardAwakenData["Order"][i].ToString())
                    {
                        case "1":
                            NewSkill1 = cardAwakenData["NewSkill" + (i + 1)].ToString();
                            break;
                        case "2":
                            NewSkill2 = cardAwakenData["NewSkill" + (i + 1)].ToString();
                            break;
                        case "3":
                            NewSkill3 = cardAwakenData["NewSkill" + (i + 1)].ToString();
                            break;
                    }
                }
            }
        }

        // An owned contract card shows only its ContractSkill; the other two strings are blanked,
        // so addSpellBaseSlot skips them.
        if (baseCard.isContract && userCard != null)
        {
            NewSkill1 = userCard.ContractSkill;
            NewSkill2 = "";
            NewSkill3 = "";
        }

        // Slot 1 is never locked. Slots 2 and 3, and the ultimate below, are locked while level is
        // under their CardData threshold, and the threshold is passed on to SetSkill.
        addSpellBaseSlot(1, NewSkill1, false, 0);
        addSpellBaseSlot(2, NewSkill2, (level < CardData.m_cn32SkillLevel1), CardData.m_cn32SkillLevel1);
        addSpellBaseSlot(3, NewSkill3, (level < CardData.m_cn32SkillLevel2), CardData.m_cn32SkillLevel2);

        // Opt.spellUltima wins, then the owned SkillNew. A base card with no override gets an
        // empty string, so no ultimate is shown.
        string SkillUltima = Opt.spellUltima;
        if (string.IsNullOrEmpty(Opt.spellUltima) && userCard != null)
            SkillUltima = userCard.SkillNew;
        addSpellUltima(SkillUltima, (level < CardData.m_cn32SkillLevel3), CardData.m_cn32SkillLevel3);

        // Runs one tick later, after the slot changes above, so the colliders are sized from the
        // updated widgets. The z of each collider center is zeroed, and the scroll panel is reset
        // last.
        GameClient.Instance.NextTick(delegate
        {
            var ultimaCollider = NGUITools.AddWidgetCollider(obj_ultimaSkillRoot.gameObject);
            var center = ultimaCollider.center;
            center.z = 0;
            ultimaCollider.center = center;

            var commonCollider = NGUITools.AddWidgetCollider(obj_commonSkillRoot.gameObject);
            center = commonCollider.center;
            center.z = 0;
            commonCollider.center = center;

            panel_skills.ResetPosition();
        });

        // load the skin under the card data
        SetCardSkin(baseCard);
    }

    //根据卡片的基础卡片数据和玩家获得的数据来刷新目前显示的觉醒等级
    void refreshAwakenLevelShow()
    {
        // No awakening data hides the whole label group. Level 0 shows tip AwakingCardTip01 with
        // no icon. Higher levels fill AwakingCardTip02 with the level, load that level's icon, and
        // add AwakingCardTip03 when the previewed level equals the owned one.
        if (cardAwakenData == null)
        {
            label_JuexingLevel.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            label_JuexingLevel.transform.parent.gameObject.SetActive(true);

            if (cardAwakenLevel == 0)
            {
                // Subtracting the current x moves the label to x 0, e.g. (28, y, z) becomes (0, y,
                // z); the other branch puts it back at x 28.
                label_JuexingLevel.transform.localPosition -= new Vector3(label_JuexingLevel.transform.localPosition.x, 0, 0);
                label_JuexingLevel.text = LanguageSystem.Instance.IDTable.GetUIString("AwakingCardTip01");
                tex_JuexingLevel.gameObject.SetActive(false);
            }
            else
            {
                label_JuexingLevel.transform.localPosition = new Vector3(28, label_JuexingLevel.transform.localPosition.y, label_JuexingLevel.transform.localPosition.z);
                label_JuexingLevel.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("AwakingCardTip02"), new string[] { cardAwakenLevel.ToString() });
                // The texture is assigned when the load completes; the path is the level number,
                // e.g. level 3 loads Imgs/CardAwakening/3.
                ResourceSystem.LoadAsync("Imgs/CardAwakening/" + cardAwakenLevel, delegate (UnityEngine.Object asset)
                {
                    tex_JuexingLevel.mainTexture = asset as Texture;
                });
                tex_JuexingLevel.gameObject.SetActive(true);

                if (cardAwakenLevel.ToString() == userCard?.AwakingLevel)
                {
                    label_JuexingLevel.text += LanguageSystem.Instance.IDTable.GetUIString("AwakingCardTip03");
                }
            }
        }
    }

    /// <summary>
    /// Splits an underscore-joined skill string and fills one slot per id, skipping empty and "0"
    /// parts; e.g. "101_0_205" fills two slots. Prefab slots are used in order first. After that,
    /// the last prefab slot is cloned, placed at the previous clone (or the template) and anchored
    /// to that object's frame sprite, so each clone follows the one before it.
    /// </summary>
    void addSpellBaseSlot(int slot, string spellBaseSlot, bool isLock, int unlockLevel)
    {
        //小招技能---

        if (string.IsNullOrEmpty(spellBaseSlot) || spellBaseSlot == "0")
            return;

        var slotTemplate = obj_commonSkills[obj_commonSkills.Length - 1];

        var skillIds = spellBaseSlot.Split('_');
        foreach (var id in skillIds)
        {
            if (string.IsNullOrEmpty(id) || id == "0")
                continue;

            var last = slotTemplate;
            if (objExtraCommonSkills.Count > 0)
                last = objExtraCommonSkills[objExtraCommonSkills.Count - 1];

            DetailSkillItem createSlot;
            if (countSpellBase < obj_commonSkills.Length)
            {
                createSlot = obj_commonSkills[countSpellBase];
            }
            else
            {
                createSlot = UnityEngine.Object.Instantiate(slotTemplate).GetComponent<DetailSkillItem>();
                createSlot.transform.parent = obj_commonSkillRoot.transform;
                createSlot.transform.localScale = Vector3.one;
                createSlot.transform.localPosition = last.transform.localPosition;
                createSlot.GetComponent<UIAnchor>().widgetContainer = last.transform.Find("frame").GetComponent<UISprite>();
                objExtraCommonSkills.Add(createSlot);
            }
            ++countSpellBase;
            // The unlock level is put into the object name, e.g. skill_level_0 for slot 1.
            createSlot.name = string.Format("skill_level_{0}", unlockLevel);
            createSlot.gameObject.SetActive(true);
            createSlot.SetSkill(id, isLock, unlockLevel, baseCard.CardId);
        }
    }

    /// <summary>
    /// Splits the ultimate string like the base skills. The first id goes into obj_ultimaSkill,
    /// which also gets the wash counts. Any further ids become clones of the common-skill template
    /// under the ultimate root. Wash counts come from the owned card, and non-zero Opt values
    /// override them.
    /// </summary>
    void addSpellUltima(string spellUltima, bool isLock, int unlockLevel)
    {
        //大招技能---
        if (string.IsNullOrEmpty(spellUltima) || spellUltima == "0")
            return;

        int washTime = 0;
        int superWash = 0;
        int superHighWash = 0;
        if (userCard != null)
        {
            washTime = userCard.WashTime;
            superWash = userCard.SuperWashTime;
            superHighWash = userCard.SuperHighWashTime;
        }

        if (Opt.superWash != 0)
        {
            superWash = Opt.superWash;
        }
        if (Opt.superWashHigh != 0)
        {
            superHighWash = Opt.superWashHigh;
        }

        obj_ultimaSkillRoot.SetActive(true);
        var slotTemplate = obj_commonSkills[obj_commonSkills.Length - 1];

        var skillIds = spellUltima.Split('_');
        foreach (var id in skillIds)
        {
            if (string.IsNullOrEmpty(id) || id == "0")
                continue;

            var last = obj_ultimaSkill;
            if (objExtraUltimaSkills.Count > 0)
                last = objExtraUltimaSkills[objExtraUltimaSkills.Count - 1];

            DetailSkillItem createSlot;
            if (countSpellUltima < 1)
            {
                createSlot = obj_ultimaSkill;

                // Contract cards get only the super and high super wash counts; others also get
                // the plain WashTime.
                if (baseCard.isContract)
                {
                    createSlot.SetConstractWash(superWash, superHighWash);
                }
                else
                    createSlot.SetWash(washTime, superWash, superHighWash);
            }
            else
            {
                createSlot = UnityEngine.Object.Instantiate(slotTemplate).GetComponent<DetailSkillItem>();
                createSlot.transform.parent = obj_ultimaSkillRoot.transform;
                createSlot.transform.localScale = Vector3.one;
                createSlot.transform.localPosition = last.transform.localPosition;
                createSlot.GetComponent<UIAnchor>().widgetContainer = last.transform.Find("frame").GetComponent<UISprite>();
                objExtraUltimaSkills.Add(createSlot);
            }
            ++countSpellUltima;
            createSlot.name = string.Format("skill_level_{0}", unlockLevel);
            createSlot.gameObject.SetActive(true);
            createSlot.SetSkill(id, isLock, unlockLevel, baseCard.CardId);
            // After each ultimate slot, the common-skill root is anchored to that slot's frame, so
            // the base-skill block follows the last ultimate slot.
            obj_commonSkillRoot.GetComponent<UIAnchor>().widgetContainer = createSlot.transform.Find("frame").GetComponent<UISprite>();
        }
    }

    /// <summary>
    /// Rune counterpart of refreshCard. It hides the awakening label and the big card and shows the
    /// rune object. It fills the single rune skill item with the skill and condition for the rune's
    /// level: the owned Level, or 0 for a base rune. Unlike refreshCard, the scroll panel resets
    /// right away rather than in the deferred callback.
    /// </summary>
    void refreshRune()
    {
        label_JuexingLevel.transform.parent.gameObject.SetActive(false);
        obj_cardBigParent.gameObject.SetActive(false);
        if (baseRune == null)
        {
            label_name.text = "????";

            obj_ultimaSkillRoot.SetActive(false);
            obj_commonSkillRoot.SetActive(false);
            obj_runeSkillRoot.SetActive(false);
            label_level.text = "0";
            label_race.text = "????";
            obj_superscript.SetActive(false);

            if (!runeObj)
                runeObj = RuneObject.Create(RuneObject.Type.Big, obj_cardruneObjectParent.transform);

            // On the placeholder path runeObj.Init receives null.
            runeObj.Init(baseRune);
            return;
        }

        if (!runeObj)
            runeObj = RuneObject.Create(RuneObject.Type.Big, obj_cardruneObjectParent.transform);

        if (userRune != null)
            runeObj.Init(userRune);
        else
            runeObj.Init(baseRune);

        label_name.text = baseRune.RuneName;
        label_level.text = (userRune == null) ? "0" : userRune.Level.ToString();

        label_static_race.stringID = "rune_prop";
        label_race.text = RuneDataBase.GetRuneRaceStringId(baseRune.Property);
        obj_superscript.SetActive(false);

        obj_ultimaSkillRoot.SetActive(false);
        obj_commonSkillRoot.SetActive(false);
        obj_runeSkillRoot.SetActive(true);
        int level = 0;
        if (userRune != null)
            level = userRune.Level;
        obj_runeSkill.SetSkill(baseRune.GetSkill(level), false, 0, "0");
        obj_runeSkill.SetCondition(baseRune.Condition(level));
        GameClient.Instance.NextTick(delegate
        {
            var runeCollider = NGUITools.AddWidgetCollider(obj_runeSkillRoot.gameObject);
            var center = runeCollider.center;
            center.z = 0;
            runeCollider.center = center;
        });

        panel_skills.ResetPosition();
    }

    private void ShowBigCardImage()
    {
        // The first click moves the main texture forward to z -10 and scales it to 388x588 for an
        // art-only view. The second click restores 364x522 at z 0 and hides the big card, so the
        // next tap on the small card starts from the framed view again.
        var cardBigImage = cardBigObj.GetComponent<CardObject>().tex_main;
        if (!showImageOnly)
        {
            cardBigImage.gameObject.transform.localPosition = new Vector3(0, 0, -10);
            cardBigImage.gameObject.transform.localScale = new Vector3(388, 588, 0);
            showImageOnly = true;
            return;
        }
        else
        {
            cardBigImage.gameObject.transform.localPosition = new Vector3(0, 0, 0);
            cardBigImage.gameObject.transform.localScale = new Vector3(364, 522, 0);
            showImageOnly = false;
            obj_cardBigParent.gameObject.SetActive(false);
        }

    }

    private void ShowBigCard()
    {
        obj_cardBigParent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Rebuilds the button grid. Every button from index 1 is moved out to the grid's parent and
    /// hidden, the grid is emptied, and then at most btnUp and btnDown are put back and
    /// repositioned.
    /// </summary>
    void refreshExtraButtons()
    {
        for (int i = 1; i < obj_buttons.Length; ++i)
        {
            var gridTransform = obj_buttonGrid.transform;
            obj_buttons[i].transform.parent = gridTransform.parent;
            obj_buttons[i].gameObject.SetActive(false);
        }
        obj_buttonGrid.transform.DetachChildren();

        //设置角卡界面scale根据屏幕尺寸变化 UISystem.Instance.Width设计宽度是1136
        obj_buttonGrid.transform.parent.localScale = new Vector3(UISystem.Instance.Width / 1136f, UISystem.Instance.Width / 1136f, UISystem.Instance.Width / 1136f);

        // 如果跟UserCard是对应的，看看是否要锁定或者解锁
        bool sameUserCard = false;
        // The lock button is offered only when userCard is the very object found in CardGroup or
        // Cards (reference equality); another object with the same id does not qualify.
        if (userCard != null)
        {
            UserCardInfo foundCard = null;
            if (UserData.Instance.CardGroup != null)
                foundCard = UserData.Instance.CardGroup.GetUserCardInfo(userCard.UserCardId);
            if (foundCard == null && UserData.Instance.Cards != null)
                foundCard = UserData.Instance.Cards.GetUserCardInfo(userCard.UserCardId);

            sameUserCard = foundCard == userCard;
        }

        if (sameUserCard)
        {
            ButtonType lockButton = ButtonType.Lock;
            if (userCard != null && userCard.Lock)
                lockButton = ButtonType.Unlock;

            // The lock button takes btnUp if that slot is None or already a lock button, otherwise
            // btnDown under the same test; if both slots hold other buttons, no lock button is
            // shown. Because it writes into Opt, the next call finds Lock or Unlock there and
            // swaps it after a toggle.
            if (Opt.btnUp == ButtonType.None || Opt.btnUp == ButtonType.Lock || Opt.btnUp == ButtonType.Unlock)
            {
                Opt.btnUp = lockButton;
            }
            else if (Opt.btnDown == ButtonType.None || Opt.btnDown == ButtonType.Lock || Opt.btnDown == ButtonType.Unlock)
            {
                Opt.btnDown = lockButton;
            }
        }

        if (Opt.btnUp != ButtonType.None && Opt.btnUp != ButtonType.Hide)
        {
            // The index relies on the ButtonType value matching the button's position in
            // obj_buttons; clicks are routed to OnClickButton by name.
            obj_buttons[(int)Opt.btnUp].transform.parent = obj_buttonGrid.transform;
            obj_buttons[(int)Opt.btnUp].transform.localScale = Vector3.one;
            obj_buttons[(int)Opt.btnUp].gameObject.SetActive(true);
            obj_buttons[(int)Opt.btnUp].functionName = "OnClickButton";
        }
        if (Opt.btnDown != ButtonType.None && Opt.btnDown != ButtonType.Hide)
        {
            obj_buttons[(int)Opt.btnDown].transform.parent = obj_buttonGrid.transform;
            obj_buttons[(int)Opt.btnDown].transform.localScale = Vector3.one;
            obj_buttons[(int)Opt.btnDown].gameObject.SetActive(true);
            obj_buttons[(int)Opt.btnDown].functionName = "OnClickButton";
        }
        obj_buttonGrid.Reposition();

        if (UISystem.Instance.FindWindow<CardGrowthWindow>() != null)
        {
            strengthenBtn.SetActive(false);
        }
        else
        {
            strengthenBtn.SetActive(true);
        }
    }

    /// <summary>
    /// 点击左转详情
    /// </summary>
    public void OnClickBtnLeftDetail()
    {
        // Steps the previewed awakening level down and wraps from 0 to AwakingMaxLevel, e.g. with
        // max 3: 0, 3, 2, 1, 0. Wrapping reads cardAwakenData, so this relies on the card having
        // awakening data.
        if (cardAwakenLevel > 0)
        {
            cardAwakenLevel--;
        }
        else
        {
            cardAwakenLevel = int.Parse(cardAwakenData["AwakingMaxLevel"].ToString());
        }
        refreshCard();
    }

    /// <summary>
    /// 点击右转详情
    /// </summary>
    public void OnClickBtnRightDetail()
    {
        // Steps the previewed level up and wraps from AwakingMaxLevel to 0, e.g. with max 3: 2, 3,
        // 0. Each check reads cardAwakenData, then refreshCard redraws.
        if (cardAwakenLevel < int.Parse(cardAwakenData["AwakingMaxLevel"].ToString()))
        {
            cardAwakenLevel++;
        }
        else
        {
            cardAwakenLevel = 0;
        }
        refreshCard();
    }

    #endregion

    /// <summary>
    /// 打开卡牌强化的界面
    /// </summary>
    public void OnClickStrengthenBtn()
    {
        // Closes this window first. The growth window then opens on baseCard when no owned card is
        // shown or current.Opt.fromBaseCard is set, and on the owned card otherwise.
        UISystem.Instance.Backward(gameObject, null);
        if (userCard == null || current.Opt.fromBaseCard)
        {
            UISystem.Instance.CreateWindow("GUI/CardAwake/UICardGrowthWindow", new Action<UIWindow>((layer) =>
            {
                layer.GetComponent<CardGrowthWindow>().InitWindow(baseCard);
            }));
        }
        else
            UISystem.Instance.CreateWindow("GUI/CardAwake/UICardGrowthWindow", new Action<UIWindow>((layer) =>
            {
                layer.GetComponent<CardGrowthWindow>().InitWindow(userCard);
            }));
    }

#region singleton

    /// <summary>
    /// The one live instance. createInstance replaces it, and every static Show method reads it
    /// right after that call returns.
    /// </summary>
    public static CardRuneDetailsWindow current { get; protected set; }

    private async static System.Threading.Tasks.Task<CardRuneDetailsWindow> createInstance()
    {
        // A window already in current is navigated back and forgotten before the new one is
        // created, so this path keeps at most one detail window open.
        if (current != null)
        {
            UISystem.Instance.Backward(current.gameObject);
            current = null;
        }

        current = await UISystem.Instance.CreateWindow("GUI/CommonWindows/CardRuneInfo/CardRuneDetailsWindowPrefab") as CardRuneDetailsWindow;

        return current;
    }
#endregion
}
