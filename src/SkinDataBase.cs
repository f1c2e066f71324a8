/*
 * Holds card skins in two lookups: by the combined card-and-skin id, and by card id as a list that
 * starts with a generated default skin. The constructor builds them from the cache. Refresh only
 * stores the server reply and marks it unparsed. The first lookup after that rebuilds both
 * dictionaries and writes the data back to the cache.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Newtonsoft.Json;

// 皮肤数据库
public class SkinDataBase : Singleton<SkinDataBase>
{
    /// <summary>
    /// False after every reply, including failed ones, so the next lookup clears and rebuilds the
    /// dictionaries.
    /// </summary>
    private bool parsed = false;

    private bool m_bLoaded = false;

    public bool IsLoaded
    {
        get { return m_bLoaded; }
    }

    private JsonData m_szSkinDatas = null;
    private const string m_cstrSkinDatasKey = @"AllSkins";
        
    private Dictionary<string, SkinData> m_dictSkinInfos = new Dictionary<string, SkinData>();
    private Dictionary<string, List<SkinData>> m_dictCardSkinInfos = new Dictionary<string, List<SkinData>>();

    private System.Action<GameServer.Response> m_pfunOnUpdated;

    public SkinDataBase()
    {
        if (DataBaseStorage.HasKey(m_cstrSkinDatasKey))
        {
            string strData = DataBaseStorage.GetString(m_cstrSkinDatasKey);
            m_szSkinDatas = JsonMapper.ToObject(strData);

            if (m_szSkinDatas.IsArray && m_szSkinDatas.Count > 0)
            {
                m_bLoaded = true;
                InitCardDatas();
            }
        }
    }

    public void Refresh(System.Action<GameServer.Response> callback)
    {
        m_pfunOnUpdated += callback;
        NetSGetAllSkin();
    }

    /// <summary>
    /// After a failed refresh, m_szSkinDatas is null, so this clears both lookups and leaves them
    /// empty.
    /// </summary>
    private void parse()
    {
        if (this.parsed)
        {
            return;
        }

        m_dictSkinInfos.Clear();
        m_dictCardSkinInfos.Clear();

        InitCardDatas();

        if (m_szSkinDatas != null && m_szSkinDatas.IsArray && m_szSkinDatas.Count > 0)
        {
            DataBaseStorage.SetString(m_cstrSkinDatasKey, m_szSkinDatas.ToJson());
        }

        this.parsed = true;
    }

    // 获取所有皮肤信息
    void NetSGetAllSkin()
    {
        m_bLoaded = false;
        m_szSkinDatas = null;
        GameServer.Instance.Request("cardSkins.php?do=GetAllCardSkins", null, NetRGetAllSkin);
    }

    void NetRGetAllSkin(GameServer.Response ret)
    {
        // Parsing is deferred to the next lookup rather than done here.
        this.parsed = false;

        if (ret.Success)
        {
            m_bLoaded = true;
            m_szSkinDatas = ret.Data;
        }

        if (m_pfunOnUpdated != null)
        {
            System.Action<GameServer.Response> pfunOnUpdated = m_pfunOnUpdated;
            m_pfunOnUpdated = null;
            pfunOnUpdated(ret);
        }
    }
    /// <summary>
    /// The data is an array of arrays, and each inner array holds one card's skins. Before its
    /// first skin, a default with SkinId 0 is added, named after the card and described with a
    /// localized default text. For card 5 with skins 1 and 2, the list is [default, 1, 2], under
    /// keys "50", "51" and "52".
    /// </summary>
    private void InitCardDatas()
    {
        if (m_szSkinDatas == null)
        {
            return;
        }
        
        for (int i = 0; i < m_szSkinDatas.Count; ++i)
        {
            List<SkinData> skinDataList = new List<SkinData>();
            for (int j = 0; j < m_szSkinDatas[i].Count; j++)
            {
                // Each element is converted from LitJson to text and then read back with
                // Newtonsoft, so the attribute names on SkinData apply.
                SkinData skinData = JsonConvert.DeserializeObject<SkinData>(LitJson.JsonMapper.ToJson(m_szSkinDatas[i][j])); ;
                if (skinDataList.Count <= 0) //添加默认的皮肤数据
                {
                    CardData card = CardDataBase.Instance.GetCardForID(skinData.CardId.ToString());

                    // A missing card only logs a message; the default skin then gets an empty
                    // name.
                    if (card == null)
                    {
                        Debug.Log("卡牌表找不到"+skinData.CardId.ToString());
                    }
                    SkinData defaultSkin = new SkinData()
                    {
                        ID = 0,
                        CardId =skinData.CardId,
                        SkinId=0,
                        AddATK=0,
                        AddHP=0,
                        SkinRaity=0,
                        Flicker=0,
                        SkinName=card != null ? card.CardName : "",
                        SkinStory= LanguageSystem.Instance.IDTable.GetUIString("CardSkin_DefaultSkin"),
                    };
                    // Keys join the two ids with no separator, so card 1 skin 23 and card 12 skin
                    // 3 both give "123", and the later entry replaces the earlier one.
                    string defaultKeyId = defaultSkin.CardId.ToString() + defaultSkin.SkinId.ToString();
                    m_dictSkinInfos[defaultKeyId] = defaultSkin;
                    skinDataList.Add(defaultSkin);
                }

                string keyid = skinData.CardId.ToString() + skinData.SkinId.ToString();
                m_dictSkinInfos[keyid] = skinData;
                skinDataList.Add(skinData);
            }

            // Inner arrays with no skins add no entry. The card id comes from the first skin, and
            // a second array for the same card makes Add throw.
            if (skinDataList.Count > 0)
            {
                string cardid = skinDataList[0].CardId.ToString();
                m_dictCardSkinInfos.Add(cardid, skinDataList);
            }
        }

        Debug.Log("====>" + m_dictCardSkinInfos?.ToString());
    }

    public List<SkinData> GetSkinDatasForCardID(string cardid)
    {
        // Both getters rebuild on demand, so they reflect the latest reply.
        parse();
        if (cardid == null)
        {
            return null;
        }
        if (m_dictCardSkinInfos.ContainsKey(cardid))
        {
            return m_dictCardSkinInfos[cardid];
        }
        return null;
    }

    public SkinData GetSkinForID(string keyid)
    {
        parse();
        if (keyid == null)
        {
            return null;
        }
        if (m_dictSkinInfos.ContainsKey(keyid))
        {
            return m_dictSkinInfos[keyid];
        }
        return null;
    }
}
