/*
 * Keeps the player's prayer state as a singleton and syncs with the server the default choice of
 * which rarities and types get decomposed. UserDefaultDecompose fetches the saved choice into
 * UserDefaultData and EmptyRarity. SelectArray builds a rarity-to-types JSON map from
 * selectTypeData and posts it; on success the callback receives 1 and the choice is fetched again.
 * RerairtyPoint sets decomposePoint, which IsDefault then adds to totalPoint on each match.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// Shared through Singleton&lt;PrayData&gt;, so fields set by one screen are seen by every other.
/// </summary>
public class PrayData : Singleton<PrayData>
{
    /// <summary>
    /// Stored by SelectArray and invoked later by OnUserRevise, so only the most recent caller's
    /// callback is used.
    /// </summary>
    private System.Action<int> Callback;
    public JsonData PrayAllData;
    public JsonData UserDefaultData;
    public int PrayType;
    public int PoolPriority;
    public bool isConsume;
    public string EmptyRarity;
    public int decomposePoint;
    public int totalPoint;
    public enum RairtyId
    {
        ur = 1000,
        ssr = 200,
        sr = 50,
        r = 20,
        n = 5
    }

    //积分
    public int Points
    {
        // PrayAllData must already hold a numeric "Points" value, or int.Parse throws.
        get { return int.Parse(PrayAllData["Points"].ToString()); }
    }

    public string InoriStone
    {
        get { return PrayAllData["InoriStone"].ToString(); }
    }

    public string Contentjson;

    public JsonData selectTypeData = new JsonData();
    public void UserDefaultDecompose()
    {
        GameServer.Instance.Request("Inori.php?do=GetUserRarityAvailable", null, OnUserAcquiescence);
    }

    void OnUserAcquiescence(GameServer.Response res)
    {
        if (!res.Success) return;

        // Replaces both fields together; on a failed response they keep their earlier values.
        UserDefaultData = res.Data["userRarityAvailable"];
        EmptyRarity = res.Data["userEmptyRarity"].ToString();
    }

    public bool IsDefault(string rairtyId, string type, int id)
    {
        // Also returns false before any response has arrived, since UserDefaultData starts null
        // and Count would otherwise throw.
        if (UserDefaultData == null || UserDefaultData.Count == 0) return false;

        // Each key is a rarity id and each value is a JSON array of the types chosen for that
        // rarity.
        foreach (DictionaryEntry item in (IDictionary)UserDefaultData)
        {
            JsonData valueClassInfos = item.Value as JsonData;
            for (int i = 0; i < valueClassInfos.Count; i++)
            {
                //当前稀有度 有可选择的职业 分解积分增加
                if (item.Key.ToString() == rairtyId && valueClassInfos[i].ToString() == type)
                {
                    // Adds whatever decomposePoint RerairtyPoint last set, so RerairtyPoint must
                    // run before each check to credit the right rarity.
                    totalPoint += decomposePoint;
                    return true;
                }
            }

        }
        return false;
    }

    //稀有度
    public void RerairtyPoint(string rairtyId)
    {
        // Ids "1" to "5" give the RairtyId values ur to n; any other string leaves decomposePoint
        // at its previous value.
        switch (rairtyId)
        {
            case "1":
                decomposePoint = 1000;
                break;
            case "2":
                decomposePoint = 200;
                break;
            case "3":
                decomposePoint = 50;
                break;
            case "4":
                decomposePoint = 20;
                break;
            case "5":
                decomposePoint = 5;
                break;
        }
    }

    //选择内容为“无”
    public bool IsSelectNone(JsonData data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            // An entry counts as unselected only when its text is "null".
            if (data[i].ToString() != "null")
                return false;
        }
        return true;
    }

    //所有稀有度不选择
    public bool IsSelectRaritySatisfy(JsonData data)
    {

        for (int i = 0; i < data.Count - 6; i++)
        {
            if (data[i].ToString() != "null")
                return false;
        }
        return true;
    }

    //所有职业/装备不选择
    public bool IsSelectTypeSatisfy(JsonData data)
    {
        for (int i = 5; i < data.Count; i++)
        {
            if (data[i].ToString() != "null")
                return false;
        }
        return true;
    }

    //数组转json
    Dictionary<string, List<string>> selectDic = new Dictionary<string, List<string>>();
    public void SelectArray(bool SelectNone, System.Action<int> _callBack)
    {
        Callback = _callBack;
        selectDic.Clear();
        List<string> a = new List<string>();
        // Indices from 5 up hold type choices; indices 0 to 4 hold rarity choices.
        for (int i = 5; i < selectTypeData.Count; i++)
        {
            if (selectTypeData[i].ToString() != "null")
                a.Add(selectTypeData[i].ToString());
        }
        for (int i = 0; i < selectTypeData.Count; i++)
        {
            if (i < 5 && selectTypeData[i].ToString() != "null")
                selectDic.Add(selectTypeData[i].ToString(), a);
        }
        // With no type chosen, the map is sent as empty even if rarities were chosen.
        if (a.Count == 0)
        {
            Contentjson = "{}";
        }
        else
        {
            Contentjson = JsonMapper.ToJson(selectDic);
        }
        if (Contentjson == "{}" && !SelectNone)
        {
            // Reports 0 and sends nothing when the choice is empty and the player did not ask for
            // "none".
            Callback?.Invoke(0);
            return;
        }
        UnityEngine.Debug.LogWarning("Contentjson" + Contentjson);
        WWWForm form = new WWWForm();
        form.AddField("UserRarity", Contentjson);
        if (SelectNone)
        {
            form.AddField("EmptyRarity", "1");
        }
        else
        {
            form.AddField("EmptyRarity", "0");
        }

        GameServer.Instance.Request("Inori.php?do=SetUserRarityAvailable", form, OnUserRevise);
    }

    void OnUserRevise(GameServer.Response res)
    {
        // On failure the callback is never invoked.
        if (!res.Success) return;
        UnityEngine.Debug.LogWarning("Success");
        Callback?.Invoke(1);
        GameServer.Instance.Request("Inori.php?do=GetUserRarityAvailable", null, OnUserAcquiescence);
    }
}
