/*
 * Lets the player choose how many of a prop to consume. For that count it previews the experience
 * gained, at price times 1000 per prop, along with the progress bar and level gain, and then sends
 * a consume request. Init sets the starting count, icon and stock and asks the server for the
 * level-to-experience table, which OnUserExpInfo stores for Exp and Level. The add and subtract
 * buttons change the count and move the slider, a drag derives the count from the slider, and
 * OnSliderChange rebuilds the preview. Prop 100000 uses the slider from zero; any other prop is
 * fixed at one and asks for confirmation first.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using LitJson;
using Random = UnityEngine.Random;

public class PropConsumeMultiBox : UIMessageBox
{
    public UILabel m_labLevel;
    public UITexture m_texProp;
    public UISprite m_sprAddBtn;
    public UISprite m_sprSubtractBtn;
    public UILabel m_labStock;
    public UILabel m_labUseNum;
    public UILabel m_labGainExp;
    public UILabel m_labAddLevel;
    public UILabel m_LabProcessNow;
    public UILabel m_LabProcessMax;
    public SimpleProcessBar mProcessBar;
    public GameObject showObj;
    public GameObject SingleUseObj;
    public GameObject[] BtnStatus;
    public UISlider m_ExchangeSlider;
    public GameObject m_useNum;
    /// <summary>
    /// The number of props to consume. The add and subtract buttons keep it between 0 and the
    /// stock, and after a drag it is derived from the slider.
    /// </summary>
    private int usenum;
    private long addExp;
    private string stock;
    private long processNow;
    private long processMax;
    private int propId;
    /// <summary>
    /// The buttons set this just before they move the slider, so OnSliderChange keeps the count
    /// they chose instead of recomputing it from the slider position; OnSliderChange clears it
    /// afterwards.
    /// </summary>
    private bool isBtn;
    private WarehouseItem.Refresh refresh;
    private float process;
    private long curAddExp;
    private int addLevel;
    /// <summary>
    /// Maps each level to its experience value, filled from the server reply. Until that reply
    /// arrives the table is empty, so Exp returns 0.
    /// </summary>
    private Dictionary<int, long> UserExpData = new Dictionary<int, long>();

    public void Init(JsonData data,string _stock,WarehouseItem.Refresh _refresh = null)
    {
        refresh = _refresh;
        stock = _stock;
        string tmpUrl = "Imgs/props/ICON" + data["PropId"].ToString();
        // Prop 100000 is the only one adjustable by slider and starts at zero; every other prop is
        // fixed at a count of one with the slider hidden.
        if (data["PropId"].ToString() != "100000")
        {
            m_labUseNum.text = "1";
            usenum = 1;
            SingleUseObj.SetActive(false);
            m_ExchangeSlider.gameObject.SetActive(false);
            m_useNum.transform.localPosition = new Vector3(-200f, -93f, -117.952f);
            m_labUseNum.transform.localPosition = new Vector3(200f, -93f, -117.952f);
            isBtn = true;
        }
        else
        {
            m_labUseNum.text = "0";
            SingleUseObj.SetActive(true);
        }
        propId = int.Parse(data["PropId"].ToString());
        // A price of 5, for example, gives 5000 experience per prop used.
        addExp = long.Parse(data["Price"].ToString()) * 1000;
        if (usenum > 0)
        {
            BtnStatus[1].SetActive(false);
            BtnStatus[0].SetActive(true);
        }
        m_LabProcessMax.text = UserData.Instance.Info.NextExp.ToString();
        m_labLevel.text = "Lv." + UserData.Instance.Info.Level.ToString();
        processMax = UserData.Instance.Info.NextExp;
        m_labGainExp.gameObject.SetActive(false);
        ResourceSystem.LoadAsync(tmpUrl, (UnityEngine.Object asset) =>
        {
            m_texProp.mainTexture = asset as Texture;
        });
        m_labStock.text = LanguageSystem.Instance.IDTable.GetUIString("ExchangeStore_Available")+" "+_stock;
        m_sprSubtractBtn.alpha = 0.3f;
        GameServer.Instance.Request("prop.php?do=GetUserExpInfo", null, OnUserExpInfo);
        m_ExchangeSlider.sliderValue = 0;
        isBtn = false;
        // With no stock, or at level 220 or above, the slider's collider is turned off, blocking
        // drags. int.Parse throws if the stock text is not a number.
        if (int.Parse(stock) <= 0|| UserData.Instance.Info.Level >= 220)
        {
            m_ExchangeSlider.GetComponent<BoxCollider>().enabled = false ;
        }
    }

    void OnUserExpInfo(GameServer.Response res)
    {
        if (!res.Success)
            return;
        // Cleared first so a second reply replaces the table; a level repeated within one reply
        // makes Add throw.
        UserExpData.Clear();
        for (int i = 0; i < res.Data["LevelInfo"].Count; i++)
        {
            long _exp = long.Parse(res.Data["LevelInfo"][i]["Exp"].ToString());
            int _level = int.Parse(res.Data["LevelInfo"][i]["Level"].ToString());
            UserExpData.Add(_level, _exp);
        }
    }

    /// <summary>
    /// Returns the experience listed for the given level, or 0 when the table has no such level.
    /// </summary>
    public long Exp(int level)
    {
        long LvExp = 0;

        foreach (var TmpExp in UserExpData)
        {
            if (level == TmpExp.Key)
            {
                LvExp = long.Parse(TmpExp.Value.ToString());
            }
        }
        return LvExp;
    }

    /// <summary>
    /// Returns the key of the last entry, in enumeration order, whose experience is at most exp.
    /// With entries 1:0, 2:100, 3:300 and exp 150, the loop picks 1, then 2, and returns 2. The
    /// result is kept in addLevel, so when nothing matches, the previous result comes back.
    /// </summary>
    public int Level(long exp)
    {
        foreach (var TmpLevel in UserExpData)
        {
            if (exp >= TmpLevel.Value)
            {
                addLevel = int.Parse(TmpLevel.Key.ToString());
            }
        }
        return addLevel;
    }
    public void OnClickAddNum()
    {
        if (usenum >= int.Parse(stock))
            return;
        // Blocks increments once the player's level reaches the number of table entries, or once
        // the previewed experience reaches the experience listed for that entry count as a level.
        // processNow here is the value from the last OnSliderChange.
        if (UserData.Instance.Info.Level >= UserExpData.Count || processNow >= Exp(UserExpData.Count))
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Medium, (box) =>
            {
                box.GetComponent<AlphaBox>().Init("Prop_LevelTips", "dialog_sclose");
            });
        }
        else
        {
            usenum = usenum + 1;
            isBtn = true;
            // With a stock of 4 and the count raised to 3, the slider moves to 0.75. isBtn tells
            // OnSliderChange to keep 3 rather than derive a count from the slider position.
            m_ExchangeSlider.sliderValue = usenum / float.Parse(stock);
        }
    }
    

    /// <summary>
    /// Does nothing when usenum is already zero, so usenum never goes below zero.
    /// </summary>
    public void OnClickSubtractNum()
    {
        if (usenum <= 0)
            return;
        usenum = usenum - 1;
        isBtn = true;
        m_ExchangeSlider.sliderValue = usenum / float.Parse(stock);
    }

    void OnClickRight()
    {
        // Any prop other than 100000 first opens a confirmation box, and only its right button,
        // which reports 2, sends the consume request. Prop 100000 is consumed at once with the
        // chosen count.
        if (propId != 100000)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Medium, (layer) =>
             {
                 string _content = LanguageSystem.Instance.IDTable.GetUIString("Prop_Tips");
                 string _btnLfft = LanguageSystem.Instance.IDTable.GetUIString("agree");
                 string _btnRight = LanguageSystem.Instance.IDTable.GetUIString("Use");
                 PropConsumeBox propConsumeBox = layer.gameObject.GetComponent<PropConsumeBox>();
                 // The label is moved before Init, and Init may move it again for an instance
                 // named PropConsumeBoxPrefab.
                 propConsumeBox.m_labContent.transform.localPosition = new Vector3(-200, propConsumeBox.m_labContent.transform.localPosition.y, -5);
                 propConsumeBox.Init(_content, "", false, _btnLfft, _btnRight, (ret) =>
                {
                    if (ret == 2)
                    {
                        WWWForm form = new WWWForm();
                        form.AddField("PropIdConsume", propId);
                        form.AddField("PropNumConsume", usenum);
                        GameServer.Instance.Request("prop.php?do=ConsumeUserPropByType", form, OnPropUsed);
                    }
                });
             }
            );
        }
        else
        {
            WWWForm form = new WWWForm();
            form.AddField("PropIdConsume", propId);
            form.AddField("PropNumConsume", usenum);
            GameServer.Instance.Request("prop.php?do=ConsumeUserPropByType", form, OnPropUsed);
        }

    }

    /// <summary>
    /// On a failed reply the box stays open and nothing changes. On success it shows a notice,
    /// calls the warehouse refresh, reloads user data and confirms itself.
    /// </summary>
    private void OnPropUsed(GameServer.Response obj)
    {
        if (!obj.Success)
            return;
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Medium, (box) =>
        {
            box.GetComponent<AlphaBox>().Init("Prop_UseSuccess", "dialog_sclose");
        });

        if (refresh != null)
        {
            refresh(1);
        }

        UserData.Instance.RequestUserInfo();

        Confirm();
    }

    void OnClickLeft()
    {
        Confirm();
    }

    void OnClickClose()
    {
        Confirm();
    }
    
    public void OnSliderChange()
    {
        // A drag sets the count to the ceiling of stock times slider value: a stock of 4 at 0.3
        // gives 1.2, which rounds up to 2.
        if (!isBtn)
            usenum = (int)Math.Ceiling(int.Parse(stock) * m_ExchangeSlider.sliderValue);
        m_labStock.text = LanguageSystem.Instance.IDTable.GetUIString("ExchangeStore_Available") +" "+ (int.Parse(stock) - usenum).ToString();
        // With 5000 experience per prop, a count of 3 and 2000 current experience, the preview is
        // 17000 and the gain label reads "+ 15000".
        processNow = addExp * usenum + UserData.Instance.Info.Exp;
        curAddExp = addExp * usenum;
        m_labGainExp.text = "+ " + curAddExp.ToString();
        // The level gain is the level that the previewed experience reaches in the table, minus
        // the current level.
        m_labAddLevel.text = "+ " + (Level(processNow) - UserData.Instance.Info.Level).ToString();
        m_LabProcessNow.text = processNow.ToString();
        m_labUseNum.text = usenum.ToString();
        process = (float)processNow / processMax;
        // Once the preview reaches the next-level threshold, the bar is capped at full, except at
        // level 200; only then is the level-gain label shown.
        if (processNow >= processMax && UserData.Instance.Info.Level != 200)
        {
            mProcessBar.SetProcess(1);
            m_labAddLevel.gameObject.SetActive(true);
        }
        else
        {
            mProcessBar.SetProcess(process);
            m_labAddLevel.gameObject.SetActive(false);
        }
        // BtnStatus[0] shows when something will be consumed and BtnStatus[1] when the count is
        // zero; at zero the subtract button is also dimmed.
        if (usenum > 0)
        {
            m_labGainExp.gameObject.SetActive(true);
            m_sprSubtractBtn.alpha = 1;
            BtnStatus[1].SetActive(false);
            BtnStatus[0].SetActive(true);
        }
        else
        {
            m_labGainExp.gameObject.SetActive(false);
            m_sprSubtractBtn.alpha = 0.3f;
            BtnStatus[1].SetActive(true);
            BtnStatus[0].SetActive(false);
        }
        // Reset so that the next change that doesn't come from a button derives the count from the
        // slider again.
        isBtn = false;
    }
}
