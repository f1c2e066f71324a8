/*
 * Holds the relative server request paths for Devil Trials. Each path is a script name with a do=
 * action. Most actions come in a pair: a bosstower.php path for the old mode and a NewBoss.php
 * path for the new mode. Callers pick one by the isOldDevil flag. The card-group action has only
 * the bosstower.php path.
 */
using UnityEngine;
using LitJson;

public class DevilTrialsUrl
{
    /// <summary>
    /// These are public static fields that are not readonly, so any code can reassign them at
    /// runtime.
    /// </summary>
    public static string DEVILTRIALS_DEFAULT = "bosstower.php?do=Default";
    public static string NEW_DEVILTRIALS_DEFAULT = "NewBoss.php?do=Default";

    public static string DEVILTRIALS_SET_CARD_GROUP = "bosstower.php?do=SetUserCardGroup";

    public static string DEVILTRIALS_GET_GAIN = "bosstower.php?do=GetGain";
    public static string NEW_DEVILTRIALS_GET_GAIN = "NewBoss.php?do=GetGain";

    // BUFF
    public static string DEVILTRIALS_EXCHANGE_GAIN = "bosstower.php?do=ExchangeGian";
    public static string NEW_DEVILTRIALS_EXCHANGE_GAIN = "NewBoss.php?do=ExchangeGian";

    // cd
    public static string DEVILTRIALS_CLEAR_CD = "bosstower.php?do=BuyTime";
    public static string NEW_DEVILTRIALS_CLEAR_CD = "NewBoss.php?do=BuyTime";

    // 商店
    public static string DEVILTRIALS_GET_STORE_INFO = "bosstower.php?do=Store";
    public static string NEW_DEVILTRIALS_GET_STORE_INFO = "NewBoss.php?do=Store";

    public static string DEVILTRIALS_BUY_ITEMS = "bosstower.php?do=BuyGoods";
    public static string NEW_DEVILTRIALS_BUY_ITEMS = "NewBoss.php?do=BuyGoods";

    // 排行
    public static string DEVILTRIALS_GET_RANK = "bosstower.php?do=Rank";
    public static string NEW_DEVILTRIALS_GET_RANK = "NewBoss.php?do=Rank";

    public static string DEVILTRIALS_GET_RANK_AWARD = "bosstower.php?do=RankAward";
    public static string NEW_DEVILTRIALS_GET_RANK_AWARD = "NewBoss.php?do=RankAward";

    public static string DEVILTRIALS_BUY_TRIALSTONE = "bosstower.php?do=BuyTrialStone";
    public static string NEW_DEVILTRIALS_BUY_TRIALSTONE = "NewBoss.php?do=BuyTrialStone";

    public static string DEVILTRIALS_FIGHT = "bosstower.php?do=Fight";

    public static string NEW_DEVILTRIALS_FIGHT = "NewBoss.php?do=Fight";
}
