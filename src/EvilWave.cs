/*
 * Runs the main screen of the EvilWave mode. On load it asks the server for the player's state
 * (EnterGame) and, when asked to, chains a second request for the mode's config. The results go
 * into this window's fields and into the shared EvilWaveDataCenter singleton. RequestData starts
 * the loading indicator, and whichever callback ends the request chain stops it. Click handlers
 * then read those fields to buy tickets, reset, or send the player to recruitment, the map or the
 * novice guide, depending on the server's status strings. Ticket counts, prop counts and purchase
 * limits are held as a mix of strings and ints and are changed locally after purchases and
 * entries.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

public class EvilWave : UIWindow
{
    /// <summary>
    /// Numerator of the ticket display. It always ends in a slash so that it reads together with
    /// m_labMaxNum.
    /// </summary>
    public UILabel m_labCurrentNum;
    public UILabel m_labMaxNum;
    public UILabel m_labStartDate;
    public UILabel m_labFightDate;
    /// <summary>
    /// Background image that SetBg fills from a cached texture or from a download.
    /// </summary>
    public UITexture m_texBackground;
    public UILabel m_labPropNum;

    /// <summary>
    /// Only one of StartButtonObj and ContinueButtonObj is active at a time, chosen from userStatus
    /// in OnEvilWave.
    /// </summary>
    public GameObject StartButtonObj;
    public GameObject ContinueButtonObj;

    /// <summary>
    /// Set by RequestData and read asynchronously in OnEvilWave. When true, OnEvilWave chains the
    /// config request instead of ending the loading indicator.
    /// </summary>
    private bool needupdateCfg;
    private string startdate;
    private string fightoverdate;
    private string overdate;
    /// <summary>
    /// Ticket cap from the config, kept as a string. OnClickAddCnt compares it with i_UserTicket
    /// turned into text.
    /// </summary>
    private string maxTicket;
    /// <summary>
    /// Price of one ticket purchase, in props or cash depending on buytype. Each BuyTicket response
    /// replaces it.
    /// </summary>
    private string buyprice;
    //购买次数
    private string buynum;
    /// <summary>
    /// Read from the config but not used by the shown methods.
    /// </summary>
    private string buyticekt_maxnumber;
    private string userStatus;
    /// <summary>
    /// Prop count kept as a string. It is parsed wherever a cost is checked, so it must stay
    /// numeric.
    /// </summary>
    private string propnum;
    //金币访问购买上限
    private int cashbuynumber;
    //道具购买访问上限
    private int propbuynumber;
    private string PropId;
    /// <summary>
    /// Purchase mode from the server. 1 means the price is checked against the player's cash; any
    /// other value means it is checked against propnum.
    /// </summary>
    private int buytype;
    //剩余次数
    private int enableByCount;
    /// <summary>
    /// Ticket count. Purchases and entries change it locally without a fresh EnterGame request.
    /// </summary>
    private int i_UserTicket;
    /// <summary>
    /// Prop cost read from StrengThenCardGroup. It is charged for entry option "2" and is part of
    /// option "3".
    /// </summary>
    private int strengthencardool;
    /// <summary>
    /// Prop cost read from AddCardSelect. It is charged for entry option "1" and is part of option
    /// "3".
    /// </summary>
    private int addcardselect;
    private int washskillNum;
    private int resetcardNum;
    private string fightstatus;
    private string NoviceGuide;
    private string FreeProp;
    private int resetselectCardNum;
    private string url;
    private LitJson.JsonData GuideDate;

    protected override void OnLoad(UISystem.Navigation op)
    {
        // Passing true makes the first load fetch both the player state and the config.
        RequestData(true);
    }

    public void RequestData(bool needCfg = false)
    {
        needupdateCfg = needCfg;
        UISystem.Instance.StartLoading(gameObject);
        // The response is handled by OnEvilWave, which may chain the config request.
        GameServer.Instance.Request("evilWave.php?do=EnterGame", null, OnEvilWave);
    }

    private void Update()
    {
        base.Update();
        // Ticks the shared map data every frame while this window updates, after the base window's
        // own update.
        EvilWaveDataCenter.Instance.CurrentMapData.Update();
    }


    private void OnEvilWave(GameServer.Response ret)
    {
        if (!ret.Success)
        {
            // On failure no config request is chained, so the loading indicator has to be ended
            // here.
            UISystem.Instance.OnLoadOK(gameObject);
            return;
        }

        NoviceGuide = ret.Data["NoviceGuide"].ToString();

        FreeProp = ret.Data["FreeProp"].ToString();

        //战斗期结束
        fightstatus = ret.Data["FightStatus"].ToString();

        startdate = ret.Data["StartDate"].ToString();

        fightoverdate = ret.Data["FightOverDate"].ToString();

        overdate = ret.Data["OverDate"].ToString();

        m_labStartDate.text = startdate + "-" + overdate;
        m_labFightDate.text = startdate + "-" + fightoverdate;
        m_labPropNum.text = ret.Data["PropNum"].ToString();

        propnum = ret.Data["PropNum"].ToString();

        // Copies the prop count into the shared map data. int.Parse throws if the value is not
        // numeric.
        EvilWaveDataCenter.Instance.CurrentMapData.PropNum = int.Parse(propnum);

        m_labCurrentNum.text = ret.Data["UserTicket"].ToString() + "/";
        i_UserTicket = int.Parse(ret.Data["UserTicket"].ToString());

        buytype = int.Parse(ret.Data["TicketInfo"]["Type"].ToString());

        buyprice = ret.Data["TicketInfo"]["Cash"].ToString();

        // Purchases already made. Once the config arrives, this is subtracted from the limit for
        // the current buytype to get enableByCount.
        buynum = ret.Data["TicketInfo"]["buyCounts"].ToString();
        userStatus = ret.Data["UserStatus"].ToString();

        // Status "1" or "4" shows Start and every other value shows Continue. OnOpenEvilWave uses
        // the same split.
        if (userStatus == "1" || userStatus == "4")
        {
            StartButtonObj.SetActive(true);
            ContinueButtonObj.SetActive(false);
        }
        else
        {
            StartButtonObj.SetActive(false);
            ContinueButtonObj.SetActive(true);
        }

        if (needupdateCfg)
        {
            GameServer.Instance.Request("evilWave.php?do=GetEvilWaveCfg", null, OnEvilWaveData);
        }
        else
        {
            // With no config request pending, the chain ends here and the indicator is released.
            UISystem.Instance.OnLoadOK(gameObject);
        }
    }

    private void OnEvilWaveData(GameServer.Response ret)
    {
        // Clears the flag and ends loading before the success check, so a failed config request
        // still releases the indicator.
        needupdateCfg = false;
        UISystem.Instance.OnLoadOK(gameObject);
        if (!ret.Success)
        {
            return;
        }

        GuideDate = ret.Data["NoviceGuide"];

        maxTicket = ret.Data["Ticket"]["TickectMax"].ToString();
        m_labMaxNum.text = maxTicket;
        url = ret.Data["Url"].ToString();
        buyticekt_maxnumber = ret.Data["Ticket"]["buyTimes"].ToString();
        // Separate purchase limits for cash mode and prop mode. Which one applies depends on
        // buytype.
        cashbuynumber = int.Parse(ret.Data["Ticket"]["CashBuyTimes"].ToString());
        propbuynumber = int.Parse(ret.Data["Ticket"]["PropBuyTimes"].ToString());
        PropId = ret.Data["EvilWavePropId"].ToString();

        strengthencardool = int.Parse(ret.Data["StrengThenCardGroup"].ToString());
        addcardselect = int.Parse(ret.Data["AddCardSelect"].ToString());
        washskillNum = int.Parse(ret.Data["WashSkillNum"].ToString());
        resetcardNum = int.Parse(ret.Data["ResetCardNum"].ToString());
        resetselectCardNum = int.Parse(ret.Data["ResetSelectCardNum"].ToString());
        // Shares the consumable costs through the data center so other screens can read them.
        EvilWaveDataCenter.Instance.ConsumePropInfos.ResetCardPropNum = resetcardNum;
        EvilWaveDataCenter.Instance.ConsumePropInfos.WashSkillPropNum = washskillNum;
        EvilWaveDataCenter.Instance.ConsumePropInfos.ResetSelectCardNum = resetselectCardNum;

        // Uses the limit that matches buytype. For example, prop mode with PropBuyTimes 5 and
        // buyCounts "2" gives 3 purchases left. This relies on buytype and buynum from OnEvilWave,
        // which always runs before this callback.
        if (buytype != 1)
        {
            enableByCount = propbuynumber - int.Parse(buynum);
        }
        else
        {
            enableByCount = cashbuynumber - int.Parse(buynum);
        }

        SetBg(url);

        // A new dictionary on every config load, so entries from an earlier load do not remain.
        // Keys come from GetKeyValue, so Convert.ToInt32 accepts both array indices and numeric
        // object keys.
        EvilWaveDataCenter.Instance.TrendValues = new Dictionary<int, string>();
        GetKeyValue(ret.Data["CurInclination"], (key, value) =>
            {
                int trendId = Convert.ToInt32(key);
                string trendDes = value.ToString();
                EvilWaveDataCenter.Instance.TrendValues.Add(trendId, trendDes);
            });

        EvilWaveDataCenter.Instance.AdventureInfos = new List<EvilWaveDataCenter.AdventureInfo>();
        // Adventure is optional. Without it, AdventureInfos is left as an empty list rather than
        // null.
        if (ret.Data.Contains("Adventure"))
        {
            GetKeyValue(ret.Data["Adventure"], (_, value) =>
                {
                    EvilWaveDataCenter.Instance.AdventureInfos.Add(new EvilWaveDataCenter.AdventureInfo
                    {
                        AventureId = int.Parse((value as LitJson.JsonData)["AdventureId"].ToString()),
                        GroupID = (value as LitJson.JsonData)["Groupid"].ToString(),
                        ImgId = (value as LitJson.JsonData)["ImageId"].ToString(),
                        Name = (value as LitJson.JsonData)["Name"].ToString(),
                        Type = (value as LitJson.JsonData)["Type"].ToString()
                    });
                });
        }
    }

    private void SetBg(string url)
    {
        // The cache key uses the text after the last slash, so a/b/c.png gives
        // EvilWave_MainBg_c.png. With no slash, LastIndexOf returns -1 and the whole url is used.
        string Name = url.Substring(url.LastIndexOf('/') + 1);
        string imgId = "EvilWave_MainBg_" + Name;

        // Reuses a texture already held in UserData's texture table. Otherwise it downloads the
        // image and stores the result under the same key.
        if (UserData.Instance.m_objTextureData.ContainsKey(imgId))
        {
            m_texBackground.mainTexture = UserData.Instance.m_objTextureData[imgId];
        }
        else
        {
            WebRequest.GetUrl(url, (UnityWebRequest res) =>
            {
                if (!string.IsNullOrEmpty(res.error))
                {
                    // On a download error the background stays as it was and nothing is cached.
                    return;
                }

                Texture2D tex = (res.downloadHandler as DownloadHandlerTexture).texture;

                m_texBackground.mainTexture = tex;
                UserData.Instance.AddTexture(imgId, tex);

            });
        }
    }

    /// <summary>
    /// Walks a JSON array or object with a single callback shape. Arrays pass the int index as the
    /// key; objects pass each member's key and value.
    /// </summary>
    private void GetKeyValue(LitJson.JsonData Data, Action<object, object> callback)
    {
        if (Data.IsArray)
        {
            for (int i = 0; i < Data.Count; i++)
            {
                callback(i, Data[i]);
            }
        }
        else
        {
            foreach (System.Collections.DictionaryEntry iter in Data as System.Collections.IDictionary)
            {
                callback(iter.Key, iter.Value);
            }
        }
    }

    private void OnClickAddCnt()
    {

        // Checked before the dialog opens and again when the player confirms.
        if (enableByCount <= 0)
        {
            Message("EvilWaveBuyTicketsMaxNumber");
            return;
        }

        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelRechargeBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Low, (layer) =>
            {
                var messageBox = layer.GetComponent<AgreeCancelRechargeBox>();

                messageBox.m_pobjIcon.gameObject.SetActive(true);
                // Prop mode loads the prop's icon and hides the rebate element. Cash mode shows
                // the rebate element and moves the icon. Both modes pass the price and the
                // remaining purchases into the localized text.
                if (buytype != 1)
                {
                    ResourceSystem.LoadAsync("Imgs/props/ICON" + PropId, (asset) =>
                        {
                            messageBox.m_pobjIcon.mainTexture = asset as Texture;
                        });
                    messageBox.m_pobjRebate.SetActive(false);
                    messageBox.Init("EvilWaveBuyTickets2", new string[] { buyprice, enableByCount.ToString() });
                }
                else
                {
                    messageBox.m_pobjRebate.SetActive(true);
                    messageBox.m_pobjIcon.transform.localPosition = new Vector3(122, 54, -1);

                    messageBox.Init("EvilWaveBuyTickets1", new string[] { buyprice, enableByCount.ToString() });
                }

                messageBox.SetCallback((int a) =>
                    {
                        // Only result 1 goes on to the checks; any other result closes with no
                        // action.
                        if (a == 1)
                        {
                            // Funds compared with buyprice: held props in prop mode, the player's
                            // cash in cash mode.
                            int enableNumber = buytype != 1 ? int.Parse(propnum) : (int)UserData.Instance.Info.Cash;

                            if (enableByCount <= 0)
                            {
                                Message("EvilWaveBuyTicketsMaxNumber");
                                return;
                            }

                            // String comparison with the config cap, so 10 tickets against
                            // TickectMax "10" blocks the purchase.
                            if (i_UserTicket.ToString() == maxTicket)
                            {
                                Message("EvilWaveTicketsMaxNumber");
                                return;
                            }

                            // When funds are short, a consume box offers a shortcut. Its second
                            // button opens the store and calls OnClickMibao.
                            if (enableNumber < int.Parse(buyprice))
                            {
                                string propenoughConent = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_LackProp");
                                string buyDes = LanguageSystem.Instance.IDTable.GetUIString("Palace_BuyNow");
                                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeBoxPrefab", (lay) =>
                                    lay.GetComponent<PropConsumeBox>().Init(propenoughConent, "507", false, "", buyDes, (ret) =>
                                        {
                                            if (ret == (int)MessageKey.Second)
                                            {
                                                UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", (store) =>
                                                    store.GetComponent<UIStoreNew>().OnClickMibao()
                                                );
                                            }
                                        })
                                    );
                                return;
                            }

                            // Reached only when the purchase limit, the ticket cap and the funds
                            // checks all pass. Onbuytickets handles the reply.
                            GameServer.Instance.Request("evilWave.php?do=BuyTicket", null, Onbuytickets);
                        }
                    });

            });
    }

    private void Onbuytickets(GameServer.Response ret)
    {
        // Called first so that it runs whatever the outcome of the request.
        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.NetError || !ret.Success)
        {
            return;
        }


        // The server's updated purchase count replaces the local one.
        buynum = ret.Data["buyCounts"].ToString();

        if (buytype != 1)
        {
            enableByCount = propbuynumber - int.Parse(buynum);
            // Deducts the price just paid before buyprice is overwritten below. For example, 8
            // props at price 3 leaves 5. Cash mode leaves the prop count untouched.
            propnum = (int.Parse(propnum) - int.Parse(buyprice)).ToString();
            m_labPropNum.text = propnum;
        }
        else
        {
            enableByCount = cashbuynumber - int.Parse(buynum);
        }

        // The response carries the next price and type. The remaining count is then recomputed
        // with the new type's limit, replacing the value set just above.
        buyprice = ret.Data["Cash"].ToString();
        buytype = int.Parse(ret.Data["Type"].ToString());
        enableByCount = (buytype != 1 ? propbuynumber : cashbuynumber) - int.Parse(buynum);

        // Pre-increment, so the label shows the count after the purchase.
        m_labCurrentNum.text = (++i_UserTicket).ToString() + "/";
    }

    void Message(string text)
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
            layer.GetComponent<AlphaBox>().Init(text, "dialog_sclose"));
    }

    //进入恶魔大陆战斗界面
    void OnOpenEvilWave()
    {
        //战斗时间结束
        if (fightstatus == "2")
        {
            // Each check that matches returns, and they run in a fixed order: fight period over,
            // guide unfinished, free entry, then the userStatus routes.
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
                layer.GetComponent<AlphaBox>().Init("EvilWave_FightTimeOverTips", "dialog_sclose"));
            return;
        }
        //新手引导
        if (NoviceGuide == "0")
        {
            // Shows the guide with GuideDate from the config response instead of entering.
            UISystem.Instance.CreateMessageBox("GUI/EvilWave/EvilWaveGUide", (layer) =>
                layer.GetComponent<EvilWaveGuide>().init(GuideDate));
            return;
        }

        //免费
        if (FreeProp == "0")
        {
            string content = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_StrengthenCardPool");
            string content1 = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_GuideSelectTips");
            string buttonTipsYes = LanguageSystem.Instance.IDTable.GetUIString("HD_confirm");
            // Free entry. The box gets true as its first argument, and only the second button
            // starts recruitment. Because FreeProp is "0" here, StartRecruitment leaves the ticket
            // label alone.
            EvilWaveBuyOption.ShowBox(true, strengthencardool.ToString(), addcardselect.ToString(), content, content1, "", buttonTipsYes, (box, state) =>
                {
                    if (box == (int)MessageKey.Second)
                    {
                        StartRecruitment(state);
                    }

                });
            return;
        }
        //重新加进恶魔大陆
        if (userStatus == "1" || userStatus == "4")
        {
            // Paid entry needs at least one ticket; with zero, a message is shown instead.
            if (i_UserTicket == 0)
            {
                Message("StarExpeditionNotIntilize3");
                return;
            }
            {
                string content = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_StrengthenCardPool");
                string content1 = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_GemTicketOption");
                string buttonTipsNo = LanguageSystem.Instance.IDTable.GetUIString("cancel");
                string buttonTipsYes = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_DoWithout");
                // Paid entry box with cancel and do-without labels. The state string carries the
                // option the player picked.
                EvilWaveBuyOption.ShowBox(false, strengthencardool.ToString(), addcardselect.ToString(), content, content1, buttonTipsNo, buttonTipsYes, (box, state) =>
                    {
                        if (box == (int)MessageKey.Second)
                        {
                            // States "1" to "3" spend props, and each is gated by the held prop
                            // count. Any other state enters directly through StartRecruitment.
                            if (state == "1")
                            {
                                // State "1" costs addcardselect props. For example, 4 held props
                                // against a cost of 2 passes.
                                if (int.Parse(propnum) < addcardselect)
                                {
                                    PropNumlack();
                                    return;
                                }
                                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeBoxPrefab", (layer) =>
                                    {
                                        var tipContent = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("EvilWave_BuyGemTip")
                                                                        , addcardselect.ToString());
                                        Debug.LogWarning("content" + tipContent);
                                        PropConsumeBox role = layer.GetComponent<PropConsumeBox>();

                                        role.m_texPropIcon.gameObject.transform.localPosition = new Vector3(156, 52, role.m_texPropIcon.transform.localPosition.z);
                                        if (GameClient.Instance.m_strLanguage == "en")
                                            role.m_texPropIcon.gameObject.transform.localPosition = new Vector3(96, 52, role.m_texPropIcon.transform.localPosition.z);
                                        role.Init(tipContent, PropId, true, "",
                                                  "",
                                                  (ret) =>
                                            {
                                                if (ret == (int)MessageKey.Second)
                                                {
                                                    // Only this option also sets the AddCard selection
                                                    // type on recruitment.
                                                    TeamRecruitment.Init(state);
                                                    TeamRecruitment.SetSelectType(EvilWaveDataCenter.eCardSelect.AddCard);

                                                    // Always true on this path, since the free case
                                                    // returned earlier. The label then shows one ticket
                                                    // fewer.
                                                    if (FreeProp != "0")
                                                    {
                                                        m_labCurrentNum.text = (--i_UserTicket).ToString() + "/";
                                                    }
                                                }
                                            });
                                    });
                                return;
                            }

                            if (state == "2")
                            {
                                // State "2" costs strengthencardool props.
                                if (int.Parse(propnum) < strengthencardool)
                                {
                                    PropNumlack();
                                    return;
                                }

                                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeBoxPrefab", (layer) =>
                                    {
                                        var tipContent = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("EvilWave_BuyGemTip")
                                                                        , strengthencardool.ToString());
                                        PropConsumeBox role = layer.GetComponent<PropConsumeBox>();

                                        role.m_texPropIcon.gameObject.transform.localPosition = new Vector3(156, 52, role.m_texPropIcon.transform.localPosition.z);
                                        if (GameClient.Instance.m_strLanguage == "en")
                                            role.m_texPropIcon.gameObject.transform.localPosition = new Vector3(96, 52, role.m_texPropIcon.transform.localPosition.z);
                                        role.Init(tipContent, PropId, true, "",
                                                  "",
                                                  (ret) =>
                                            {
                                                if (ret == (int)MessageKey.Second)
                                                {
                                                    TeamRecruitment.Init(state);

                                                    if (FreeProp != "0")
                                                    {
                                                        m_labCurrentNum.text = (--i_UserTicket).ToString() + "/";
                                                    }
                                                }
                                            });
                                    });
                                return;
                            }

                            if (state == "3")
                            {
                                // State "3" charges both costs. With costs of 2 and 3 the total is
                                // 5, so 4 held props fails.
                                int inall = addcardselect + strengthencardool;
                                if (int.Parse(propnum) < inall)
                                {
                                    PropNumlack();
                                    return;
                                }

                                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeBoxPrefab", (layer) =>
                                    {
                                        string tipContent = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("EvilWave_BuyGemTip")
                                                                           , inall.ToString());
                                        PropConsumeBox role = layer.GetComponent<PropConsumeBox>();

                                        role.m_texPropIcon.gameObject.transform.localPosition = new Vector3(156, 52, role.m_texPropIcon.transform.localPosition.z);

                                        if (GameClient.Instance.m_strLanguage == "en")
                                            role.m_texPropIcon.gameObject.transform.localPosition = new Vector3(96, 52, role.m_texPropIcon.transform.localPosition.z);
                                        role.Init(tipContent, PropId, true, "",
                                                  "",
                                                  (ret) =>
                                            {
                                                if (ret == (int)MessageKey.Second)
                                                {
                                                    TeamRecruitment.Init(state);

                                                    if (FreeProp != "0")
                                                    {
                                                        m_labCurrentNum.text = (--i_UserTicket).ToString() + "/";
                                                    }
                                                }
                                            });
                                    });
                                return;
                            }

                            // States other than "1" to "3" start recruitment without a prop check.
                            StartRecruitment(state);
                        }
                    });
            }

            return;
        }
        //重新加进战斗
        if (userStatus == "2")
        {
            // Statuses "2" and "3" reopen their windows directly. Any status not handled above
            // does nothing.
            UISystem.Instance.CreateWindow("GUI/EvilWave/TeamRecruitment");
            return;
        }
        //重新加进选卡
        if (userStatus == "3")
        {
            UISystem.Instance.CreateWindow("GUI/EvilWave/EvilWaveMap");
            return;
        }
    }

    private void PropNumlack()
    {
        string propenoughConent = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_LackProp");
        string buyDes = LanguageSystem.Instance.IDTable.GetUIString("Palace_BuyNow");
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeBoxPrefab", (layer) =>
            layer.GetComponent<PropConsumeBox>().Init(propenoughConent, PropId, false, "", buyDes, (ret) =>
                {
                    if (ret == (int)MessageKey.Second)
                    {
                        UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", (store) =>
                            store.GetComponent<UIStoreNew>().OnClickMibao()
                        );
                    }
                })
            );
    }

    public void OnClickReset()
    {
        // Reset does nothing while userStatus is "1".
        if (userStatus == "1")
        {
            return;
        }

        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeBoxPrefab", (layer) =>
            {
                var content = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_Reset_Confim");
                // Only the second button sends the reset request.
                layer.GetComponent<PropConsumeBox>().Init(content, "", false, "", "", (ret) =>
                    {
                        if (ret == (int)MessageKey.Second)
                            GameServer.Instance.Request("evilWave.php?do=Reset", null, OnResetBack);
                    });
            });
    }

    void OnResetBack(GameServer.Response obj)
    {
        if (obj.Success)
        {
            // Refreshes only the player state. Config values from the first load are kept, because
            // needCfg defaults to false.
            RequestData();
        }
    }

    public void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject);
    }

    public void OnClickRank()
    {
        UISystem.Instance.CreateWindow("GUI/EvilWave/Rank/RankInterface");
    }

    public void OnClickStore()
    {
        UISystem.Instance.CreateWindow("GUI/EvilWave/EvilWaveStore");
    }

    void OnClickAdventure()
    {
        UISystem.Instance.CreateMessageBox("GUI/EvilWave/EvilWaveAdventureExperience", box => { });
    }

    void OnRole()
    {
        UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/CommonRole", layer =>
            layer.GetComponent<CommonRole>().init(4));
    }

    private void StartRecruitment(string state)
    {
        // The ticket label drops by one only for paid entries. The free path arrives here with
        // FreeProp "0".
        TeamRecruitment.Init(state);

        if (FreeProp != "0")
        {
            m_labCurrentNum.text = (--i_UserTicket).ToString() + "/";
        }
    }
}
