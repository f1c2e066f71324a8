/*
 * Builds the city list for the main interface background and shows the chosen city's picture.
 * Start picks the failure label for the current language and requests menu data, and Update polls
 * until the city data exists. Enter then spawns a CityBtnPrefab per entry and settles the starting
 * selection. Clicks go to ChangeSelect, which refreshes the picture and the lock labels.
 * ShowTexture uses NewMenuData's texture cache before downloading, and OnClickSave stores the
 * chosen WeatherType only when that city is unlocked. currentKey, currentType and currentData
 * carry the selection between these steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using LitJson;

public class MenuCitySetting : MonoBehaviour
{

    public UITexture m_texShowImage;
    public UIGrid m_objUIGrid;
    public GameObject m_cityBtnPrefab;
    private List<CityBtnPrefab> citys = new List<CityBtnPrefab>();
    private string currentSelect = "";
    private string currentKey = "";

    public GameObject m_messageLabel;
    public GameObject m_FailedLabel_zh;
    public GameObject m_FailedLabel_en;
    private bool ifInit;
    private WeatherType currentType;
    private DictionaryEntry currentData;
    GameObject m_FailedLabel;

    void Start()
    {
        m_FailedLabel_zh.SetActive(false);
        m_FailedLabel_en.SetActive(false);
        // Any language other than "en" uses the zh label.
        if(LanguageSystem.Instance.lang == "en")
        {
            m_FailedLabel = m_FailedLabel_en;
        }
        else
        {
            m_FailedLabel = m_FailedLabel_zh;
        }

        m_messageLabel.SetActive(true);
        ifInit = false;
        NewMenuData.Instance.GetData(transform.parent.gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        if (!ifInit && NewMenuData.Instance.m_cityJsonData != null)
        {
            ifInit = true;
            Enter(NewMenuData.Instance.m_cityJsonData);
        }

    }

    private void Enter(JsonData data)
    {
        if (m_cityBtnPrefab == null) return;

        // The first guess is the city whose name matches "BidZhu". A key saved in PlayerPrefs
        // under the per-account name then overrides it.
        if (NewMenuData.Instance.m_kanbanData.Contains("BidZhu"))
            currentSelect = NewMenuData.Instance.m_kanbanData["BidZhu"].ToString();
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString(NewMenuData.Instance._playerPrefasName)))
        {
            currentKey = PlayerPrefs.GetString(NewMenuData.Instance._playerPrefasName);
            currentType = (WeatherType)int.Parse(currentKey);
        }

        foreach (DictionaryEntry item in (IDictionary)data)
        {
            var go = Instantiate(m_cityBtnPrefab);
            go.transform.SetParent(m_objUIGrid.transform);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            citys.Add(go.GetComponent<CityBtnPrefab>());
            // Each entry is matched by name; "name" is read without a Contains check, so every
            // entry needs it.
            var isSelect = (item.Value as JsonData)["name"].ToString().Equals(currentSelect);
            currentData = isSelect ? item : currentData;
            // A name match sets currentKey only when nothing was saved, so a saved key wins.
            if (string.IsNullOrEmpty(currentKey) && isSelect)
            {
                currentKey = currentData.Key.ToString();
                currentType = (WeatherType)int.Parse(currentKey);
            }

            go.GetComponent<CityBtnPrefab>().InitBtn(isSelect, item, ChangeSelect);
        }
        m_objUIGrid.Reposition();

        // The selection is settled by WeatherType: each button whose type equals currentType is
        // checked, and currentSelect and currentData move to it. With saved key 2, the button
        // built from key "2" ends up selected even if "BidZhu" named another city.
        if (!string.IsNullOrEmpty(currentKey))
        {
            for (int i = 0; i < citys.Count; i++)
            {
                currentSelect = (citys[i].weatherType.Equals(currentType)) ? citys[i].cityname : currentSelect;
                currentData = (citys[i].weatherType.Equals(currentType)) ? citys[i].urlData : currentData;
                citys[i].Selected = citys[i].weatherType.Equals(currentType);
            }
        }
        // currentKey is passed as the cache name, and ShowTexture uses it as-is when it is
        // non-empty.
        ShowTexture(currentKey);

    }

    /// <summary>
    /// With an empty name, the cache key becomes the last segment of the url ("a/b/c.jpg" gives
    /// "c.jpg") and currentKey is reset from currentData's key. ChangeSelect relies on this to
    /// update currentKey before a save. A cache miss starts a download whose result arrives in
    /// OnAckGetPic.
    /// </summary>
    private void ShowTexture(string currentName = "")
    {
        JsonData jsondata = (currentData.Value as JsonData);
        if (string.IsNullOrEmpty(currentName))
        {
            var texKeyArr = jsondata["url"].ToString().Split('/', '\\');
            currentName = texKeyArr[texKeyArr.Length - 1];
            currentKey = currentData.Key.ToString();
        }
        if (NewMenuData.Instance.ExsitTexture(currentName))
        {
            m_texShowImage.mainTexture = NewMenuData.Instance.m_objTextureWeather[currentName];
        }
        else
        {
            WebRequest.GetUrl(jsondata["url"].ToString(), OnAckGetPic);
        }
    }

    private void OnAckGetPic(UnityEngine.Networking.UnityWebRequest www)
    {
        // On error nothing is cached and the picture stays as it was.
        if (!string.IsNullOrEmpty(www.error))
        {
            DebugLog.Log(www.error);
            return;
        }
        Texture2D tex = (www.downloadHandler as UnityEngine.Networking.DownloadHandlerTexture).texture;
        if (tex != null)
        {
            // Cached under the last segment of the request url, split the same way ShowTexture
            // splits.
            var texKeyArr = www.url.Split('/', '\\');
            var texKey = texKeyArr[texKeyArr.Length - 1];
            NewMenuData.Instance.AddTexture(texKey, tex);
            // The download can finish after the image widget is destroyed; this check skips the
            // assignment in that case.
            if (m_texShowImage != null)
            {
                m_texShowImage.mainTexture = tex;
            }
        }
    }

    private void ChangeSelect(string _name)
    {
        bool unlock = false;
        string DeBlockTool = "";
        // If several buttons share the name, the last one supplies the data; every button's check
        // box follows the name.
        for (int i = 0; i < citys.Count; i++)
        {
            if (citys[i].cityname.Equals(_name))
            {
                currentSelect = _name;
                currentData = citys[i].urlData;
                unlock = citys[i].isUnlock;
                DeBlockTool = citys[i].deBlockTool;
            }
            citys[i].Selected = citys[i].cityname.Equals(_name);
        }
        ShowTexture("");
        if (!unlock)
        {
            // A locked city without a prop id returns here, leaving both labels as they were.
            if(string.IsNullOrEmpty(DeBlockTool)) return;
            var texture = m_FailedLabel.GetComponentInChildren<UITexture>();
            Common.LoadPropImg(DeBlockTool, texture);
        }
        // An unlocked city shows the message label; a locked one shows the failure label with the
        // prop image.
        m_FailedLabel.SetActive(!unlock);
        m_messageLabel.SetActive(unlock);
    }

    private void OnClickSave()
    {
        if (!string.IsNullOrEmpty(currentKey))
        {
            // Only the first button with the current type is used. If none matches, unlock stays
            // false and the failure box shows.
            currentType = (WeatherType)int.Parse(currentKey);
            bool unlock = false;
            string _PropId = "";
            WeatherType _type = WeatherType.None;
            for (int i = 0; i < citys.Count; i++)
            {
                if (citys[i].weatherType.Equals(currentType))
                {
                    unlock = citys[i].isUnlock;
                    _type = citys[i].weatherType;
                    _PropId = citys[i].deBlockTool;
                    break;
                }
            }
            if (unlock)
            {
                string _BgId = _PropId;
                // The city's prop id is what the main interface receives as the background id.
                MainInterface.Instace.MaininterFaceBG(_BgId);
                // Setting this property writes the type to PlayerPrefs, which Enter reads on the
                // next visit.
                NewMenuData.Instance.m_mainInterfaceWeather = _type;
                Debug.LogWarning("_type" + _type);
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
                {
                    layer.GetComponent<AlphaBox>().Init("ui_MenuSaveSuccess", "dialog_sclose");
                });
            }
            else
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
                {
                    layer.GetComponent<AlphaBox>().Init("ui_MenuSaveFailed", "dialog_sclose");
                });
            }
        }

    }
    
}
