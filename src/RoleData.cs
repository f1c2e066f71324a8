/*
 * Declares JSON payload classes for daily quests, role stats, shop products, battle-pass level
 * purchases and award responses, bound to snake_case keys by Newtonsoft JsonProperty attributes,
 * plus UserCardInfo, which wraps a LitJson JsonData record for one owned card. UserCardInfo reads
 * and writes that record directly, so every getter parses the stored value on each call and every
 * setter changes the wrapped JsonData in place. Its static card data comes from
 * Singleton<CardDataBase> through CardId on each access. The nested comparers rank cards by those
 * lookups for List.Sort-style sorting, with the Inverted variants negating a base comparer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Newtonsoft.Json;

/// <summary>
/// Binds one daily quest entry. The string in each JsonProperty attribute, not the C# property
/// name, decides which JSON key fills it, so renaming a property is harmless but editing an
/// attribute changes the wire format.
/// </summary>
public class Daily
{
    [JsonProperty("quest_id")]
    public long QuestId { get; set; }

    [JsonProperty("class")]
    public Class Class { get; set; }

    [JsonProperty("type")]
    public long Type { get; set; }

    [JsonProperty("value")]
    public long Value { get; set; }

    [JsonProperty("exp")]
    public long Exp { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("jump")]
    public string Jump { get; set; }

    [JsonProperty("progress")]
    public long Progress { get; set; }

    [JsonProperty("finished")]
    public bool Finished { get; set; }

    /// <summary>
    /// Bound to the literal key "rewared"; the payload key and this attribute string must match
    /// exactly for the flag to deserialize.
    /// </summary>
    [JsonProperty("rewared")]
    public bool Rewared { get; set; }
}


/// <summary>
/// Role stats that come back inside several responses (ShopData, ReceiveAwards,
/// ReceiveLevelawardData).
/// </summary>
public class Roleinfo
{
    [JsonProperty("level")]
    public long Level { get; set; }

    [JsonProperty("exp")]
    public long Exp { get; set; }

    [JsonProperty("exp_cum")]
    public long ExpCum { get; set; }
    [JsonProperty("bpcoins")]
    public long Bpcoins { get; set; }
    [JsonProperty("vip")]
    public long Vip { get; set; }
}

/// <summary>
/// One shop entry; PriceRaw and PriceDiscount arrive as separate integers, and nothing here derives
/// one from the other.
/// </summary>
public class Product
{
    [JsonProperty("product_id")]
    public long ProductId { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("limit")]
    public Limit Limit { get; set; }

    [JsonProperty("rarity")]
    public Rarity Rarity { get; set; }

    [JsonProperty("unlock_level")]
    public long UnlockLevel { get; set; }

    [JsonProperty("price_raw")]
    public long PriceRaw { get; set; }

    [JsonProperty("price_discount")]
    public long PriceDiscount { get; set; }

    [JsonProperty("quantity")]
    public long Quantity { get; set; }

    [JsonProperty("award")]
    public Award Award { get; set; }

    [JsonProperty("finished")]
    public bool Finished { get; set; }

    [JsonProperty("newquantity")]
    public bool Newquantity { get; set; }

    [JsonProperty("progress")]
    public long Progress { get; set; }
}
/// <summary>
/// Vip1Preview deserializes into long[] but Vip2Preview into object[], so callers must cast each
/// vip2 element themselves.
/// </summary>
public class UpAward {
    [JsonProperty("award_vip1")]
    public Award[] AwardVip1 { get; set; }

    [JsonProperty("award_vip2")]
    public Award[] AwardVip2 { get; set; }

    [JsonProperty("vip1_preview")]
    public long[] Vip1Preview { get; set; }

    [JsonProperty("vip2_preview")]
    public object[] Vip2Preview { get; set; }
}
/// <summary>
/// Unlike the other classes, the JSON keys here are PascalCase ("AwardType", "AwardValue").
/// </summary>
public class AwardVip {
    [JsonProperty("AwardType")]
    public long AwardType { get; set; }

    [JsonProperty("AwardValue")]
    public long AwardValue { get; set; }
}

/// <summary>
/// The property names are lowercase and match their keys, so only the attributes govern binding.
/// </summary>
public class ParticipateServerData {
    [JsonProperty("realm")]
    public string realm { get; set; }

    [JsonProperty("name")]
    public string name { get; set; }

}
/// <summary>
/// Response to a battle-pass level purchase; MaxInfo has the same shape as in ReceiveAwards.
/// </summary>
public class BuyBattlePassLevelData {
    [JsonProperty("level_add")]
    public long levelAdd { get; set; }

    [JsonProperty("stone_consume")]
    public long stoneConsume { get; set; }

    [JsonProperty("max_info")]
    public MaxInfo MaxInfo { get; set; }
}
public class MaxInfo {
    [JsonProperty("max_level")]
    public long Maxlevel { get; set; }
    [JsonProperty("rec_num")]
    public long RecNum { get; set; }
    [JsonProperty("rec_advancenum")]
    public long RecAdvanceNum { get; set; }
}
/// <summary>
/// Award response carrying granted awards together with refreshed role stats and max info.
/// </summary>
public class ReceiveAwards
{
    [JsonProperty("awards")]
    public Award[] Awards { get; set; }

    [JsonProperty("roleinfo")]
    public Roleinfo Roleinfo { get; set; }

    [JsonProperty("max_info")]
    public MaxInfo MaxInfo { get; set; }
}
/// <summary>
/// Shop response: role stats, the product list and any awards granted.
/// </summary>
public class ShopData
{
    [JsonProperty("roleinfo")]
    public Roleinfo Roleinfo { get; set; }

    [JsonProperty("store")]
    public Product[] Store { get; set; }

    [JsonProperty("awards")]
    public Award[] Awards { get; set; }
}
public class ReceiveLevelawardData
{
    [JsonProperty("roleinfo")]
    public Roleinfo Roleinfo { get; set; }

    [JsonProperty("level_award")]
    public LevelAward LevelAward { get; set; }

    [JsonProperty("awards")]
    public Award[] Awards { get; set; }
}
/// <summary>
/// Wraps a single global award under the "global_award" key.
/// </summary>
public class ReceiveFullServiceBonusData
{
    [JsonProperty("global_award")]
    public GlobalAward GlobalAward { get; set; }
}

/// <summary>
/// All card state lives in m_pobjData. Optional keys read back as 0, "" or null when absent, but
/// UserCardId, CardId, Exp and ContractSkill are read without a presence check.
/// </summary>
public class UserCardInfo
{
    /// <summary>
    /// Key/value record for this card, shared by reference with whoever built it through the
    /// JsonData constructor.
    /// </summary>
    JsonData m_pobjData;
    /// <summary>
    /// Starts true, and nothing in this class assigns it afterwards, so IsArenaking returns true
    /// for every instance.
    /// </summary>
    private bool m_bIsArenaking = true;
    /// <summary>
    /// Builds a fresh record whose keys match those the getters read, e.g. superHighWashTime is
    /// stored under "SeniorWashTimes" and SoulMark under "isSoulFetters".
    /// </summary>
    public UserCardInfo(string userCardId, string baseCardId, int level, bool isEvolution = false, string newSkill = null, int washTime = 0, int superWashTime = 0, int superHighWashTime = 0, int addatk = 0, int addhp = 0 , string contractSkill = null, int SoulMark = 0 ,int GodGraceCamp = 0, string ExtraSkills = null,
        string NewSkill1 = null, string NewSkill2 = null, string NewSkill3 = null, int SkinId = 0)
    {
        m_pobjData = new JsonData();
        m_pobjData["UserCardId"] = userCardId;
        m_pobjData["CardId"] = baseCardId;
        m_pobjData["Level"] = level;
        m_pobjData["Exp"] = 0;
        // CardId must already be in the record here, because BaseCard looks the card up through
        // it.
        CardData baseCard = BaseCard;
        if (baseCard != null)
        {
            // level indexes ExpArray directly, so it must be a valid index for that card; with no
            // base card found, Exp stays 0.
            m_pobjData["Exp"] = baseCard.ExpArray[level];
        }
        // Evolution is stored as the integer 1 or 0; the Evolution getter treats any value whose
        // text is not "0" as true.
        m_pobjData["Evolution"] = isEvolution ? 1 : 0;
        m_pobjData["SkillNew"] = newSkill;
        // The wash counters are stored as strings; the getters convert them back with int.Parse on
        // ToString.
        m_pobjData["WashTime"] = washTime.ToString();
        m_pobjData["SuperWashTime"] = superWashTime.ToString();
        m_pobjData["SeniorWashTimes"] = superHighWashTime.ToString();
        m_pobjData["AddAtk"] = addatk;
        m_pobjData["AddHp"] = addhp;
        m_pobjData["ContractCondition"] = contractSkill;
        m_pobjData["isSoulFetters"] = SoulMark;
        m_pobjData["GodGraceCamp"] = GodGraceCamp;
        m_pobjData["extraSkills"] = ExtraSkills;
        m_pobjData["NewSkill1"] = NewSkill1;
        m_pobjData["NewSkill2"] = NewSkill2;
        m_pobjData["NewSkill3"] = NewSkill3;
        m_pobjData["SkinId"] = SkinId;
    }

    /// <summary>
    /// Keeps the given JsonData itself rather than a copy, so later setters and UpdateCard calls
    /// change the caller's object too.
    /// </summary>
    public UserCardInfo(JsonData data) {
        m_pobjData = data;
    }
    public string UserCardId
    {
        get
        {
            return m_pobjData["UserCardId"].ToString();
        }
    }
    public string CardId
    {
        get
        {
            return m_pobjData["CardId"].ToString();
        }
    }

    /// <summary>
    /// Backed by the "isSoulFetters" key; returns 0 when the key is absent.
    /// </summary>
    public int SoulMark
    {
        get
        {
            if (m_pobjData.Contains("isSoulFetters"))
            {
                return int.Parse(m_pobjData["isSoulFetters"].ToString());
            }
            else
            {
                return 0;
            }
        }
    }


    public int GodGraceCamp
    {
        get
        {
            if (m_pobjData.Contains("GodGraceCamp"))
            {
                return int.Parse(m_pobjData["GodGraceCamp"].ToString());
            }

            return 0;
        }
    }

    /// <summary>
    /// Returns an empty string when the key is absent.
    /// </summary>
    public string ExtraSkills
    {
        get
        {
            if (m_pobjData.Contains("extraSkills"))
            {
                return m_pobjData["extraSkills"].ToString();
            }
            else
            {
                return "";
            }
        }
    }

    /// <summary>
    /// Returns -1 when "Level" is absent; the comparers use Level as an array index.
    /// </summary>
    public int Level
    {
        get
        {
            if (!m_pobjData.Contains("Level"))
            {
                return -1;
            }
            return int.Parse(m_pobjData["Level"].ToString());
        }
    }
    /// <summary>
    /// Reads "Exp" without a presence check; the constructor always sets it, but a record passed to
    /// the JsonData constructor may not have it.
    /// </summary>
    public int Exp
    {
        get
        {
            return int.Parse(m_pobjData["Exp"].ToString());
        }
    }

    public string NewSkill1
    {
        get
        {
            if (m_pobjData.Contains("NewSkill1"))
            {
                return m_pobjData["NewSkill1"].ToString();
            }
            else
            {
                return "";
            }
        }
    }

    public string NewSkill2
    {
        get
        {
            if (m_pobjData.Contains("NewSkill2"))
            {
                return m_pobjData["NewSkill2"].ToString();
            }
            else
            {
                return "";
            }
        }
    }

    public string NewSkill3
    {
        get
        {
            if (m_pobjData.Contains("NewSkill3"))
            {
                return m_pobjData["NewSkill3"].ToString();
            }
            else
            {
                return "";
            }
        }
    }

    /// <summary>
    /// Looked up again on every access, so Evolution, which reads it twice, performs two lookups.
    /// </summary>
    public CardData BaseCard
    {
        get
        {
            return Singleton<CardDataBase>.Instance.GetCardForID(this.CardId);
        }
    }

    public string AwakingLevel
    {
        get
        {
            if (m_pobjData.Contains("AwakingLevel"))
            {
                return m_pobjData["AwakingLevel"].ToString();
            }
            else
            {
                return "";
            }
        }
    }

    /// <summary>
    /// The comparers pass this text to int.Parse, so it has to be numeric for sorting to work.
    /// </summary>
    public string ContractSkill
    {
        get
        {
            return m_pobjData["ContractCondition"].ToString();
        }
    }

    /// <summary>
    /// Reads 0 when no skin is stored; the setter adds the key if it is missing.
    /// </summary>
    public int UserWearSkinId
    {
        get
        {
            if (m_pobjData.Contains("SkinId"))
            {
                return int.Parse(m_pobjData["SkinId"].ToString());
            }
            else {
                return 0;
            }
        }
        set
        {
            m_pobjData["SkinId"] = value;
        }
    }

    /// <summary>
    /// Falls back to the text "0" when the key is absent or its value is null.
    /// </summary>
    public string EquipType
    {
        get
        {
            if (m_pobjData.Contains("EquipType") && m_pobjData["EquipType"] != null)
            {
                return m_pobjData["EquipType"].ToString();
            }
            return "0";
        }
    }

    public int AddAtk
    {
        get
        {
            if (m_pobjData.Contains("AddAtk") && m_pobjData["AddAtk"] != null)
            {
                return int.Parse(m_pobjData["AddAtk"].ToString());
            }
            return 0;
        }
        // Writes only when "AddAtk" already exists and stores the value as a string; the getter
        // parses either form back to int.
        set
        {
            if (m_pobjData.Contains("AddAtk")) {
                m_pobjData["AddAtk"] = value.ToString();
            }
        }
    }

    public int AddHp
    {
        get
        {
            if (m_pobjData.Contains("AddHp") && m_pobjData["AddHp"] != null)
            {
                return int.Parse(m_pobjData["AddHp"].ToString());
            }
            return 0;
        }
        // Same rule as AddAtk: only an existing key is overwritten, and the value is stored as a
        // string.
        set
        {
            if (m_pobjData.Contains("AddHp")) {
                m_pobjData["AddHp"] = value.ToString();
            }
        }
    }

    /// <summary>
    /// Returns null, not "", when the key is missing or null.
    /// </summary>
    public string SkillNew
    {
        get
        {
            if (m_pobjData.Contains("SkillNew") && m_pobjData["SkillNew"] != null)
            {
                return m_pobjData["SkillNew"].ToString();
            }
            return null;
        }
    }

    /// <summary>
    /// For contract cards, evolution means SkillNew is neither "" nor "0"; a null SkillNew also
    /// passes that test and yields true. For other cards it reads the stored "Evolution" flag.
    /// </summary>
    public bool Evolution
    {
        get
        {
            if (this.BaseCard != null && this.BaseCard.isContract)
            {
                if (this.SkillNew != "" && this.SkillNew != "0")
                {
                    return true;
                }
                return false;
            }
            return m_pobjData.Contains("Evolution") && m_pobjData["Evolution"] != null && !m_pobjData["Evolution"].ToString().Equals("0");
        }
    }

    /// <summary>
    /// Returns the same static CardData value for every card, whatever this card's level or
    /// evolution.
    /// </summary>
    public int CurrentMaxLevel
    {
        get
        {
            return CardData.MaxLevelAfterEvolution;
        }
    }

    public int WashTime
    {
        get
        {
            if (m_pobjData.Contains("WashTime") && m_pobjData["WashTime"] != null)
            {
                return int.Parse(m_pobjData["WashTime"].ToString());
            }
            return 0;
        }
        // Stores an int here, while the constructor stores a string; the getter handles both
        // through ToString.
        set
        {
            m_pobjData["WashTime"] = value;
        }
    }

    public int SuperWashTime
    {
        get
        {
            if (m_pobjData.Contains("SuperWashTime") && m_pobjData["SuperWashTime"] != null)
            {
                return int.Parse(m_pobjData["SuperWashTime"].ToString());
            }
            return 0;
        }
    }

    /// <summary>
    /// Backed by the "SeniorWashTimes" key.
    /// </summary>
    public int SuperHighWashTime
    {
        get
        {
            if (m_pobjData.Contains("SeniorWashTimes") && m_pobjData["SeniorWashTimes"] != null)
            {
                return int.Parse(m_pobjData["SeniorWashTimes"].ToString());
            }
            return 0;
        }
    }

    /// <summary>
    /// A missing "Lock" key reads as unlocked; any stored text other than "0" reads as locked.
    /// </summary>
    public bool Lock
    {
        get
        {
            if (m_pobjData.Contains("Lock") && m_pobjData["Lock"].ToString() != "0")
            {
                return true;
            }
            return false;
        }
        set
        {
            // Returns early when the state already matches, so a card with no "Lock" key gains one
            // only when it is set to true.
            if (this.Lock == value)
            {
                return;
            }
            if (value)
            {
                m_pobjData["Lock"] = "1";
            }
            else
            {
                m_pobjData["Lock"] = "0";
            }
        }
    }

    /// <summary>
    /// Overwrites level and exp together and does not recompute Exp from ExpArray.
    /// </summary>
    public void UpdateCard(int level, int exp)
    {
        m_pobjData["Level"] = level;
        m_pobjData["Exp"] = exp;
    }
    /// <summary>
    /// Replaces the card's identity along with its level, so comparers that break ties on
    /// UserCardId will rank the card by the new id.
    /// </summary>
    public void UpdateCardByCardGrowth(int level, string UserCardId)
    {
        m_pobjData["Level"] = level;
        m_pobjData["UserCardId"] = UserCardId;
    }


    /// <summary>
    /// Marks the card evolved with the string "1" and records the new skill id.
    /// </summary>
    public void UpdateCard(string skillid, bool bWashTime)
    {
        m_pobjData["Evolution"] = "1";
        m_pobjData["SkillNew"] = skillid;
        // WashTime is read before the write, so a missing key becomes 1.
        if (bWashTime)
            m_pobjData["WashTime"] = this.WashTime + 1;
    }

    public bool IsArenaking {
        get {
            return this.m_bIsArenaking;
        }
    }




    /// <summary>
    /// Comparer driven by a CardSortType. Compare breaks ties from CompareWithType by contract
    /// skill, then by UserCardId; m_reorder flips the get-time result, the fallback sign and the
    /// contract-skill direction.
    /// </summary>
    public class ComparerByCardsID : IComparer<UserCardInfo>
    {
        private CardSortType m_type;
        private bool m_reorder;
        private bool m_sort;
        public ComparerByCardsID(CardSortType type, bool reorder, bool sort)
        {
            m_type = type;
            m_reorder = reorder;
            m_sort = sort;
        }
        public int CompareWithType(UserCardInfo x, UserCardInfo y)
        {
            CardData lhs = Singleton<CardDataBase>.Instance.GetCardForID(x.CardId);
            CardData rhs = Singleton<CardDataBase>.Instance.GetCardForID(y.CardId);
            // A card with no base data ranks before the other card; when both lack data, x ranks
            // first.
            if (lhs == null)
            {
                return -1;
            }
            if (rhs == null)
            {
                return 1;
            }
            switch (m_type)
            {
                // Returns a constant sign that depends only on m_reorder and never on the two
                // cards.
                case CardSortType.OrderByGetTime:
                    if (m_reorder)
                        return 1;
                    return -1;
                case CardSortType.OrderByAttack:
                    // Attack at the card's current level plus its AddAtk bonus; e.g. 100+20
                    // against 110+0 gives 10, so x sorts after y in ascending order.
                    return (lhs.AttackArray[x.Level] + x.AddAtk) - (rhs.AttackArray[y.Level] + y.AddAtk);
                case CardSortType.OrderByHp:
                    return (lhs.HpArray[x.Level] + x.AddHp) - (rhs.HpArray[y.Level] + y.AddHp);
                case CardSortType.OrderByCost:
                    // An evolved card is costed by EvoCost and any other card by Cost.
                    return (x.Evolution ? lhs.EvoCost : lhs.Cost) - (y.Evolution ? rhs.EvoCost : rhs.Cost);
                case CardSortType.OrderByLevel:
                    // This case compares Race values parsed as integers, not Level.
                    return (int.Parse(lhs.Race) - int.Parse(rhs.Race));
                case CardSortType.OrderById:
                    return (int.Parse(lhs.CardId) - int.Parse(rhs.CardId));

            }
            // Reached only for CardSortType values without a case above.
            if (m_reorder)
                return -1;
            return 1;
        }
        public int Compare(UserCardInfo x, UserCardInfo y)
        {
            // Held as a double so the UserCardId tie-break below can subtract parsed doubles; the
            // result is truncated to int on return.
            double re = CompareWithType(x, y);


            if (re == 0)
            {

                // Contract skills compare in descending order unless m_reorder is set: x=3 and y=1
                // give 2, negated to -2, so x comes first.
                re = int.Parse(x.ContractSkill) - int.Parse(y.ContractSkill);
                if (!m_reorder)
                    re = -re;
                // Final tie-break by UserCardId; "1005" against "1002" gives 3, which puts x after
                // y.
                if (re == 0)
                    re = double.Parse(x.UserCardId) - double.Parse(y.UserCardId);

            }
            return (int)re;
        }
    }


    /// <summary>
    /// Like ComparerByCardsID, but contract skill is the primary key whenever either card has a
    /// nonzero one, and m_sort negates the type comparison in that branch.
    /// </summary>
    public class ComparerByCondition : IComparer<UserCardInfo>
    {
        private CardSortType m_type;
        private bool m_reorder;
        private bool m_sort;
        public ComparerByCondition(CardSortType type, bool reorder, bool sort)
        {
            m_type = type;
            m_reorder = reorder;
            m_sort = sort;
        }
        public int CompareWithType(UserCardInfo x, UserCardInfo y)
        {
            CardData lhs = Singleton<CardDataBase>.Instance.GetCardForID(x.CardId);
            CardData rhs = Singleton<CardDataBase>.Instance.GetCardForID(y.CardId);
            if (lhs == null)
            {
                return -1;
            }
            if (rhs == null)
            {
                return 1;
            }
            switch (m_type)
            {
                // Returns 1 for every pair, whatever m_reorder is.
                case CardSortType.OrderByGetTime:
                    return 1;
                case CardSortType.OrderByAttack:
                    return (lhs.AttackArray[x.Level] + x.AddAtk) - (rhs.AttackArray[y.Level] + y.AddAtk);
                case CardSortType.OrderByHp:
                    return (lhs.HpArray[x.Level] + x.AddHp) - (rhs.HpArray[y.Level] + y.AddHp);
                case CardSortType.OrderByCost:
                    return (x.Evolution ? lhs.EvoCost : lhs.Cost) - (y.Evolution ? rhs.EvoCost : rhs.Cost);
                case CardSortType.OrderByLevel:
                    return (int.Parse(lhs.Race) - int.Parse(rhs.Race));
                case CardSortType.OrderById:
                    return (int.Parse(lhs.CardId) - int.Parse(rhs.CardId));
                // CardSortType values without a case rank x before y.
                default:
                    return -1;
            }
        }
        public int Compare(UserCardInfo x, UserCardInfo y)
        {
            // When neither card has a contract skill, only the type comparison is used, with no
            // m_sort flip and no id tie-break.
            if (int.Parse(x.ContractSkill) == 0 && int.Parse(y.ContractSkill) == 0)
            {
                return CompareWithType(x, y);
            }
            // Sorts contract skills descending by default; e.g. x=0 and y=2 give -2, negated to 2,
            // so y sorts first unless m_reorder is set.
            int re = int.Parse(x.ContractSkill) - int.Parse(y.ContractSkill);
            if (!m_reorder)
                re = -re;
            if (re == 0)
            {
                re = CompareWithType(x, y);
                // m_sort reverses the type ordering only inside the contract branch.
                if (m_sort)
                    re = -re;
                if (re == 0)
                    re = double.Parse(x.UserCardId).CompareTo(double.Parse(y.UserCardId));
            }
            return re;
        }
    }



    /// <summary>
    /// Orders by attack at the current level plus AddAtk, then by Race, then by CardId, all
    /// ascending.
    /// </summary>
    public class ComparerByAttack : IComparer<UserCardInfo>
    {
        public int Compare(UserCardInfo x, UserCardInfo y)
        {
            CardData lhs = Singleton<CardDataBase>.Instance.GetCardForID(x.CardId);
            CardData rhs = Singleton<CardDataBase>.Instance.GetCardForID(y.CardId);
            if (lhs == null)
            {
                return -1;
            }
            if (rhs == null)
            {
                return 1;
            }
            // Level indexes AttackArray, so a card missing "Level" (read as -1) needs a valid
            // index here.
            int re = (lhs.AttackArray[x.Level] + x.AddAtk) - (rhs.AttackArray[y.Level] + y.AddAtk);
            if (re == 0)
            {
                re = int.Parse(lhs.Race) - int.Parse(rhs.Race);
                if (re == 0)
                {
                    re = int.Parse(x.CardId) - int.Parse(y.CardId);
                }
            }
            return re;
        }
    }

    /// <summary>
    /// Same ordering as ComparerByAttack, using HpArray plus AddHp.
    /// </summary>
    public class ComparerByHp : IComparer<UserCardInfo>
    {
        public int Compare(UserCardInfo x, UserCardInfo y)
        {
            CardData lhs = Singleton<CardDataBase>.Instance.GetCardForID(x.CardId);
            CardData rhs = Singleton<CardDataBase>.Instance.GetCardForID(y.CardId);
            if (lhs == null)
            {
                return -1;
            }
            if (rhs == null)
            {
                return 1;
            }
            int re = (lhs.HpArray[x.Level] + x.AddHp) - (rhs.HpArray[y.Level] + y.AddHp);
            if (re == 0)
            {
                re = int.Parse(lhs.Race) - int.Parse(rhs.Race);
                if (re == 0)
                {
                    re = int.Parse(x.CardId) - int.Parse(y.CardId);
                }
            }
            return re;
        }
    }

    /// <summary>
    /// Orders by effective cost (EvoCost once evolved), then Race, then CardId.
    /// </summary>
    public class ComparerByCost : IComparer<UserCardInfo>
    {
        public int Compare(UserCardInfo x, UserCardInfo y)
        {
            CardData lhs = Singleton<CardDataBase>.Instance.GetCardForID(x.CardId);
            CardData rhs = Singleton<CardDataBase>.Instance.GetCardForID(y.CardId);
            if (lhs == null)
            {
                return -1;
            }
            if (rhs == null)
            {
                return 1;
            }
            int re = (x.Evolution ? lhs.EvoCost : lhs.Cost) - (y.Evolution ? rhs.EvoCost : rhs.Cost);
            if (re == 0)
            {
                re = int.Parse(lhs.Race) - int.Parse(rhs.Race);
                if (re == 0)
                {
                    re = int.Parse(x.CardId) - int.Parse(y.CardId);
                }
            }
            return re;
        }
    }
    /// <summary>
    /// Reverses ComparerByCost by negating its result, creating a new base comparer on each call.
    /// </summary>
    public class ComparerByCostInverted : IComparer<UserCardInfo>
    {
        public int Compare(UserCardInfo x, UserCardInfo y)
        {
            return new UserCardInfo.ComparerByCost().Compare(x, y) * -1;
        }
    }
    /// <summary>
    /// Orders by Level first; base card lookups happen only when levels tie.
    /// </summary>
    public class ComparerByLevel : IComparer<UserCardInfo>
    {
        public int Compare(UserCardInfo x, UserCardInfo y)
        {
            // e.g. levels 10 and 7 give 3, so x sorts after y; equal levels fall through to Race
            // and then CardId.
            int diff = x.Level - y.Level;
            if (diff == 0)
            {
                CardData lhs = Singleton<CardDataBase>.Instance.GetCardForID(x.CardId);
                CardData rhs = Singleton<CardDataBase>.Instance.GetCardForID(y.CardId);
                if (lhs == null)
                {
                    return -1;
                }
                if (rhs == null)
                {
                    return 1;
                }
                diff = int.Parse(lhs.Race) - int.Parse(rhs.Race);
                if (diff == 0)
                {
                    diff = int.Parse(x.CardId) - int.Parse(y.CardId);
                }
            }
            return diff;
        }
    }

    /// <summary>
    /// Orders by CardId and breaks ties with UserCardId, both parsed as doubles, and the difference
    /// is truncated to int on return.
    /// </summary>
    public class ComparerById : IComparer<UserCardInfo>
    {
        public int Compare(UserCardInfo x, UserCardInfo y)
        {
            CardData lhs = Singleton<CardDataBase>.Instance.GetCardForID(x.CardId);
            CardData rhs = Singleton<CardDataBase>.Instance.GetCardForID(y.CardId);
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }
            // e.g. CardId "205" against "203" gives 2.0, returned as 2.
            double re = double.Parse(x.CardId) - double.Parse(y.CardId);
            if (re == 0)
                re = double.Parse(x.UserCardId) - double.Parse(y.UserCardId);
            return (int)re;
        }
    }

    /// <summary>
    /// Descending CardId order, made by negating ComparerById.
    /// </summary>
    public class ComparerByIdInverted : IComparer<UserCardInfo>
    {
        public int Compare(UserCardInfo x, UserCardInfo y)
        {
            return new UserCardInfo.ComparerById().Compare(x, y) * -1;
        }
    }

    /// <summary>
    /// Descending Level order, made by negating ComparerByLevel.
    /// </summary>
    public class ComparerByLevelInverted : IComparer<UserCardInfo>
    {
        public int Compare(UserCardInfo x, UserCardInfo y)
        {
            return new UserCardInfo.ComparerByLevel().Compare(x, y) * -1;
        }
    }

    /// <summary>
    /// Ranks by the base card's Star, then Race, then CardId; the level difference computed first
    /// is replaced before it is returned.
    /// </summary>
    public class ComparerByStar : IComparer<UserCardInfo>
    {
        public int Compare(UserCardInfo x, UserCardInfo y)
        {
            int diff = x.Level - y.Level;
            CardData lhs = Singleton<CardDataBase>.Instance.GetCardForID(x.CardId);
            CardData rhs = Singleton<CardDataBase>.Instance.GetCardForID(y.CardId);
            if (lhs == null)
            {
                return -1;
            }
            if (rhs == null)
            {
                return 1;
            }
            diff = lhs.Star - rhs.Star;
            if (diff == 0)
            {
                diff = int.Parse(lhs.Race) - int.Parse(rhs.Race);
                if (diff == 0)
                {
                    diff = int.Parse(x.CardId) - int.Parse(y.CardId);
                }
            }
            return diff;
        }
    }
    /// <summary>
    /// Descending Star order, made by negating ComparerByStar.
    /// </summary>
    public class ComparerByStarInverted : IComparer<UserCardInfo>
    {
        public int Compare(UserCardInfo x, UserCardInfo y)
        {
            return new UserCardInfo.ComparerByStar().Compare(x, y) * -1;
        }
    }

    /// <summary>
    /// Returns -1 for every pair, including a card compared with itself.
    /// </summary>
    public class ComParerDefault : IComparer<UserCardInfo>
    {
        public int Compare(UserCardInfo x, UserCardInfo y)
        {
            return -1;
        }
    }
}
