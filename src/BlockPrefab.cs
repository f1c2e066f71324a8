/*
 * Shows one cover card in the lobby card list and carries its unlock data. Init sets the id, loads
 * the cover image and sets the check box. UnInit copies the status, prop id, message and
 * harmonious fields from the card's JSON entry into properties and getValueStruct, dims locked
 * cards, and for the selected card reports the status and data through the callbacks. GirlInit
 * keeps the card's display name. A later click sends the id, the unlock data and the name, in that
 * order, to the three stored callbacks.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using System.Collections;
using System;
using LitJson;

public class BlockPrefab : MonoBehaviour
{
    public string id = "";
    public UITexture m_texMaintexture;
    public GameObject m_objCheckBox;
    public GameObject unlock;
    public string cityname;
    public delegate void CompareSlect(string id);

    public delegate void CompareSlectJson(GetValueStruct unlockData);

    private CompareSlect callback;
    private CompareSlect girlCallback;
    private CompareSlect uCallback;
    private CompareSlectJson unCallback;
    private CompareSlectJson hCallback;
    public string isunlock { get; protected set; }
    private GetValueStruct getValueStruct;
    public string deBlockTool { get; protected set; }
    public string message { get; protected set; }
    public string harmonious { get; protected set; }
    // 封面图片的前缀及地址
    private string image = "img_maxCard_";
    private string path = "Imgs/Cards/Img/";
    public string kanbanname { get; protected set; }

    /// <summary>
    /// The key becomes id and the value is appended to the image prefix, so value 3 gives the path
    /// "Imgs/Cards/Img/img_maxCard_3". Both fields are appended to rather than reset, so each
    /// instance expects a single Init call.
    /// </summary>
    public void Init(DictionaryEntry data, bool isSelect, CompareSlect _callback)
    {
        id = data.Key.ToString();
        image = image + data.Value;
        path += image;

        // Id "10" gets no image load, so the texture already on the prefab stays.
        if (id != "10")
        {
            ResourceSystem.LoadAsync(path,
                (a) => { m_texMaintexture.mainTexture = a as Texture2D; });
        }

        // A null callback keeps any callback stored earlier.
        if (_callback != null) callback = _callback;

        m_objCheckBox.SetActive(isSelect);
    }
    /// <summary>
    /// Each field is copied only when its key exists with a non-null value; otherwise the property
    /// and the matching struct field keep their previous values.
    /// </summary>
    public void UnInit(DictionaryEntry data, bool isSelect, CompareSlectJson _callback, CompareSlect _ucallback,CompareSlectJson _hcallback)
    {
        var jsondata = data.Value as JsonData;
        if (jsondata.Contains("status"))
        {
            if (jsondata["status"] != null)
            {
                isunlock = jsondata["status"].ToString();
                getValueStruct.isunlock = isunlock;
            }
        }

        if (jsondata.Contains("PropId"))
        {
            if (jsondata["PropId"] != null)
            {
                deBlockTool = jsondata["PropId"].ToString();
                getValueStruct.deBlockTool = deBlockTool;
            }
        }

        if (jsondata.Contains("Message"))
        {
            if (jsondata["Message"] != null)
            {
                message = jsondata["Message"].ToString();
                getValueStruct.message = message;
            }
        }

        if (jsondata.Contains("Harmonious"))
        {
            if (jsondata["Harmonious"] != null)
            {
                harmonious = jsondata["Harmonious"].ToString();
                getValueStruct.harmonious = harmonious;
            }

        }
        // Any status other than "1", including a missing one, counts as locked: the lock overlay
        // shows and the cover drops to 70% opacity.
        if (isunlock == "1")
        {
            unlock.gameObject.SetActive(false);
            m_texMaintexture.alpha = 1.0f;
        }
        else
        {
            unlock.gameObject.SetActive(true);
            m_texMaintexture.alpha = 0.7f;
        }
        unCallback = _callback;
        hCallback = _hcallback;
        // Status and data are pushed at once only for the selected card, so the menu's buttons and
        // harmonious setting match the starting selection without a click. _ucallback is stored
        // only when _callback is non-null.
        if (_callback != null)
        {
            uCallback = _ucallback;
            if (isSelect)
            {
                uCallback(isunlock);
                hCallback(getValueStruct);
            }
        }
    }
    public void GirlInit(DictionaryEntry data, bool isSelect, CompareSlect _callback)
    {
        var g = data.Value as JsonData;
        if (g.Contains("Name"))
        {
            if (g["Name"] != null)
                kanbanname = g["Name"].ToString();
        }
        girlCallback = _callback;
    }

    /// <summary>
    /// The menu depends on this order: the id callback updates the selection first, the unlock
    /// callback then sets the labels, and the name callback appends to the role tip text that the
    /// unlock callback may have just written.
    /// </summary>
    private void OnBtnClick()
    {
        if (callback != null)
        {
            callback(id);
            unCallback(getValueStruct);
            girlCallback(kanbanname);
        }
    }
    public void ChangeState(bool Selected)
    {
        m_objCheckBox.SetActive(Selected);
    }
}
