/*
 * Shared store for menu data. One request fills the kanban, city, card and unlock JSON that the
 * menu screens poll for. It keeps a cache of downloaded weather textures by file name. It also
 * reads and writes the chosen main interface WeatherType in PlayerPrefs, under a key built from
 * the server ID and display name.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class NewMenuData
{

    public Dictionary<string, Texture2D> m_objTextureWeather = new Dictionary<string, Texture2D>();
    private static NewMenuData _newMenuData = null;
    /// <summary>
    /// The key is made per server and display name, so each account keeps its own choice.
    /// </summary>
    public string _playerPrefasName = UserPassportData.GameServerID + UserPassportData.UserDisplayName + "NewMenu_KanbanKey";
    private GameObject _go;
    private WeatherType _type;
    public static NewMenuData Instance
    {
        // Lazily creates a single shared instance on first access.
        get
        {
            if (_newMenuData == null)
            {
                new GameObject("WeatherSever");
                _newMenuData = new NewMenuData();
            }
            return _newMenuData;
        }
    }

    public WeatherType m_mainInterfaceWeather
    {
        get
        {
            // The key is rebuilt on every access, so it follows the current server and user
            // values.
            _playerPrefasName = UserPassportData.GameServerID + UserPassportData.UserDisplayName + "NewMenu_KanbanKey";
            if (string.IsNullOrEmpty(PlayerPrefs.GetString(_playerPrefasName)))
            {
                // With nothing saved, BackGround_1 is the default.
                _type = WeatherType.BackGround_1;
            }
            else
            {
                _type = (WeatherType)int.Parse(PlayerPrefs.GetString(_playerPrefasName));
            }
            return _type;
        }
        set
        {
            _playerPrefasName = UserPassportData.GameServerID + UserPassportData.UserDisplayName + "NewMenu_KanbanKey";
            // Writes only when the value differs from the cached _type, which the getter
            // refreshes.
            if (_type != value)
            {
                _type = value;
                PlayerPrefs.SetString(_playerPrefasName, ((int)value).ToString() ?? "");
            }
        }
    }
    public JsonData m_kanbanData;
    public JsonData m_cityJsonData;
    public JsonData m_blockJsonData;
    public JsonData m_kanbanUnlock;
    /// <summary>
    /// Each call sends a new request, and the results land in OnGetData.
    /// </summary>
    public void GetData(GameObject obj)
    {
        _go = obj;
        GameServer.Instance.Request("kanban.php?", null, OnGetData);
    }

    private void OnGetData(GameServer.Response res)
    {
        // A failed response leaves every field unchanged, so screens polling for city data keep
        // waiting.
        if (!res.Success) return;

        m_kanbanData = res.Data;
        // Each sub-object is copied only when present and non-null.
        if (m_kanbanData.Contains("zhucheng"))
            if (m_kanbanData["zhucheng"] != null)
                m_cityJsonData = m_kanbanData["zhucheng"];

        if (m_kanbanData.Contains("kanbanPic"))
            if (m_kanbanData["kanbanPic"] != null)
                m_blockJsonData = m_kanbanData["kanbanPic"];

        if (m_kanbanData.Contains("kanbanClear"))
            if (m_kanbanData["kanbanClear"] != null)
                m_kanbanUnlock = m_kanbanData["kanbanClear"];
    }

    public void AddTexture(string fileName, Texture2D tex2D)
    {
        // The first texture stored for a name is kept; later ones are ignored.
        if (!m_objTextureWeather.ContainsKey(fileName))
        {
            m_objTextureWeather.Add(fileName, tex2D);
        }
    }

    public bool ExsitTexture(string fileName)
    {
        return m_objTextureWeather.ContainsKey(fileName);
    }
}
