/*
 * Keeps a map of blocked users from uid to nickname and stores it in PlayerPrefs under one key per
 * game server. Load fills the map from the stored string. Add, Remove and Clear each rewrite
 * storage through Save. Without a login cache, GS_ID is null and both Load and Save return at
 * once.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// 黑名单
/// </summary>
public class BlackList : Singleton<BlackList>
{
    /// <summary>
    /// Keys are uids and values are nicknames. A uid should not contain '_', because Load splits
    /// each stored entry at its first underscore.
    /// </summary>
    public readonly Dictionary<string, string> black_list = new Dictionary<string, string>();


    private static string GS_ID
    {
        get
        {
            if (!UserPassportData.haveLoginCache())
            {
                return null;
            }
            return UserPassportData.GameServerID;
        }
    }

    /// <summary>
    /// 加载列表
    /// </summary>
    public void Load()
    {
        if (string.IsNullOrEmpty(GS_ID)) return;
        // Any parse error or repeated uid throws, and the empty catch ends loading quietly,
        // keeping the entries read so far.
        try
        {
            // Each entry is a two-digit hex length followed by "uid_nickname". For uid "12" and
            // nickname "Tom", "12_Tom" has length 6 and is stored as "0612_Tom".
            string data = PlayerPrefs.GetString("blacklist_" + GS_ID, "");
            if (string.IsNullOrEmpty(data)) return;
            int pos = 0;
            while (pos < data.Length)
            {
                var length = Convert.ToByte(data.Substring(pos, 2), 16);
                pos += 2;
                var item = data.Substring(pos, length);
                pos += length;
                // Splitting with a count of 2 keeps underscores in the nickname, so "7_a_b" gives
                // uid "7" and nickname "a_b".
                var strs = item.Split(new[] { '_' }, 2);
                if (strs.Length == 2)
                {
                    black_list.Add(strs[0], strs[1]);
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// 保存列表
    /// </summary>
    public void Save()
    {
        if (string.IsNullOrEmpty(GS_ID)) return;
        var sb = new StringBuilder();
        foreach (var item in black_list)
        {
            var key = item.Key + "_" + item.Value;
            sb.Append(key.Length.ToString("X2"));
            sb.Append(key);
        }
        PlayerPrefs.SetString("blacklist_" + GS_ID, sb.ToString());
        PlayerPrefs.Save();
    }

    public void Add(string uid, string nickname)
    {
        // A repeated uid returns before Save, so storage is rewritten only when the map really
        // changes; Remove does the same for an unknown uid.
        if (black_list.ContainsKey(uid)) return;
        black_list.Add(uid, nickname);
        Save();
    }

    public void Remove(string uid)
    {
        if (!black_list.ContainsKey(uid)) return;
        black_list.Remove(uid);
        Save();
    }

    public bool Contains(string uid)
    {
        if (string.IsNullOrEmpty(uid)) return false;
        //自己不会被屏蔽
        if (UserData.Instance.Info != null && UserData.Instance.Info.UID == uid) return false;
        return black_list.ContainsKey(uid);
    }

    public void Clear()
    {
        black_list.Clear();
        Save();
    }
}
