/*
 * Keeps skill keywords, each with a title and description, keyed by the property names of a JSON
 * object. That object is loaded from the local cache at construction or fetched by Refresh. Init
 * rebuilds the dictionary and is the only place that sets isLoaded true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class SkillKeywordDatabase : Singleton<SkillKeywordDatabase>
{
    public class Keyword
    {
        public string key;
        public string title;
        public string desc;
    }

    protected const string KeywordDatabaseKey = @"\Keywords";
    public bool isLoaded { get; protected set; }
    /// <summary>
    /// On a failed refresh this keeps its previous entries, even though isLoaded is false.
    /// </summary>
    protected Dictionary<string, Keyword> dictKeywords = new Dictionary<string, Keyword>();
    protected JsonData jsonKeywords;

    public SkillKeywordDatabase()
    {
        if (!DataBaseStorage.HasKey(KeywordDatabaseKey))
        {
            return;
        }
        string strData = DataBaseStorage.GetString(KeywordDatabaseKey);
        this.jsonKeywords = JsonMapper.ToObject(strData);
        // A cached value counts only if it is a non-empty object; otherwise nothing is loaded.
        if (this.jsonKeywords.IsObject && this.jsonKeywords.Count > 0)
        {
            Init();
        }
    }

    public void Refresh(System.Action<GameServer.Response> callback)
    {
        this.isLoaded = false;
        this.jsonKeywords = null;

        // Unlike the other catalogues, this one does not queue callbacks: each call's callback
        // gets its own reply.
        GameServer.Instance.RequestNoFilter("skillkey.php?do=Default", null, (GameServer.Response ret) =>
        {
            if (!ret.Success)
            {
                callback(ret);
                return;
            }

            this.jsonKeywords = ret.Data;
            if (this.jsonKeywords.IsObject)
            {
                Init();
            }
            else
            {
                // A non-object reply empties the keywords, leaves isLoaded false, and is still
                // written to the cache below.
                this.dictKeywords.Clear();
            }

            DataBaseStorage.SetString(KeywordDatabaseKey, this.jsonKeywords.ToJson());

            callback(ret);
        });
    }

    protected void Init()
    {
        this.dictKeywords.Clear();
        // Each entry's value needs "key", which becomes the title, and "des", which becomes the
        // description.
        foreach (DictionaryEntry item in this.jsonKeywords as IDictionary)
        {
            var keyword = new Keyword();
            keyword.key = item.Key as string;
            var value = item.Value as JsonData;
            keyword.title = value["key"].ToString();
            keyword.desc = value["des"].ToString();
            this.dictKeywords.Add(keyword.key, keyword);
        }
        this.isLoaded = true;
    }

    public Keyword GetKeyword(string key)
    {
        Keyword keyword = null;
        // A null key makes TryGetValue throw ArgumentNullException.
        if (this.dictKeywords.TryGetValue(key, out keyword))
        {
            return keyword;
        }
        return null;
    }
}
