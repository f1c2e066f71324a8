using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Shared helpers of the client: the filter and sort choices of the card and rune lists, chat
/// message types, resource paths of card, rune and prop images, text and time formatting, button
/// graying, and the encryption of the account text kept in PlayerPrefs.
/// </summary>
public class Common
{
    /// <summary>
    /// Cards at or above this star count are announced for sharing; GameClient sets it at start.
    /// </summary>
    public static int Elite_Star_For_Share = 5;

    /// <summary>
    /// Card list sort choices. The values are the ids of the sort menu entries, in menu order.
    /// </summary>
    public enum UICardSortType
    {
        OrderByGetTime = 0,
        OrderByAttackUp = 1,
        OrderByAttackDown = 2,
        OrderByHpUp = 3,
        OrderByHpDown = 4,
        OrderByCostUp = 5,
        OrderByCostDown = 6,
        OrderByLevelUp = 7,
        OrderByLevelDown = 8,
        OrderByIdUp = 9,
        OrderByIdDown = 10,
    }

    /// <summary>
    /// Rune list sort choices, in menu order. The other names are the same entries as the
    /// windows name them.
    /// </summary>
    public enum UIRuneSortType
    {
        OrderByGetTime = 0,
        OrderByLevelUp = 1,
        OrderByLevelDown = 2,
        OrderByStarUp = 3,
        OrderByStarDown = 4,
        OrderByLevel = OrderByLevelUp,
        OrderByStar = OrderByStarUp,
        SortByExp = OrderByLevelUp,
        SortByExpInverted = OrderByLevelDown,
        SortByQuality = OrderByStarUp,
        SortByQualityInverted = OrderByStarDown,
    }

    /// <summary>
    /// Star filter: 0 is every star, 1 to 5 equal the card or rune star. The windows name the
    /// same entries in several ways, so each name below is one of these six values.
    /// </summary>
    public enum UIStar
    {
        All = 0,
        AllStar = All,
        StarAll = All,
        eAll = All,
        star_all = All,
        UIStar_All = All,
        None = All,
        Ssr = All,
        One = 1,
        OneStar = One,
        Star1 = One,
        UIStar_1 = One,
        N = One,
        Two = 2,
        TwoStar = Two,
        Star2 = Two,
        UIStar_2 = Two,
        R = Two,
        Three = 3,
        ThreeStar = Three,
        Star3 = Three,
        UIStar_3 = Three,
        SR = Three,
        Four = 4,
        FourStar = Four,
        Star4 = Four,
        UIStar_4 = Four,
        SSR = Four,
        Five = 5,
        FiveStar = Five,
        Star5 = Five,
        UIStar_5 = Five,
        UR = Five,
    }

    /// <summary>
    /// Race filter: 0 is every race, the others equal the card's Race code (see
    /// CardDataBase.GetCardRaceStringId).
    /// </summary>
    public enum UICardRace
    {
        All = 0,
        ALL = All,
        AllRace = All,
        RaceAll = All,
        eAll = All,
        race_all = All,
        UICardRace_All = All,
        None = All,
        Kingdom = 1,
        Kindom = Kingdom,
        KingdomRace = Kingdom,
        RaceA = Kingdom,
        UICardRace_Kindom = Kingdom,
        Senlin = 2,
        Woods = Senlin,
        ForestRace = Senlin,
        RaceB = Senlin,
        UICardRace_Senlin = Senlin,
        Manghuan = 3,
        Band = Manghuan,
        SavageRace = Manghuan,
        RaceC = Manghuan,
        UICardRace_Manghuan = Manghuan,
        Hell = 4,
        HellRace = Hell,
        RaceD = Hell,
        UICardRace_Hell = Hell,
        Mozu = 5,
        Tribe = Mozu,
        Monster = Mozu,
        RaceE = Mozu,
        UICardRace_Mozu = Mozu,
        protoss = 6,
    }

    /// <summary>
    /// Rune element filter: 0 is every element, the others equal the rune's Property code, in the
    /// order of the menu entries g_qua, w_qua, wi_qua, f_qua.
    /// </summary>
    public enum UIRuneProperty
    {
        All = 0,
        ALL = All,
        AllProper = All,
        RuneAll = All,
        eAll = All,
        property_all = All,
        UIRuneProperty_All = All,
        SoilProperty = 1,
        UIRuneProperty_Ground = SoilProperty,
        Gree = SoilProperty,
        Gold = SoilProperty,
        RuneGold = SoilProperty,
        WaterProperty = 2,
        UIRuneProperty_Water = WaterProperty,
        Azure = WaterProperty,
        Wood = WaterProperty,
        RuneWood = WaterProperty,
        WindProperty = 3,
        UIRuneProperty_Wind = WindProperty,
        Wind = WindProperty,
        Water = WindProperty,
        RuneWater = WindProperty,
        FireProperty = 4,
        UIRuneProperty_Fire = FireProperty,
        Fire = FireProperty,
        RuneFire = FireProperty,
    }

    /// <summary>
    /// Contract card list sort choices, in menu order.
    /// </summary>
    public enum UIContranctSortType
    {
        OrderByContranctCard = 0,
        OrderByContranctCondition = 1,
    }

    /// <summary>
    /// Message types of the chat protocol (m_n32MessageType). 200 and 201 are the legion and
    /// system lines that ChatServer handles by number, so no name here takes them.
    /// </summary>
    public enum ChatMessageType
    {
        ChatMessageType_Chat = 1,
        ChatMessageType_Channel = 2,
        ChatMessageType_Notification = 3,
        ChatMessageType_Notification_Legion = 4,
        ChatMessageType_BossComingNotice = 5,
        ChatMessageType_BossRank = 6,
        ChatMessageType_Personal_BossRank = 7,
        ChatMessageType_WorldBossHP = 8,
        ChatMessageType_WorldBossAward = 9,
        ChatMessageType_Personal_WorldBossAward = 10,
        ChatMessageType_FactionNotice = 11,
        ChatMessageType_FactionMapChanged = 12,
        ChatMessageType_FactionUnderAttack = 13,
        ChatMessageType_CrossServerBattleUnderAttack = 14,
        ChatMessageType_LegionBattlePersonChange = 15,
        ChatMessageType_LegionBattleEnd = 16,
        ChatMessageType_CheckInLegionBattleEnding = 17,
        ChatMessageType_MakeSignSucess = 18,
    }

    private const string m_cstrRandomChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

    // The stored account text is encrypted with a key made from this text, so it can be read
    // back on the same install and is not plain in PlayerPrefs.
    private const string m_cstrSettingsKey = "UserSettings.CachedAccounts";

    private const string m_cstrFlikerName = "SkinFliker";

    #region 文本

    /// <summary>
    /// Replaces $0, $1, ... in the text with the arguments in order, e.g. ("$0 wins $1", "A", "3")
    /// gives "A wins 3". Higher numbers go first, so $10 is not taken for $1.
    /// </summary>
    public static string FillString(string text, params object[] args)
    {
        if (text == null)
        {
            return "";
        }
        if (args == null)
        {
            return text;
        }
        for (int i = args.Length - 1; i >= 0; --i)
        {
            text = text.Replace("$" + i, args[i] == null ? "" : args[i].ToString());
        }
        return text;
    }

    /// <summary>
    /// Random letters and digits of the given length.
    /// </summary>
    public static string RandomString(int length)
    {
        StringBuilder sb = new StringBuilder(length);
        for (int i = 0; i < length; ++i)
        {
            sb.Append(m_cstrRandomChars[UnityEngine.Random.Range(0, m_cstrRandomChars.Length)]);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Prefix of the invite code on passport builds: the game server id written in base 36, so
    /// codes of different servers never clash. A non-numeric id is used as it is.
    /// </summary>
    public static string GenerateGSKey(string gameServerId)
    {
        long id;
        if (!long.TryParse(gameServerId, out id) || id < 0)
        {
            return gameServerId ?? "";
        }
        const string digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        string key = "";
        do
        {
            key = digits[(int)(id % 36)] + key;
            id /= 36;
        } while (id > 0);
        return key;
    }

    /// <summary>
    /// Display name of an award: the card, rune or prop name for those types, else the text of
    /// "Award_" plus the type. A count other than "" is appended as "xN".
    /// </summary>
    public static string GetAwardNameByAwardType(string awardType, string awardValue, string awardNum = "")
    {
        string name;
        switch (awardType)
        {
            case "4":
            case "7":
                {
                    CardData card = Singleton<CardDataBase>.Instance.GetCardForID(awardValue);
                    name = card == null ? "" : card.CardName;
                    if (awardType == "7")
                    {
                        name += LanguageSystem.Instance.IDTable.GetUIString("chip");
                    }
                }
                break;
            case "5":
                {
                    RuneData rune = Singleton<RuneDataBase>.Instance.GetRuneForID(awardValue);
                    name = rune == null ? "" : rune.RuneName;
                }
                break;
            case "10":
                {
                    PropData prop = Singleton<PropDataBase>.Instance.GetPropDataForID(awardValue);
                    name = prop == null ? "" : prop.Name;
                }
                break;
            default:
                name = LanguageSystem.Instance.IDTable.GetUIString("Award_" + awardType);
                break;
        }
        if (!string.IsNullOrEmpty(awardNum))
        {
            name += "x" + awardNum;
        }
        return name;
    }

    #endregion

    #region 时间

    /// <summary>
    /// Local time of a Unix time stamp in seconds, given as text; text that is a date already is
    /// read as one.
    /// </summary>
    public static DateTime GetTime(string timeStamp)
    {
        long seconds;
        DateTime date;
        if (!long.TryParse(timeStamp, out seconds) && DateTime.TryParse(timeStamp, out date))
        {
            return date;
        }
        return DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime;
    }

    /// <summary>
    /// Time of a Unix time stamp from the passport or shop services, in seconds or, when it is
    /// too large for seconds, in milliseconds. With toLocal the result is local time, else UTC.
    /// </summary>
    public static DateTime GetTime_New(long timeStamp, bool toLocal = false)
    {
        DateTimeOffset t = timeStamp > 99999999999L
            ? DateTimeOffset.FromUnixTimeMilliseconds(timeStamp)
            : DateTimeOffset.FromUnixTimeSeconds(timeStamp);
        return toLocal ? t.LocalDateTime : t.UtcDateTime;
    }

    /// <summary>
    /// A span of seconds as a date from the year 1, so Hour, Minute and Second read the span's
    /// parts. A negative span counts as 0.
    /// </summary>
    public static DateTime GetTimeDateBySceonds(int seconds)
    {
        return DateTime.MinValue.AddSeconds(Math.Max(0, seconds));
    }

    /// <summary>
    /// Days, hours and minutes of a span of seconds, as text: 90061 gives {"1", "1", "1"}.
    /// </summary>
    public static string[] TimeStampToDHM(int seconds)
    {
        seconds = Math.Max(0, seconds);
        return new string[]
        {
            (seconds / 86400).ToString(),
            (seconds % 86400 / 3600).ToString(),
            (seconds % 3600 / 60).ToString()
        };
    }

    /// <summary>
    /// A span of seconds in the given format: HH is the whole hours, mm the minutes and ss the
    /// seconds, two digits each. Without HH the minutes hold the hours too: 3725 in "mm:ss" gives
    /// "62:05".
    /// </summary>
    public static string SecondToStrTime(int seconds, string format = "HH:mm:ss")
    {
        seconds = Math.Max(0, seconds);
        if (string.IsNullOrEmpty(format))
        {
            format = "HH:mm:ss";
        }
        bool hasHours = format.Contains("HH");
        int hours = hasHours ? seconds / 3600 : 0;
        int minutes = hasHours ? seconds % 3600 / 60 : seconds / 60;
        return format.Replace("HH", hours.ToString("00"))
            .Replace("mm", minutes.ToString("00"))
            .Replace("ss", (seconds % 60).ToString("00"));
    }

    /// <summary>
    /// Like SecondToStrTime, but a span of a day or more starts with the days and the "DLC_Day"
    /// text, and HH then holds only the hours left over: 90061 gives "1" + day text + " 01:01:01".
    /// </summary>
    public static string SecondToStrTime_new(int seconds, string format = "HH:mm:ss")
    {
        seconds = Math.Max(0, seconds);
        int days = seconds / 86400;
        if (days <= 0)
        {
            return SecondToStrTime(seconds, format);
        }
        return days + LanguageSystem.Instance.IDTable.GetUIString("DLC_Day") + " " + SecondToStrTime(seconds % 86400, format);
    }

    #endregion

    #region 资源路径

    public static string GetCardHeadPath(string cardId)
    {
        return "Imgs/Cards/Head/img_headCard_" + cardId;
    }

    /// <summary>
    /// Head of a player: the avatar is a card id; without one ("" or "0") the default head of the
    /// sex ("0" male, "1" female) is used.
    /// </summary>
    public static string GetCardHeadPath(string avatar, string sex)
    {
        if (string.IsNullOrEmpty(avatar) || avatar == "0")
        {
            return "Imgs/Cards/Head/img_headCard_default_" + (string.IsNullOrEmpty(sex) ? "0" : sex);
        }
        return GetCardHeadPath(avatar);
    }

    /// <summary>
    /// Full card picture. Skins add "-" and the skin id, as the head paths of skins do.
    /// </summary>
    public static string GetCardImgPath(string cardId, int skinId = 0)
    {
        return "Imgs/Cards/Img/img_maxCard_" + cardId + (skinId > 0 ? "-" + skinId : "");
    }

    public static string GetCardSmallFramePath(string race, bool evolution, bool isContract)
    {
        return "Imgs/Frames/Card/frame_small_" + GetCardFrameName(race, evolution, isContract);
    }

    public static string GetCardLargeFramePath(string race, bool evolution, bool isContract)
    {
        return "Imgs/Frames/Card/frame_large_" + GetCardFrameName(race, evolution, isContract);
    }

    public static string GetCardShowFramePath(string race)
    {
        return "Imgs/Frames/Card/frame_show_" + race;
    }

    public static string GetRuneImgPath(string runeId)
    {
        return "Imgs/Runes/Img/img_rune_" + runeId;
    }

    public static string GetRuneIconPath(string runeId)
    {
        return "Imgs/Runes/Icon/icon_rune_" + runeId;
    }

    public static string GetRuneFramePath(string property)
    {
        return "Imgs/Frames/Rune/frame_rune_" + property;
    }

    /// <summary>
    /// Legion emblem picture, in the folder the badge windows load emblems from.
    /// </summary>
    public static string GetLegionHeadPath(string emblem)
    {
        return "Imgs/legion/" + emblem;
    }

    private static string GetCardFrameName(string race, bool evolution, bool isContract)
    {
        return (isContract ? "contract" : race) + (evolution ? "_evo" : "");
    }

    #endregion

    #region 加载图片

    public static void LoadCardHead(string cardId, UITexture texture, int skinId = 0)
    {
        string path = GetCardHeadPath(cardId) + (skinId > 0 ? "-" + skinId : "");
        LoadTexture(path, texture);
    }

    public static void LoadCardImg(string cardId, UITexture texture, int skinId = 0)
    {
        LoadTexture(GetCardImgPath(cardId, skinId), texture);
    }

    /// <summary>
    /// Prop icon "Imgs/props/ICON" plus the id as a number, so "00" (the heart stone) loads ICON0.
    /// </summary>
    public static void LoadPropImg(string propId, UITexture texture)
    {
        int id;
        string name = int.TryParse(propId, out id) ? id.ToString() : propId;
        LoadTexture("Imgs/props/ICON" + name, texture);
    }

    /// <summary>
    /// Puts the flickering effect of a skin on a full card, scaled by scale; any effect from an
    /// earlier skin is removed first. Skins whose Flicker is 0 have none.
    /// </summary>
    public static void LoadCardSkinFliker(CardData card, int skinId, Transform parent, float scale)
    {
        LoadFliker(card, skinId, parent, scale, "Effects/CardSkin/fx_skin_");
    }

    /// <summary>
    /// The same as LoadCardSkinFliker for the head of a card.
    /// </summary>
    public static void LoadCardSkinHeadFliker(CardData card, int skinId, Transform parent, float scale)
    {
        LoadFliker(card, skinId, parent, scale, "Effects/CardSkin/fx_skinHead_");
    }

    private static void LoadFliker(CardData card, int skinId, Transform parent, float scale, string pathPrefix)
    {
        if (parent == null)
        {
            return;
        }
        Transform old = parent.Find(m_cstrFlikerName);
        if (old != null)
        {
            UnityEngine.Object.Destroy(old.gameObject);
        }
        if (card == null || skinId <= 0)
        {
            return;
        }
        SkinData skin = Singleton<SkinDataBase>.Instance.GetSkinForID(card.CardId + skinId);
        if (skin == null || skin.Flicker == 0)
        {
            return;
        }
        ResourceSystem.LoadAsync(pathPrefix + card.CardId + "-" + skinId, (UnityEngine.Object asset) =>
        {
            GameObject prefab = asset as GameObject;
            // The card may be gone, or show another skin, by the time the effect has loaded.
            if (prefab == null || parent == null || parent.Find(m_cstrFlikerName) != null)
            {
                return;
            }
            GameObject obj = UnityEngine.Object.Instantiate(prefab);
            obj.name = m_cstrFlikerName;
            obj.transform.parent = parent;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localScale = Vector3.one * scale;
        });
    }

    private static void LoadTexture(string path, UITexture texture)
    {
        ResourceSystem.LoadAsync(path, (UnityEngine.Object asset) =>
        {
            // The widget may be destroyed before loading ends.
            if (texture != null)
            {
                texture.mainTexture = asset as Texture;
            }
        });
    }

    #endregion

    #region 按钮

    /// <summary>
    /// Grays every sprite and texture under the object, or gives them back their white tint; the
    /// alpha is kept.
    /// </summary>
    public static void setGrayColor(GameObject obj, bool gray)
    {
        if (obj == null)
        {
            return;
        }
        foreach (UIWidget widget in obj.GetComponentsInChildren<UIWidget>(true))
        {
            if (widget is UILabel)
            {
                continue;
            }
            Color c = gray ? new Color(0.3f, 0.3f, 0.3f) : Color.white;
            c.a = widget.color.a;
            widget.color = c;
        }
    }

    /// <summary>
    /// Shows a button as locked. It stays clickable, so setLevelfunctionName can send the click to
    /// a tip that says why.
    /// </summary>
    public static void disabledBtn(GameObject btn)
    {
        setGrayColor(btn, true);
    }

    /// <summary>
    /// Undoes disabledBtn and setLevelfunctionName: the button is no longer gray and its message
    /// goes to the target and function saved before.
    /// </summary>
    public static void availableBtn(GameObject btn, GameObject target, string functionName)
    {
        if (btn == null)
        {
            return;
        }
        setGrayColor(btn, false);
        UIButtonMessage msg = btn.GetComponent<UIButtonMessage>();
        if (msg != null && !string.IsNullOrEmpty(functionName))
        {
            msg.target = target;
            msg.functionName = functionName;
        }
    }

    /// <summary>
    /// Sends the button's click to functionName on target (a null target is the button itself).
    /// The target and function it had before go into the ref arguments, once: a second call with
    /// the same function keeps the first ones, so availableBtn can give them back.
    /// </summary>
    public static void setLevelfunctionName(GameObject btn, string functionName, GameObject target, ref GameObject oldTarget, ref string oldFunctionName)
    {
        if (btn == null)
        {
            return;
        }
        UIButtonMessage msg = btn.GetComponent<UIButtonMessage>();
        if (msg == null)
        {
            return;
        }
        if (msg.functionName != functionName)
        {
            oldTarget = msg.target;
            oldFunctionName = msg.functionName;
        }
        msg.target = target;
        msg.functionName = functionName;
    }

    #endregion

    #region 加密

    /// <summary>
    /// AES of the UTF-8 text with a random IV put in front, as Base64. null gives "".
    /// </summary>
    public static string EncryptString(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return "";
        }
        using (Aes aes = CreateAes())
        {
            aes.GenerateIV();
            byte[] plain = Encoding.UTF8.GetBytes(text);
            byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
            byte[] result = new byte[aes.IV.Length + cipher.Length];
            Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
            Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
            return Convert.ToBase64String(result);
        }
    }

    /// <summary>
    /// Reverses EncryptString. Text that was not made by it gives "", which the callers read as
    /// nothing stored.
    /// </summary>
    public static string DecryptString(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return "";
        }
        try
        {
            byte[] data = Convert.FromBase64String(text);
            using (Aes aes = CreateAes())
            {
                int ivLength = aes.BlockSize / 8;
                if (data.Length <= ivLength)
                {
                    return "";
                }
                byte[] iv = new byte[ivLength];
                Buffer.BlockCopy(data, 0, iv, 0, ivLength);
                aes.IV = iv;
                byte[] plain = aes.CreateDecryptor().TransformFinalBlock(data, ivLength, data.Length - ivLength);
                return Encoding.UTF8.GetString(plain);
            }
        }
        catch (FormatException)
        {
            return "";
        }
        catch (CryptographicException)
        {
            return "";
        }
    }

    private static Aes CreateAes()
    {
        Aes aes = Aes.Create();
        using (SHA256 sha = SHA256.Create())
        {
            aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(m_cstrSettingsKey));
        }
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        return aes;
    }

    #endregion
}
