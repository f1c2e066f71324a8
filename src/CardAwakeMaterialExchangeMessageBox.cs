/*
 * Message box for turning other props into one awakening material. InitMessageBox shows the target
 * prop and builds one CardAwakeMaterial row per entry in the server response. OnClickItem changes
 * the source row and resets the amount, and RefreshMessageBox shows its ratio and enables or grays
 * the controls. The slider and the add and subtract buttons keep _exchangeNum and sliderValue in
 * step between 0 and _sliderMax. After confirmation, buying sends ChangePropById, adjusts both
 * prop counts locally and redraws the AwakePage panel.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using LitJson;

public class CardAwakeMaterialExchangeMessageBox : UIMessageBox 
{
    private int                 _exchangeNum;
    private int                 _shopId;
    public UISprite         m_sprSubtractBtn;
    public UISprite         m_sprAddBtn;
    public UILabel          m_labGoodsName;
    public UILabel          m_labExchangeRatio;
    public UILabel          m_labExchangeNum;
    public UISlider         m_ExchangeSlider;
    public GameObject[]     BtnStatus;
    public CommonReward     m_awardItem;
    public UIGrid           m_grid;
    public CardAwakeMaterial      m_itemPrefab;
    public List<CardAwakeMaterial> m_itemList;

    /// <summary>
    /// Largest number of exchanges for the selected row; SetNormal or SetGray replaces this
    /// starting value.
    /// </summary>
    private int             _sliderMax = 120;
    private int             _shopPrice = 100;
    private JsonData        m_item;
    /// <summary>
    /// Last slider value handled here, used to tell slider drags from values set by the buttons.
    /// </summary>
    private float           sliderValue;
    /// <summary>
    /// Index of the selected row; rows are named by index so OnClickItem can parse it.
    /// </summary>
    private int             m_curSelect;

    public void InitMessageBox(JsonData _item, GameServer.Response res)
    {
        JsonData itemOverride = new JsonData();
        itemOverride["AwardType"] = _item["Type"];
        itemOverride["AwardValue"] = _item["PropId"];
        if (CardGrowthWindow.m_strengAndWashData.UserProp.ContainsKey(itemOverride["AwardValue"].ToString()))
        {
            itemOverride["AwardNum"] = CardGrowthWindow.m_strengAndWashData.UserProp[itemOverride["AwardValue"].ToString()];
        }
        else
            itemOverride["AwardNum"] = 0;
        m_item = itemOverride;
        m_awardItem.Init(m_item, false);
        m_labGoodsName.text = _item["Name"].ToString();

        // With no exchange options the ratio is hidden, no rows are built and RefreshMessageBox is
        // skipped.
        if (res.Data.Count <= 0)
        {
            m_labExchangeRatio.gameObject.SetActive(false);
            return;
        }
            
        var i = 0;
        m_itemList = new List<CardAwakeMaterial>();
        foreach (System.Collections.DictionaryEntry item in (IDictionary)res.Data)
        {
            GameObject itemClone = Instantiate(m_itemPrefab.gameObject);
            itemClone.transform.name = i.ToString();
            itemClone.transform.parent = m_grid.transform;
            itemClone.transform.localScale = Vector3.one;
            itemClone.transform.localPosition = Vector3.zero;
            CardAwakeMaterial script = itemClone.transform.GetComponent<CardAwakeMaterial>();
            script.InitItem(item);
            m_itemList.Add(script);
            i++;
        }

        // The first row starts selected because m_curSelect starts at 0.
        m_itemList[m_curSelect].SetSelect(true);
        RefreshMessageBox();
    }

    public void OnClickItem(GameObject obj)
    {
        int index = int.Parse(obj.transform.name);
        if (m_curSelect == index) return;

        m_itemList[m_curSelect].SetSelect(false);
        m_itemList[index].SetSelect(true);
        m_curSelect = index;
        // The count is reset because the new source row allows a different maximum.
        _exchangeNum = 0;
        sliderValue = 0;
        RefreshMessageBox();
    }

    public void RefreshMessageBox()
    {
        m_labExchangeRatio.gameObject.SetActive(true);
        m_labExchangeRatio.text = LanguageSystem.Instance.IDTable.GetUIString("CardAwake_ExchangeRatio") + m_itemList[m_curSelect].m_old.ToString() + ":" + m_itemList[m_curSelect].m_new.ToString(); ;
        m_ExchangeSlider.sliderValue = sliderValue;
       
        // Grayed when fewer than m_old are held, so not even one exchange is possible.
        if (m_itemList[m_curSelect].m_num < m_itemList[m_curSelect].m_old)
        {
            SetGray();
        }
        else
        {
            SetNormal();
        }
    }
    public void OnClickClose()
    {
        Cancel();
    }

    private void SetNormal()
    {
        // Integer division: holding 250 at an old amount of 100 allows 2 exchanges.
        _sliderMax = m_itemList[m_curSelect].m_num / m_itemList[m_curSelect].m_old;
        var sprites = m_ExchangeSlider.gameObject.GetComponentsInChildren<UISprite>();
        var textures = m_ExchangeSlider.gameObject.GetComponentsInChildren<UITexture>();
        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i].color = new Color(sprites[i].color.r, sprites[i].color.g, sprites[i].color.b, 1);
        }
        for (int i = 0; i < textures.Length; i++)
        {
            textures[i].color = new Color(1, 1, 1, 1);
        }
        m_labExchangeNum.color = new Color(m_labExchangeNum.color.r, m_labExchangeNum.color.g, m_labExchangeNum.color.b, 1);
        m_sprSubtractBtn.color = new Color(m_sprSubtractBtn.color.r, m_sprSubtractBtn.color.g, m_sprSubtractBtn.color.b, 1);
        m_sprAddBtn.color = new Color(m_sprAddBtn.color.r, m_sprAddBtn.color.g, m_sprAddBtn.color.b, 1);
    }

    private void SetGray()
    {
        _sliderMax = 0;
        var sprites = m_ExchangeSlider.gameObject.GetComponentsInChildren<UISprite>();
        var textures = m_ExchangeSlider.gameObject.GetComponentsInChildren<UITexture>();
        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i].color = new Color(sprites[i].color.r, sprites[i].color.g, sprites[i].color.b, 0.3f);
        }
        for (int i = 0; i < textures.Length; i++)
        {
            textures[i].color = new Color(0.3f, 0.3f, 0.3f, 1);
        }

        m_labExchangeNum.color = new Color(m_labExchangeNum.color.r, m_labExchangeNum.color.g, m_labExchangeNum.color.b, 0.3f);
        m_sprSubtractBtn.color = new Color(m_sprSubtractBtn.color.r, m_sprSubtractBtn.color.g, m_sprSubtractBtn.color.b, 0.3f);
        m_sprAddBtn.color = new Color(m_sprAddBtn.color.r, m_sprAddBtn.color.g, m_sprAddBtn.color.b, 0.3f);
    }

    public void OnSliderChange()
    {
        // While grayed, any slider movement is snapped back to 0.
        if (_sliderMax <= 0 && m_ExchangeSlider.sliderValue != 0)
        {
            m_ExchangeSlider.sliderValue = 0;
            return;
        }
        // The buttons store sliderValue before moving the slider, so when values match, the exact
        // count they set is kept instead of recomputed with rounding.
        if (sliderValue != m_ExchangeSlider.sliderValue)
        {
            // Example: slider 0.4 with a maximum of 2 gives ceil(0.8) = 1.
            _exchangeNum = Mathf.CeilToInt(m_ExchangeSlider.sliderValue * _sliderMax);
            sliderValue = m_ExchangeSlider.sliderValue;
        }
        SetExchangeCount();
        // BtnStatus[0] is shown for a positive count and BtnStatus[1] for zero; they are toggled
        // only when the one that should show is hidden.
        if (_exchangeNum > 0 && !BtnStatus[0].activeSelf || _exchangeNum <= 0 && !BtnStatus[1].activeSelf)
        {
            BtnStatus[0].SetActive(_exchangeNum > 0);
            BtnStatus[1].SetActive(_exchangeNum <= 0);
        }
    }
    private void SetExchangeCount()
    {
        m_labExchangeNum.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CardAwake_ExchangeCount"), new[] { _exchangeNum.ToString() });
    }

    public void OnClickAddNum()
    {
        // At a maximum of 0 this returns at once, so the division below never divides by zero.
        if (_exchangeNum >= _sliderMax)return;
        _exchangeNum++;
        // Example: 1 of 2 puts the slider at 0.5.
        sliderValue = _exchangeNum / (float)_sliderMax;
        m_ExchangeSlider.sliderValue = sliderValue;
    }

    public void OnClickSubtractNum()
    {
        if (_exchangeNum <= 0)return;
        _exchangeNum--;
        sliderValue = _exchangeNum / (float)_sliderMax;
        m_ExchangeSlider.sliderValue = sliderValue;
    }

    public void OnClickBuyBtn()
    {
        // The exchange request is sent only when the confirmation box reports 2.
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeBoxPrefab", UILayer.ZOrder.Layer_Dialogue,
            (layer) =>
            {
                var box = layer.GetComponent<PropConsumeBox>();
                box.m_labContent.gameObject.transform.localPosition = new Vector3(-230, 38, box.m_texPropIcon.transform.localPosition.z);

                box.Init(LanguageSystem.Instance.IDTable.GetUIString("CardAwake_Exchange"), "",
                    false, "", "",
                    (ret) =>
                    {
                        if (ret == 2)
                        {
                            WWWForm form = new WWWForm();
                            // PropChangeId is the target prop, PropNeedId the source prop and Num
                            // the number of exchanges.
                            form.AddField("PropChangeId", m_item["AwardValue"].ToString());
                            form.AddField("PropNeedId", m_itemList[m_curSelect].m_propID);
                            form.AddField("Num", _exchangeNum);

                            GameServer.Instance.Request("/strengandwash.php?do=ChangePropById", form, (res) =>
                                {
                                    if (res.Success)
                                    {
                                        // Example: 2 exchanges at 100:1 add 2 of the target and
                                        // remove 200 of the source.
                                        CardGrowthWindow.m_strengAndWashData.UserPropOnValueChange(m_item["AwardValue"].ToString(), _exchangeNum * m_itemList[m_curSelect].m_new);
                                        CardGrowthWindow.m_strengAndWashData.UserPropOnValueChange(m_itemList[m_curSelect].m_propID, -_exchangeNum * m_itemList[m_curSelect].m_old);
                                        // Redraws the AwakePage (growth window page index 1) so
                                        // its material counts show the new holdings.
                                        UISystem.Instance.FindWindow<CardGrowthWindow>().m_pagelist[1].transform.GetComponent<AwakePage>().RefreshRightPage();
                                        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Medium,
                                            (box2) =>
                                            {
                                                box2.GetComponent<AlphaBox>().Init("Pray_havesended", "dialog_sclose");
                                            }
                                        );
                                        Cancel();
                                    }
                                }
                            );
                        }
                    }
                );
            }
        );

    }
}
