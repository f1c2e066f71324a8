/*
 * Shared game-wide value types: enums for activities, award kinds, card and rune filters and sort
 * orders, tutorial guide events, store goods and purchase states, weather and UI event names, plus
 * small structs that pair parsed LitJson data with display or progress strings, and interfaces for
 * award handling, shop items and pausable UI wrappers. None of these types holds logic; other code
 * switches on the values or casts stored integers to them.
 */
using UnityEngine;

public struct AWardInfo
{
    public LitJson.JsonData jData;
    public string point;
    public LitJson.JsonData jReceiveData;
    public bool isReceives;
}

public struct AcitveInfo
{
    public string activeKey;
    public int activeID;
}

public enum ActivityType
{
    moshenshilian = 0,
    moshensinue = 1,
    moshenruqin = 2,
    xingchenyuanzheng = 3,
    ranshaozhengtu = 4,
    dixiacheng = 5,
    mijingtansuo = 6,
    shenmizhita = 7,
    wuxianmogong = 8,
    seasonMap = 9,
    menghuilizhan = 10,
}

/// <summary>
/// The numbers are not contiguous (9, 11 and 17 are skipped), so an integer cast from data can land
/// on a value with no named member; the Unknown_ entries still give 6 and 8 a name.
/// </summary>
public enum AwardType
{
    Coin = 1,
    Christal = 2,
    Ticket = 3,
    Card = 4,
    Rune = 5,
    Unknown_6 = 6,
    Ticket_Card = 7,
    Unknown_8 = 8,
    Skill = 10,
    UltimateCard = 12,
    Essence = 13,
    EvilWaveTrendValue = 14,
    EvilWave_Coin = 15,
    EvilWave_Intergal = 16,
    EvilWave_Adventure = 18,
    EvilWave_Card = 19,
}

public enum BlackMovingEffectDirect
{
    LEFT = 0,
    RIGHT = 1,
}

/// <summary>
/// Bit flags: races use 1, 2, 4, 8, 512 and 1024 and stars use 16 to 256, so race and star bits
/// never overlap and can be combined with | and tested with &amp;.
/// </summary>
public enum CardMask
{
    Race_1 = 1,
    Race_2 = 2,
    Race_3 = 4,
    Race_4 = 8,
    Race_5 = 512,
    Race_6 = 1024,
    /// <summary>
    /// 1 + 2 + 4 + 8 + 512 + 1024 = 1551, every race bit.
    /// </summary>
    Race_All = 1551,
    Star_1 = 16,
    Star_2 = 32,
    Star_3 = 64,
    Star_4 = 128,
    Star_5 = 256,
    /// <summary>
    /// 16 + 32 + 64 + 128 + 256 = 496; All is then 1551 | 496 = 2047, all eleven bits from 1 to
    /// 1024.
    /// </summary>
    Star_All = 496,
    All = Race_All | Star_All,
}

public enum CardSortType
{
    OrderByGetTime = 0,
    OrderByAttack = 1,
    OrderByHp = 2,
    OrderByCost = 3,
    OrderByLevel = 4,
    OrderById = 5,
}

/// <summary>
/// Same numbering as Limit (daily 0, seasonly 1, weekly 2), so a value casts between the two enums
/// without a mapping.
/// </summary>
public enum Class
{
    Daily = 0,
    Seasonly = 1,
    Weekly = 2,
}

public enum CloudType
{
    White = 0,
    Black = 1,
    CurveMove = 2,
}

public enum ConstractSortType
{
    OrderByCards = 0,
    OrderByCondition = 1,
}

public enum ExplorersState
{
    LOCK = 0,
    UNLOCK = 1,
    FINISHED = 2,
}

public struct GetValueStruct
{
    public string isunlock;
    public string deBlockTool;
    public string message;
    public string harmonious;
}

public struct GoodsInfo
{
    public LitJson.JsonData GoodsData;
    public string point;
    public LitJson.JsonData ReceiveData;
    public bool isReceives;
}

public enum GuideEvent
{
    None = 0,
    Tap = 1,
    EnterMainUI = 2,
    EnterMapSelectorUI = 3,
    EnterMapUI = 4,
    EnterStageUI = 5,
    EnterBattleUI = 6,
    EnterExchangePieceUI = 7,
    EnterCardRuneGroup = 8,
    EnterSetCard = 9,
    EnterStrengthRoom = 10,
    EnterStrengthCard = 11,
    OnclickAdd = 12,
    OnclickStrength = 13,
    EnterStrengthResult = 14,
    EnterSelectInterface = 15,
    EnterSetRune = 16,
    EnterMuse = 17,
    EnterMaze = 18,
    EnterMazeEntrance = 19,
    EnterArena = 20,
    EnterRankBattleInterface = 21,
    EnterCardDetailInterface = 22,
    EnterMapUISuccess = 23,
    EnterSubMapUISucess = 24,
    EnterStageUISucess = 25,
    LeaveTopTipCard = 26,
    SelectCardGroup = 27,
    SelectFirstCard = 28,
    EnterBookPage = 29,
    BattleGuide2Over = 30,
    UserLevelUP = 31,
    GetMuseResult = 32,
    AttackerCardEnterWait = 33,
    AttackerCardWaitReady = 34,
    CardManualEnterBattleArea = 35,
    AttackerCardPrepareFight = 36,
    DenfenderHPLost = 37,
    AttackerCardHPLost = 38,
    GetBattleResultOK = 39,
    MazeStageUnlock = 40,
    MazeStairsExplore = 41,
    LackOfCost = 42,
    ClickWaitingCard = 43,
    ClickButtonManualBattle = 44,
    ClickButtonAutoBattle = 45,
    ClickButtonTradePiece = 46,
    ClickButtonBack = 47,
    ClickRune = 48,
    ClickMuseHandle = 49,
    ClickButtonMuseHandle = 50,
    ClickMuseHandleResult = 51,
    ClickCard = 52,
    GetPiece = 53,
    NetworkOver = 54,
    SetCardGroupSucess = 55,
    GetEditPointSuccess = 56,
    CilckMainMenu = 57,
    CilckMainCardGroup = 58,
    FinishStrengthCard = 59,
}

/// <summary>
/// Called with one award's kind, amount and id string.
/// </summary>
public interface IAwardDataHandler
{
    void HandleAward(AwardType awardType, int AwardNum, string AwardId);
}

public interface IShopItem
{
    void Init(LitJson.JsonData data, GameObject ob);
    string GetID();
    int Price { get; }
}

public interface IUIWrapper
{
    void Pause();
    void Resume();
    bool IsPaused();
    void Control(string param);
}

public enum Limit
{
    Day = 0,
    Season = 1,
    Week = 2,
}

public struct NewbieRewardInfo
{
    public LitJson.JsonData RewardData;
    public string ProcessNow;
    public string ProcessMax;
    public string isReceives;
}

public enum Rarity
{
    R = 0,
    Sr = 1,
    Ssr = 2,
    Ur = 3,
}

/// <summary>
/// Flags like CardMask: the four property bits are 1 to 8, so Property_All is 15, and the star bits
/// start at 16, so the two groups never overlap.
/// </summary>
public enum RuneMask
{
    None = 0,
    Property_1 = 1,
    Property_2 = 2,
    Property_3 = 4,
    Property_4 = 8,
    Property_All = 15,
    Star_1 = 16,
    Star_2 = 32,
    Star_3 = 64,
    Star_4 = 128,
    Star_5 = 256,
    Star_All = 4080,
    /// <summary>
    /// 15 | 4080 = 4095, the low twelve bits.
    /// </summary>
    All = Property_All | Star_All,
}

public enum RuneSortType
{
    OrderByGetTime = 0,
    OrderByLevel = 1,
    OrderByStar = 2,
}

public enum StoreGoodsType
{
    eGold = 0,
    eCash = 1,
    eTicket = 2,
    eContract = 3,
}

public enum StoreKitDownloadState
{
    Waiting = 0,
    Active = 1,
    Paused = 2,
    Finished = 3,
    Failed = 4,
    Cancelled = 5,
}

public enum StoreKitTransactionState
{
    Purchasing = 0,
    Purchased = 1,
    Failed = 2,
    Restored = 3,
    Deferred = 4,
}

public enum WeatherType
{
    None = 0,
    Sunny = 1,
    Night = 2,
    Rainy = 3,
    NewYear = 4,
    BackGround_1 = 5,
    Seabed = 6,
    Rainbow = 7,
    Halloween = 8,
    summer = 9,
}

public enum eventName
{
    updateTaskLevel = 0,
    updateBonusLevel = 1,
    updateCurrency = 2,
    refreshShopProduct = 3,
    updateBattlePassBonusPage = 4,
    checkRedPointForFullServiceBonus = 5,
    checkRedPointForBonus = 6,
    checkRedPointForTask = 7,
    checkRedPointForShop = 8,
    checkRedPointForTaskPage = 9,
    updateBuyBattlePassWindows = 10,
}
