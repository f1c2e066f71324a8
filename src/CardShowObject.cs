using UnityEngine;

public class CardShowObject : MonoBehaviour
{
    public enum Type : int
    {
        Middle,
    }

    public Type m_type;                     // 卡片的类型
    public GameObject m_objCardBack;        // 卡背面
    public UILabel m_labCardName;           // 卡名
    public UITexture m_texFrame;            // 卡框
    public UITexture m_texCard;             // 卡图
    public StarNumManager m_stars;          // 星星
    public UILabel m_labWaitRound;          // 出现时间
    public UITexture m_texSkillIcon;        // 技能图标
    public UILabel m_labSkillName;          // 技能名字

    public int Level { get; protected set; }
    public bool IsEvolution { get; protected set; }
    public string NewSkill { get; protected set; }
    public int WashTime { get; protected set; }
    public int SuperWashTime { get; protected set; }
    public int SuperHighWashTime { get; protected set; }
    public int AddAtk { get; protected set; }
    public int AddHp { get; protected set; }
    public UserCardInfo UserCard { get; protected set; }
    public CardData Card { get; protected set; }

    /// <summary>
    /// The skin passed to the last Init, copied into the built UserCardInfo so the shown skin
    /// carries through.
    /// </summary>
    private int SkinIdFormExternal;
    public UserCardInfo UserCardInfoForShow
    {
        get
        {
            // A new UserCardInfo with user id "0" is built on every read when only card data is
            // set; callers do not get the same object twice.
            UserCardInfo userCardInfo = null;
            if(UserCard == null && Card != null) {
                userCardInfo = new UserCardInfo("0",Card.CardId,Level,IsEvolution,NewSkill,WashTime,SuperWashTime,SuperHighWashTime,AddAtk,AddHp,null,0,0,null,null,null,null,0);
                userCardInfo.UserWearSkinId = SkinIdFormExternal;
            }
            if (UserCard != null)
                return UserCard;
            else if (Card != null)
                return userCardInfo;
            return null;
        }
    }
    public bool Inited
    {
        get
        {
            return Card != null;
        }
    }

    public bool IndependentPanel
    {
        set
        {
            UIPanel panel = GetComponent<UIPanel>();
            if (value)
            {
                if (!panel)
                {
                    gameObject.AddComponent<UIPanel>();
                }
            }
            else
            {
                DestroyImmediate(panel);
            }
        }
        get
        {
            return GetComponent<UIPanel>();
        }
    }

    /// <summary>
    /// 根据用户卡片数据初始化
    /// </summary>
    /// <param name="userCard"></param>
    public void Init(UserCardInfo userCard)
    {
        // The assignment stores UserCard before the null test, so a null argument also clears it
        // before InitBack.
        if ((UserCard = userCard) == null)
        {
            InitBack();
            return;
        }
        // Attack and hp bonuses are passed as 0 here, not taken from the user card.
        Init(UserCard.BaseCard, UserCard.Level, UserCard.Evolution, UserCard.SkillNew, UserCard.WashTime, UserCard.SuperWashTime, UserCard.SuperHighWashTime, 0, 0, UserCard.UserWearSkinId);
    }

    static int SkillNameMaxSize = 19;
    static int SkillNameMaxWidth = 100;
    /// <summary>
    /// 根据卡片信息初始化
    /// </summary>
    /// <param name="card">卡片数据</param>
    /// <param name="level">卡片等级</param>
    /// <param name="isEvolution">是否进化</param>
    /// <param name="newSkill">进化后新技能</param>
    /// <param name="washTime">可替换的次数</param>
    /// <param name="superWashTime">可高级替换的次数</param>
    /// <param name="superHighWashTime">可超级高级替换的次数</param>
    /// <param name="addAtk">显示的攻击上限的加成</param>
    /// <param name="addHp">显示的生命上限的加成</param>
    public void Init(CardData card, int level = 0, bool isEvolution = false, string newSkill = null, int washTime = 0, int superWashTime = 0, int superHighWashTime = 0, int addAtk = 0, int addHp = 0, int skinId = 0)
    {
        // UserCard is not touched on this path, so a user card stored by the other overload stays
        // attached.
        if ((Card = card) == null)
        {
            InitBack();
            return;
        }
        Level = level;
        IsEvolution = isEvolution;
        NewSkill = newSkill;
        WashTime = washTime;
        SuperWashTime = superWashTime;
        AddAtk = addAtk;
        AddHp = addHp;
        SuperHighWashTime = superHighWashTime;

        m_objCardBack.SetActive(false);
        m_labCardName.text = card.CardName;
        // The frame depends only on race, and the callback checks that both the texture and the
        // asset still exist when the load finishes.
        ResourceSystem.LoadAsync(Common.GetCardShowFramePath( card.Race), (asset) =>
        {
            if (m_texFrame && asset)
            {
                m_texFrame.mainTexture = asset as Texture;
            }
        });

        SkinIdFormExternal = skinId;
        Common.LoadCardImg(card.CardId, m_texCard, skinId);
        Common.LoadCardSkinFliker(card, skinId, transform, 0.7f);
        m_stars.setStarNum(card.Star, true);
        m_labWaitRound.text = card.Wait;
        // The skill row's parent is shown only when NewSkill resolves to skill data; otherwise the
        // method stops here and leaves the old icon and name text in place.
        SkillData skillNew = Singleton<SkillDataBase>.Instance.GetSkillData(NewSkill);
        m_labSkillName.transform.parent.gameObject.SetActive(skillNew != null);
        if (skillNew == null)
        {
            return;
        }
        ResourceSystem.LoadAsync("UIAtlas/CardRuneObject/icon_skill_" + skillNew.SkillCategory, (asset) =>
        {
            if (m_texSkillIcon && asset)
            {
                m_texSkillIcon.mainTexture = asset as Texture;
            }
        });
        m_labSkillName.text = skillNew.Name;

        Vector3 localScale = m_labSkillName.transform.localScale;
        // An empty name uses width 1, avoiding a division by zero below.
        float width = string.IsNullOrEmpty(skillNew.Name) ? 1 : m_labSkillName.font.CalculatePrintedSize(skillNew.Name, m_labSkillName.supportEncoding, m_labSkillName.symbolStyle).x;
        // Scale = 19 × clamp01(100 / (width × 19)), so a name never prints wider than 100 units.
        // Width 10 gives 100/190 ≈ 0.53 and scale 10, so 10 × 10 = 100; width 2 clamps to 1 and
        // keeps the full scale of 19.
        localScale.y = localScale.x = SkillNameMaxSize * Mathf.Clamp01(SkillNameMaxWidth / (width * SkillNameMaxSize));
        m_labSkillName.transform.localScale = localScale;
    }

    public void ReplaceCardSkin(GameServer.Response ret) {
        if (ret.Data["CardId"].ToString() == Card.CardId)
        {
            string cardId = ret.Data["CardId"].ToString();
            int skinId = int.Parse(ret.Data["SkinId"].ToString());

            // Only a user card with a non-empty id other than "0" gets its worn skin updated; the
            // art and flicker are reloaded either way.
            if (UserCard != null && UserCard.UserCardId != "0" && UserCard.UserCardId != "")
            {
                UserCard.UserWearSkinId = skinId;
            }

            Common.LoadCardImg(cardId, m_texCard, skinId);
            Common.LoadCardSkinFliker(Card, skinId, transform, 0.7f);
        }
    }
    /// <summary>
    /// 加载卡图标初始化
    /// </summary>
    public void InitBack()
    {
        Card = null;
        UserCard = null;
        NewSkill = null;
        IsEvolution = false;
        // Clearing Card makes Inited false; SuperHighWashTime and the bonuses keep their previous
        // values.
        WashTime = SuperWashTime = Level = 0;

        m_objCardBack.SetActive(true);
    }

    public static CardShowObject Create(Type type, Transform parent)
    {
        // Loads the prefab named "CardShow" plus the layout name, for example "CardShowMiddle",
        // and resets its local transform under the parent.
        Transform t = GameObject.Instantiate(ResourceSystem.Load<GameObject>("GUI/Common/CardRuneObject/CardShow" + type.ToString())).transform;
        t.parent = parent;
        t.localPosition = Vector3.zero;
        t.localScale = Vector3.one;
        t.localEulerAngles = Vector3.zero;
        return t.GetComponent<CardShowObject>();
    }
}
