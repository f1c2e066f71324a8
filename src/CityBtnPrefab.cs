/*
 * One city button in the city list. InitBtn reads the unlock status, unlocking prop id and name
 * from the entry's JSON, turns the numeric key into a WeatherType, colours the label by lock state
 * and keeps the entry for later image lookups. A click reports the city name to the stored
 * callback, and the Selected setter keeps the check box in step with the flag.
 */
using LitJson;
using UnityEngine;
using System.Collections;
using System;

public class CityBtnPrefab : MonoBehaviour {

    public UILabel m_pobjLabel;
    public GameObject m_pobjCheckBox;
    public Color m_unlockOutlineColor;
    public Color m_lockOutlineColor;
    public Color m_labelLockColor;
    public Color m_labelUnlockColor;
    public DictionaryEntry urlData;
    public string citykey { get; protected set; }
    public bool isUnlock { get; protected set; }
    public string deBlockTool { get; protected set; }
    public WeatherType weatherType { get; protected set; }
    private bool isSelect;

    public bool Selected
    {
        get { return isSelect; }
        set
        {
            isSelect = value;
            ChangeState(isSelect);
        }
    }
    public string cityname;

    public delegate void OnCityBtnClick(string _name);
    private OnCityBtnClick callback;

    public void InitBtn(bool isSelected, DictionaryEntry data, OnCityBtnClick _callBack)
    {

        // Only status "1" unlocks; any other value or a missing key leaves isUnlock false.
        var jsondata = data.Value as JsonData;
        if (jsondata.Contains("status"))
        {
            if (jsondata["status"] != null)
                isUnlock = jsondata["status"].ToString().Equals("1");
        }
        if (jsondata.Contains("propId"))
        {
            if (jsondata["propId"] != null)
                deBlockTool = jsondata["propId"].ToString();
        }
        // Set through the property so that the check box updates too.
        Selected = isSelected;
        if (isUnlock)
        {
            m_pobjLabel.color = m_labelUnlockColor;
            m_pobjLabel.effectColor = m_unlockOutlineColor;
        }
        else
        {
            m_pobjLabel.color = m_labelLockColor;
            m_pobjLabel.effectColor = m_lockOutlineColor;
        }

        if (jsondata.Contains("name"))
        {
            if (jsondata["name"] != null)
                cityname = jsondata["name"].ToString();
        }
        var key = data.Key.ToString();
        // The key must parse as an integer, since int.Parse throws otherwise; the number is cast
        // straight to WeatherType.
        weatherType = (WeatherType)int.Parse(key);
        m_pobjLabel.text = cityname;
        // "url" is read without a Contains check, so every entry needs it. citykey is the last
        // path segment: "x/y\\z.png" gives "z.png".
        var texKeyArr = (jsondata["url"].ToString().Split('/', '\\'));
        citykey = texKeyArr[texKeyArr.Length - 1];
        if (_callBack != null) callback = _callBack;
        urlData = data;
    }
    private void OnClickBtn()
    {
        if (callback != null)
            callback(cityname);
    }


    private void ChangeState(bool isSelect)
    {
        m_pobjCheckBox.SetActive(isSelect);
    }
}
