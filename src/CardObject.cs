/*
 * Drives one card widget in four layouts (Big, Middle, Small, Head). Create instantiates the
 * prefab named after the layout and records the type. An Init overload then fills the card from a
 * user's card or from bare card data, or shows the back when given null. Most display values are
 * write-only properties that push into NGUI labels, textures and objects, each skipping a missing
 * reference. Level drives attack and hp through the card's per-level arrays plus the bonus fields,
 * and those pass through TweenNumber components when the labels carry them. Images, frames and
 * badges load asynchronously through ResourceSystem.
 */
using UnityEngine;

public class CardObject : MonoBehaviour
{
    /// <summary>
    /// Member names are part of prefab paths: Create appends type.ToString(), so renaming a member
    /// changes which prefab loads. Big is value 0 and is the default when type was never set.
    /// </summary>
    public enum Type : int
    {
        Big,
        Middle,
        Small,
        Head,
    }
    public UITexture tex_frame;                 // 卡框
    public UITexture tex_main;                  // 卡图
    public UITexture tex_camp;                  // 神格
    public UITexture tex_awakeLevel;            // 觉醒

    public UILabel label_name;                  // 卡名
    public UILabel label_level;                 // 等级
    public UILabel label_wait;                  // 出现时间
    public UILabel label_cost;                  // 费用
    public UILabel label_atk;                   // 攻击力
    public UILabel label_hp;                    // 血量
    public UILabel label_shield;                // 护罩
    public UISprite sprite_halo;                // 光环
    public GameObject obj_checkMark;            // 已选中标
    public UISprite sprite_lockMark;            // 上锁标
    public UITexture tex_fragmentMask;          // 碎片标
    public StarNumManager obj_stars;            // 星星
    public BuffsIconManager obj_buffs;          // 增益、减值状态图标
    public GameObject obj_waitShow;              // 等待时间
    public GameObject obj_back;				 // 卡背面
    public UISprite mask;
    public GameObject obj_Camp;                     //彩色能力位置显示
    public UITexture tex_Rarity;                      //稀有度

    /// <summary>
    /// Set only by Create; the Head and Small checks throughout depend on it.
    /// </summary>
    public Type type { get; protected set; }
    public UserCardInfo userCardInfo { get; protected set; }
    public CardData baseCardData { get; protected set; }
    public string race { get; protected set; }

    public bool evolution { get; protected set; }

    /// <summary>
    /// 卡片名字
    /// </summary>
    public string name
    {
        set
        {
            if (label_name != null)
            {
                label_name.text = value;
            }
        }
    }
    /// <summary>
    /// 卡片等级
    /// </summary>
    public int level
    {
        set
        {
            if (label_level != null)
            {
                label_level.text = value.ToString();
            }
            if (baseCardData == null)
            {
                return;
            }
            // Assignment runs right to left, so maxAtk reaches the tween before atk. The level is
            // clamped into the array range: with a 16-entry array, level 20 reads index 15 and a
            // negative level reads index 0. The addAtk bonus is added on top, so it must be set
            // before level.
            atk = maxAtk = baseCardData.AttackArray[Mathf.Clamp(value, 0, baseCardData.AttackArray.Length - 1)] + addAtk;
            // Same as the attack line, using HpArray and addHp; the two arrays are clamped
            // separately and may differ in length.
            hp = maxHp = baseCardData.HpArray[Mathf.Clamp(value, 0, baseCardData.HpArray.Length - 1)] + addHp;
        }
    }
    /// <summary>
    /// 卡片等待
    /// </summary>
    public int wait
    {
        set
        {
            if (label_wait != null)
            {
                label_wait.text = value.ToString();
            }
        }
    }
    /// <summary>
    /// 卡片费用
    /// </summary>
    public int cost
    {
        set
        {
            if (label_cost != null)
            {
                label_cost.text = value.ToString();
            }
        }
    }
    /// <summary>
    /// 星级（-1:none  x>=0:xstar）
    /// </summary>
    public int stars
    {
        set
        {
            if (obj_stars)
            {
                // The second argument is false only for the Head layout.
                obj_stars.setStarNum(value, type != Type.Head);
            }
        }
    }

    public bool showStars
    {
        set
        {
            if (obj_stars)
            {
                obj_stars.gameObject.SetActive(value);
            }
        }
    }


    /// <summary>
    /// 攻击值，会自动判断类型，正确显示单位
    /// </summary>
    public int atk
    {
        set
        {
            if (!label_atk)
            {
                return;
            }
            // With a TweenNumber on the label, text formatting is left to the tween and only the
            // target value is passed.
            if (tween_atk)
            {
                tween_atk.SetCurrent(value);
            }
            else
            {
                // Small cards abbreviate above 99999, the others above 999999. For example, 150000
                // shows as "150.0K" on Small and "150000" elsewhere, and 2500000 shows as "2.5M"
                // on any layout.
                if (value > (type == Type.Small ? 99999 : 999999))
                {
                    if (value > 999999)
                    {
                        label_atk.text = (value / 1000000f).ToString("f1") + "M";
                    }
                    else
                    {
                        label_atk.text = (value / 1000f).ToString("f1") + "K";
                    }
                }
                else
                {
                    label_atk.text = value.ToString(); ;
                }
            }
            // Yellow marks a stat that includes a bonus; the colour follows addAtk at the moment
            // of the call, not the value passed in.
            if (addAtk > 0)
            {
                label_atk.color = Color.yellow;
            }
            else
            {
                label_atk.color = Color.white;
            }
        }
    }
    /// <summary>
    /// 最大攻击值，会自动判断类型，正确显示单位
    /// </summary>
    public int maxAtk
    {
        set
        {
            if (tween_atk)
            {
                tween_atk.SetMax(value);
            }
        }
    }


    /// <summary>
    /// Rounds up, not to nearest. On Small, 150001 gives "151K". On other layouts numbers below a
    /// million stay whole, and 1500000 gives ceil(1.5) = "2M". The K branch can only be reached on
    /// Small, because other layouts already returned for anything below a million.
    /// </summary>
    public string foldNumber(int num)
    {
        if (num < (type == Type.Small ? 100000 : 1000000))
        {
            return num.ToString();
        }else if (num < 1000000)
        {
            return (Mathf.CeilToInt(num / 1000.0f)).ToString() + "K";
        }else if (num < 1000000000)
        {
            return (Mathf.CeilToInt(num / 1000000.0f)).ToString() + "M";
        }
        else
        {
            return (Mathf.CeilToInt(num / 1000000000.0f)).ToString() + "G";
        }
    }

     /// <summary>
    /// 生命值，会自动判断类型，正确显示单位
    /// </summary>
    public int hp
    {
        set
        {
            if (!label_hp)
            {
                return;
            }
            if (tween_hp)
            {
                tween_hp.SetCurrent(value);
            }
            else
            {
                  label_hp.text = foldNumber(value);
            }
            if (addHp > 0)
            {
                label_hp.color = Color.yellow;
            }
            else
            {
                label_hp.color = Color.white;
            }
        }
    }

    /// <summary>
    /// 护盾值
    /// </summary>
    public int shield
    {
        set
        {
            if (!label_shield)
            {
                return;
            }

            // The label's parent holds the whole shield display, so zero or negative values hide
            // it while the text is still updated.
            label_shield.text = foldNumber(value);
            if (value > 0)
            {
                label_shield.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                label_shield.transform.parent.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 生命值上限，会自动判断类型，正确显示单位
    /// </summary>
    public int maxHp
    {
        set
        {
            if (tween_hp)
            {
                tween_hp.SetMax(value);
            }
        }
    }
    /// <summary>
    /// 还能替换的次数
    /// </summary>
    public int washTime
    {
        set
        {
        }
    }

    /// <summary>
    /// 还能高级替换的次数
    /// </summary>
    public int superWashTime
    {
        set
        {
        }
    }
    public bool isFragment
    {
        set
        {
            if (tex_fragmentMask)
            {
                tex_fragmentMask.gameObject.SetActive(value);
            }
        }
        get
        {
            // Reports the fragment mask's own active flag, so a missing mask reads as false.
            return tex_fragmentMask && tex_fragmentMask.gameObject.activeSelf;
        }
    }
    public bool backface
    {
        set
        {
            if (obj_back)
            {
                obj_back.SetActive(value);
            }
        }
        get
        {
            return (obj_back && obj_back.activeSelf);
        }
    }
    /// <summary>
    /// 是否显示光环
    /// </summary>
    public bool showHalo
    {
        set
        {
            if (sprite_halo != null)
            {
                sprite_halo.gameObject.SetActive(value);
            }
        }
        get
        {
            return (sprite_halo != null && sprite_halo.gameObject.activeSelf);
        }
    }
    /// <summary>
    /// 是否显示对勾标记
    /// </summary>
    public bool check
    {
        set
        {
            if (obj_checkMark != null)
            {
                obj_checkMark.SetActive(value);
            }
        }
        get
        {
            return (obj_checkMark != null && obj_checkMark.activeSelf);
        }
    }

    /// <summary>
    /// 是否显示锁
    /// </summary>
    public bool locked
    {
        set
        {
            if (sprite_lockMark != null)
            {
                sprite_lockMark.gameObject.SetActive(value);
            }
        }
        get
        {
            return (sprite_lockMark != null && sprite_lockMark.gameObject.activeSelf);
        }
    }

	/// <summary>
	/// 黑白化
	/// </summary>
	public bool monochrome {
		set {
            Common.setGrayColor(gameObject, value);
		}
	}
    /// <summary>
    /// 是否显示等待时间
    /// </summary>
    public bool showWait
    {
        set
        {
            if (obj_waitShow)
            {
                obj_waitShow.SetActive(value);
            }
        }
        get
        {
            // Unlike the other getters this uses activeInHierarchy, so it is false while any
            // ancestor is inactive even if the wait object itself is active.
            return (obj_waitShow && obj_waitShow.activeInHierarchy);
        }
    }
    /// <summary>
    /// 是否显示名字 指卡牌 
    /// </summary>
    public bool showName
    {
        set
        {
            if (label_name != null)
            {
                label_name.gameObject.SetActive(value);
            }
        }
    }
    /// <summary>
    /// 是否独立带有panel
    /// </summary>
    public bool independentPanel
    {
        set
        {
            // True adds a UIPanel only when none exists; false destroys the existing one at once
            // instead of at the end of the frame.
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
            // Unity objects convert to bool, so this is true exactly when a UIPanel component is
            // attached.
            return GetComponent<UIPanel>();
        }
    }

    TweenNumber tween_atk;
    TweenNumber tween_hp;
    public int addAtk;
    public int addHp;

    /// <summary>
    /// Caches the optional TweenNumber components once; atk, hp, their maxima and TweenHP/TweenATK
    /// all branch on whether these were found.
    /// </summary>
    void Awake()
    {
        if (label_atk)
        {
            tween_atk = label_atk.GetComponent<TweenNumber>();
        }
        if (label_hp)
        {
            tween_hp = label_hp.GetComponent<TweenNumber>();
        }
    }

    /// <summary>
    /// 使用基本卡片数据初始化卡片图标
    /// </summary>
    /// <param name="card">卡片基本数据</param>
    public void Init(CardData card,int skinId=0)
    {
        Init(card, false, 0, false,skinId);
    }

    /// <summary>
    /// 使用碎片数据初始化卡片图标
    /// </summary>
    /// <param name="card"></param>
    /// <param name="isFragment"></param>
    public void Init(CardData card, bool isFragment, int skinId=0)
    {
        // Always marks the card as a fragment, at level 0 and not evolved.
        Init(card, false, 0, true, skinId);
    }

    /// <summary>
    /// 根据用户卡片信息初始化卡牌
    /// </summary>
    /// <param name="userCard">用户卡片信息</param>
    public void Init(UserCardInfo userCard, int skinId=0)
    {
        if (userCard == null)
        {
            InitBack();
            return;
        }
        // Bonuses are stored before the inner Init because its level assignment adds them to
        // attack and hp.
        addAtk = userCard.AddAtk;
        addHp = userCard.AddHp;

        // A positive skinId overrides the skin the user is wearing; 0 or less falls back to the
        // worn skin.
        int showSkinId = skinId > 0 ? skinId : userCard.UserWearSkinId;
        Init(userCard.BaseCard, userCard.Evolution, userCard.Level, false, showSkinId);
        // Set after the inner Init, which clears userCardInfo.
        userCardInfo = userCard;
        if (tex_camp != null)
        {
            // Camp 0 hides the badge. Otherwise the texture is loaded by camp number and the badge
            // shown before the load finishes.
            if(userCard.GodGraceCamp != 0)
            {
                ResourceSystem.LoadAsync("Imgs/Camp/Activated/" + userCard.GodGraceCamp, (asset) =>
                {
                    tex_camp.mainTexture = asset as Texture;
                });
                obj_Camp.gameObject.SetActive(true);
            }
            else
            {
                obj_Camp.gameObject.SetActive(false);
            }
        }

        if (tex_awakeLevel != null)
        {
            // An empty or "0" awakening level hides the badge; any other string is used directly
            // as the texture name.
            if (userCard.AwakingLevel != "" && userCard.AwakingLevel != "0")
            {
                ResourceSystem.LoadAsync("Imgs/CardAwakening/" + userCard.AwakingLevel, (asset) =>
                {
                    tex_awakeLevel.mainTexture = asset as Texture;
                });
                tex_awakeLevel.gameObject.SetActive(true);
            }
            else
            {
                tex_awakeLevel.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 设置卡牌信息
    /// </summary>
    /// <param name="card">基础卡片信息</param>
    /// <param name="isEvolution">是否进化</param>
    /// <param name="lv">卡片等级</param>
    /// <param name="isFrag">是否是碎片</param>
    public void Init(CardData card, bool isEvolution, int lv, bool isFrag, int skinId = 0)
    {
        if (card == null)
        {
            InitBack();
            return;
        }

        // An empty or "0" rarity hides the rarity texture when it exists.
        if (card.CardRarity != ""  && card.CardRarity != "0")
        {
            if (tex_Rarity != null)
            {
                ResourceSystem.LoadAsync("UIAtlas/Pray/CardRairty/" + card.CardRarity, (asset) =>
                {
                    tex_Rarity.mainTexture = asset as Texture;
                });
                tex_Rarity.gameObject.SetActive(true);
            }
        }
        else if (tex_Rarity != null)
        {
            tex_Rarity.gameObject.SetActive(false);
        }

        if (card.isContract)
        {
            if (label_cost != null)
                label_cost.gameObject.SetActive(false);

            if (label_level != null)
                label_level.gameObject.SetActive(false);

            // For contract cards, store level 15 forces the evolved state, which changes the cost
            // shown below and the frame chosen in setFrame.
            if (card.storeLevel == 15)
            {
                isEvolution = true;
            }
        }

        if (obj_back)
        {
            obj_back.SetActive(false);
        }
        // Order matters: baseCardData must be set before level so the stat lookup runs, and
        // evolution before setFrame, which reads it. userCardInfo is cleared here and restored by
        // the UserCardInfo overload afterwards.
        userCardInfo = null;
        baseCardData = card;
        evolution = isEvolution;

        name = card.CardName;
        race = card.Race;
        stars = card.Star;
        level = lv;
        // Wait is stored as a string; int.Parse throws FormatException if it is not a whole
        // number.
        wait = int.Parse(card.Wait);
        cost = isEvolution ? card.EvoCost : card.Cost;
        showWait = (type != Type.Head);
        check = false;
        showHalo = false;
        locked = false;
        isFragment = isFrag;

        if (type == Type.Head)
        {
            // Reactivated because InitBack hides the main texture on Head cards.
            tex_main.gameObject.SetActive(true);
            Common.LoadCardHead(card.CardId, tex_main,skinId);
        }
        else
        {
            Common.LoadCardImg(card.CardId, tex_main,skinId);
        }

        setFrame();
        OnShowFlickeringEffect(skinId);
    }

    public void SetRace(string race)
    {
        // An unchanged race returns early, so the frame is not reloaded.
        if (this.race == race)
        {
            return;
        }
        this.race = race;
        setFrame();
    }

    protected void setFrame()
    {
        if (baseCardData == null)
        {
            return;
        }

        // Head cards have no frame; Small cards use the small frame path and Big and Middle use
        // the large one, each depending on race, evolution and the contract flag.
        if (type != Type.Head && tex_frame)
        {
            string path;
                if (type == Type.Small)
                {
                    path = Common.GetCardSmallFramePath(race, evolution, baseCardData.isContract);
                }
                else
                {
                    path = Common.GetCardLargeFramePath(race, evolution, baseCardData.isContract);
                }

                ResourceSystem.LoadAsync(path, (asset) =>
                {
                    tex_frame.mainTexture = asset as Texture;
                });
        }
    }

    /// <summary>
    /// 设置卡牌的 hp 值为 target, 这个过程将持续 duration (秒)的时间, 并且改变过程持续的时间
    /// </summary>
    /// <param name="target"></param>
    public void TweenHP(int target, float duration, System.Action onFinished)
    {
        if (tween_hp)
        {
            tween_hp.StepTo(target, duration, onFinished);
        }
        else
        {
            // Without a tween the value is set at once, and onFinished is handed to
            // GameClient.Instance.NextTick with the same duration, so callers still receive their
            // callback either way.
            hp = target;
            GameClient.Instance.NextTick(onFinished, duration);
        }
    }

    /// <summary>
    /// 设置卡牌的 atk 值为 target, 这个过程将持续 duration (秒)的时间, 并且改变过程持续的时间
    /// </summary>
    /// <param name="target"></param>
    public void TweenATK(int target, float duration, System.Action onFinished)
    {
        if (tween_atk)
        {
            tween_atk.StepTo(target, duration, onFinished);
        }
        else
        {
            atk = target;
            GameClient.Instance.NextTick(onFinished, duration);
        }
    }


    /// <summary>
    /// 初始化卡片背面
    /// </summary>
    public void InitBack()
    {
        // Clearing baseCardData makes later level and setFrame calls skip their stat and frame
        // work.
        userCardInfo = null;
        baseCardData = null;

        // Head cards have no back object, so they blank out instead: stars 0, wait and fragment
        // mask hidden, main image hidden. Other layouts just show the back over the existing
        // content.
        if (type == Type.Head)
        {
            stars = 0; ;
            showWait = false;
            isFragment = false;
            tex_main.gameObject.SetActive(false);
        }
        else 
        {
            if (obj_back)
            {
                obj_back.SetActive(true);
            }
        }
    }

    void OnClickCard()
    {
        // Nothing happens on a card showing its back, because InitBack clears the base data.
        if (baseCardData != null)
        {
            CardRuneDetailsWindow.ShowBaseCard(baseCardData, 0, "", "", 0, 0);
        }
    }

    public void OnShowFlickeringEffect(int skinId)
    {
        // Each layout passes its own factor to the skin flicker loader; Head uses a separate head
        // loader.
        if (type == Type.Big)
        {
            Common.LoadCardSkinFliker(baseCardData, skinId, transform, 1.7f);
        }
        else if (type == Type.Middle)
        {
            Common.LoadCardSkinFliker(baseCardData, skinId, transform, 1f);
        }
        else if (type == Type.Small)
        {
            Common.LoadCardSkinFliker(baseCardData, skinId, transform, 0.53f);
        }
        else if (type == Type.Head)
        {
            Common.LoadCardSkinHeadFliker(baseCardData, skinId, transform,1.0f);
        }
    }

    /// <summary>
    /// 全模型立绘换肤
    /// </summary>
    public void refreshShowCardSkin(int skinId)
    {
        if (type == Type.Head)
        {
            // Reads baseCardData.CardId, so this must not be called after InitBack or before an
            // Init with data.
            Common.LoadCardHead(baseCardData.CardId, tex_main, skinId);
        }
        else
        {
            Common.LoadCardImg(baseCardData.CardId, tex_main, skinId);
        }
        OnShowFlickeringEffect(skinId);
    }


    public void ReplaceCardSkin(GameServer.Response ret)
    {
        // Applies only when the response's CardId matches this card; responses for other cards are
        // ignored. SkinId goes through int.Parse and throws if it is not numeric.
        if (ret.Data["CardId"].ToString() == baseCardData.CardId)
        {
            string cardId = ret.Data["CardId"].ToString();
            int skinId = int.Parse(ret.Data["SkinId"].ToString());

            if (userCardInfo != null)
            {
                // Keeps the user card's worn skin in step, so a later Init from the same info
                // shows the new skin.
                userCardInfo.UserWearSkinId = skinId;
            }

            if (type == Type.Head)
            {
                Common.LoadCardHead(cardId, tex_main, skinId);
            }
            else
            {
                Common.LoadCardImg(cardId, tex_main, skinId);
            }
            OnShowFlickeringEffect(skinId);
        }
    }

    public static CardObject Create(CardObject.Type type, Transform parent)
    {
        // Loads the prefab named after the layout, for example "CardSmall" for Type.Small. Awake
        // runs during Instantiate, before type is assigned on the next lines.
        GameObject obj = GameObject.Instantiate(ResourceSystem.Load<GameObject>("GUI/Common/CardRuneObject/Card" + type.ToString()));
        CardObject card = obj.GetComponent<CardObject>();
        card.type = type;

        // Parented first, then reset to the parent's origin with unit scale and no rotation.
        obj.transform.parent = parent;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.transform.localEulerAngles = Vector3.zero;
        return card;
    }

	public static void Destroy(CardObject card)
	{
		if (card != null) {
			// GameObject.Destroy takes effect at the end of the frame, so the card is still
			// present for the rest of this frame.
			GameObject.Destroy(card.gameObject);
		}
	}
}
