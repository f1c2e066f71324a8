/*
 * Drives the palace mode on the client. Most request methods post to a palace.php action through
 * GameServer.Instance.Request, store any returned data in the shared Singleton<EndlessPalaceData>,
 * and then pass the caller an int: 0 for success, 1 for failure. The Show methods either open
 * message boxes through UISystem or instantiate prefabs from Resources under a given parent and
 * return their component. Battle wins, and non-battle levels that are not shops, end by filling
 * LevelAwardData and calling ShowLevelAward. ShowLevelAward refreshes the main data first and
 * opens the award box only if LevelAwardData is still set. Several response handlers call methods
 * on the UIEndlessPalace window found through UISystem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.UI;

/// <summary>
/// 无尽圣殿控制中心
/// </summary>
public class EndlessPalaceControl : Singleton<EndlessPalaceControl>
{

    #region 显示界面

    /// <summary>
    /// 打开关卡奖励窗口
    /// </summary>
    public void ShowLevelAward()
    {
        // Refreshes with autoUpdte true, so the home display is redrawn before the award check.
        // The result code is ignored, so even a failed request falls through to the null check on
        // whatever LevelAwardData already holds.
        RequestMainData((res) =>
        {
            // In this class LevelAwardData is set by OnBattleResult and StartNotBattle. When it is
            // null nothing is shown and no box opens.
            if (Singleton<EndlessPalaceData>.Instance.LevelAwardData == null)
            {
                return;
            }

            UISystem.Instance.CreateMessageBox("GUI/EndlessPalace/PalaceLevelAward", (UIMessageBox box) =>
            {
                box.GetComponent<PalaceLevelAward>().Init(Singleton<EndlessPalaceData>.Instance.LevelAwardData);
            });
        }, true);
    }

    /// <summary>
    /// 关卡物体信息弹窗
    /// </summary>
    /// <param name="_name"></param>
    /// <param name="_info"></param>
    public void ShowObjInfo(string _name, string _info)
    {
        // Unlike the other message boxes here, this one is created on the Layer_MessageBox_Medium
        // z-order layer.
        UISystem.Instance.CreateMessageBox("GUI/EndlessPalace/KeywordInfo", UILayer.ZOrder.Layer_MessageBox_Medium, box =>
        {
            box.GetComponent<KeywordInfo>().Init(_name, _info);
        });
    }

    /// <summary>
    /// 圣物羁绊信息
    /// </summary>
    public void ShowHolyKeywordInfo(KeyWordHoly keyWord)
    {
        UISystem.Instance.CreateMessageBox("GUI/EndlessPalace/HolyKeywordInfo", (UIMessageBox box) =>
        {
            box.GetComponent<HolyKeywordInfo>().Init(keyWord);
        });
    }

    /// <summary>
    /// 圣物信息
    /// </summary>
    /// <param name="data"></param>
    public void ShowHolyInfo(HolyModel data)
    {
        UISystem.Instance.CreateMessageBox("GUI/EndlessPalace/HolyInfo", (UIMessageBox box) =>
        {
            box.GetComponent<HolyInfo>().Init(data);
        });
    }

    /// <summary>
    /// 提示信息窗口
    /// </summary>
    public void ShowTipWindow(string title = "", string info = "", string left = "", string right = "",Action<int> clickedevent = null)
    {
        UISystem.Instance.CreateMessageBox("GUI/EndlessPalace/TipWindow", (UIMessageBox box) =>
        {
            box.GetComponent<PalaceTipWindow>().Init(title, info, left, right, clickedevent);
        });
    }

    /// <summary>
    /// 弹窗信息窗口
    /// </summary>
    public void ShowMsgBox(string _info)
    {
        UISystem.Instance.CreateMessageBox("GUI/EndlessPalace/Palace_MsgBox", (UIMessageBox box) =>
        {
            box.GetComponent<PalaceMsgBox>().Init(_info);
        });
    }

    /// <summary>
    /// 打开商城
    /// </summary>
    /// <returns></returns>
    public PalaceShop ShowPalaceShop(Transform parent)
    {
        // The prefab is instantiated directly under parent rather than created through UISystem,
        // and the caller gets the component back to initialise. localScale is reset to one after
        // parenting.
        GameObject win = GameObject.Instantiate(Resources.Load("GUI/EndlessPalace/PalaceShop") as GameObject, parent);
        win.name = "PalaceShop";
        win.transform.localScale = Vector3.one;
        return win.GetComponent<PalaceShop>();
    }

    public ShengwuShop ShowShengwuShop(Transform parent)
    {
        GameObject win = GameObject.Instantiate(Resources.Load("GUI/EndlessPalace/ShengwuShop") as GameObject, parent);
        win.name = "ShengwuShop";
        // Unlike PalaceShop and PalaceLevelInfo, this sets a local z of -10 and leaves the scale
        // as instantiated.
        win.transform.localPosition = new Vector3(0, 0, -10);
        return win.GetComponent<ShengwuShop>();
    }

    /// <summary>
    /// 打开关卡信息窗口(包含了关卡奖励与关卡掉落)
    /// </summary>
    /// <returns></returns>
    public PalaceLevelInfo ShowLevelInfo(Transform parent)
    {
        GameObject win = GameObject.Instantiate(Resources.Load("GUI/EndlessPalace/PalaceLevelInfo") as GameObject, parent);
        win.name = "PalaceLevelInfo";
        win.transform.localScale = Vector3.one;
        return win.GetComponent<PalaceLevelInfo>();
    }
    #endregion

    #region 访问服务器
    /// <summary>
    /// 获取服务器当前无尽圣殿数据、并初始化数据。
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="autoUpdte"></param>
    public void RequestMainData(Action<int> callback,bool autoUpdte = false)
    {
        // No form is posted. On failure the callback gets 1 and neither the data nor the display
        // changes. On success the data is loaded before the optional redraw and before the
        // callback gets 0, so callbacks see the new state.
        GameServer.Instance.Request("palace.php?do=Default", null, res =>
        {
            if (!res.Success)
            {
                if (callback != null)
                {
                    callback(1);
                }
                return;
            }
            
            Singleton<EndlessPalaceData>.Instance.InitHomeData(res.Data);
            // FindWindow's result is used without a check, so autoUpdte needs an open
            // UIEndlessPalace window.
            if (autoUpdte)
                UISystem.Instance.FindWindow<UIEndlessPalace>().UpdateHomeDisplay();
            if (callback != null)
                callback(0);
        });
    }

    /// <summary>
    /// 请求所有圣物数据
    /// </summary>
    public void RequestAllHoly(Action<int> callback)
    {
        // Follows the same pattern as RequestMainData, but the holy list is read from res.Body
        // rather than res.Data.
        GameServer.Instance.Request("palace.php?do=GetAllHolyInfo", null, res =>
        {
            if (!res.Success)
            {
                if (callback != null)
                {
                    callback(1);
                }
                return;
            }

            Singleton<EndlessPalaceData>.Instance.InitHolyData(res.Body);
            if (callback != null)
                callback(0);
        });
    }

    /// <summary>
    /// 请求所有关联等级数据
    /// </summary>
    /// <param name="callback"></param>
    public void RequestAllKwLevel(Action<int> callback)
    {
        // Same pattern, loading level keyword data from res.Body.
        GameServer.Instance.Request("palace.php?do=GetAllSencekeysInfo", null, res =>
        {
            if (!res.Success)
            {
                if (callback != null)
                {
                    callback(1);
                }
                return;
            }

            Singleton<EndlessPalaceData>.Instance.InitKwLevelData(res.Body);
            if (callback != null)
                callback(0);
        });
    }

    /// <summary>
    /// 请求所有关联圣物数据
    /// </summary>
    /// <param name="callback"></param>
    public void RequestAllKwHoly(Action<int> callback)
    {
        // Same pattern, loading keyword-to-holy data from res.Body.
        GameServer.Instance.Request("palace.php?do=GetAllkeysInfo", null, res =>
        {
            if (!res.Success)
            {
                if (callback != null)
                {
                    callback(1);
                }
                return;
            }

            Singleton<EndlessPalaceData>.Instance.InitKwHolyData(res.Body);
            if (callback != null)
                callback(0);
        });
    }

    /// <summary>
    /// 请求所有关联圣物类型数据
    /// </summary>
    /// <param name="callback"></param>
    public void RequestAllKwHolyType(Action<int> callback)
    {
        // Same pattern, but this one reads res.Data rather than res.Body.
        GameServer.Instance.Request("palace.php?do=GetAllkeysType", null, res =>
        {
            if (!res.Success)
            {
                if (callback != null)
                {
                    callback(1);
                }
                return;
            }

            Singleton<EndlessPalaceData>.Instance.InitKwHolyTypeData(res.Data);
            if (callback != null)
                callback(0);
        });
    }

    /// <summary>
    /// 请求当前挑选的圣物列表
    /// </summary>
    /// <param name="type"></param>
    public void GetCurHolyData(int type, Action<int> callback)
    {
        WWWForm wForm = new WWWForm();
        // type is the only form field sent to GetHoly.
        wForm.AddField("type", type);

        GameServer.Instance.Request("palace.php?do=GetHoly", wForm, res =>
        {
            if (!res.Success)
            {
                if (callback != null)
                {
                    callback(1);
                }
                return;
            }
            // The list is cleared before parsing starts. If parsing throws, SetCurHolyList is
            // never reached.
            Singleton<EndlessPalaceData>.Instance.curHolyList.Clear();
            try
            {
                // res.Data is read as an object keyed by holy id, and each value carries a status
                // field. For example, {"12":{"status":"11"}} sets holy 12 to status 11 and passes
                // the list ["12"] to SetCurHolyList.
                IDictionary value = res.Data;
                List<string> ids = new List<string>();
                foreach (var key in value.Keys)
                {
                    string id = key.ToString();
                    int status = int.Parse(((JsonData)value[key])["status"].ToString());
                    Singleton<EndlessPalaceData>.Instance.SetHolyStatus(id,status);
                    // ids keeps the keys in enumeration order without repeats.
                    if (!ids.Contains(id))
                    {
                        ids.Add(key.ToString());
                    }
                }
                Singleton<EndlessPalaceData>.Instance.SetCurHolyList(ids);
            }
            catch
            {

            }
            // A parse error, such as a non-numeric status, is swallowed by the empty catch, so the
            // callback still receives 0.
            if (callback != null)
                callback(0);
        });
    }

    /// <summary>
    /// 确认选择圣物
    /// </summary>
    public void OnClickedHolyChooseConfirm(List<string> ids, Action<int> callback)
    {
        // Joins the ids with underscores: ["3","7","9"] becomes "3_7_9", and an empty list sends
        // an empty HolyId. EquipHoly, OnBuyHoly and OnChargeHoly build their ids the same way.
        string holyId = "";
        for (int i = 0; i < ids.Count; i++)
        {
            if (i == 0)
            {
                holyId = ids[i];
            }
            else
            {
                holyId += "_" + ids[i];
            }
        }
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("HolyId", holyId);

        GameServer.Instance.Request("/palace.php?do=SaveSelectedUserHoly", wwwForm, (res) =>
        {
            // Here and in the later request methods the callback is invoked without a null check,
            // so a callback has to be supplied.
            if (!res.Success)
            {
                callback(1);
                return;
            }
            // selHolyList is given the caller's list object itself, so later changes to ids also
            // change the stored selection.
            Singleton<EndlessPalaceData>.Instance.selHolyList = ids;
            callback(0);
        });
    }

    /// <summary>
    /// 开始挑战
    /// </summary>
    public void StartGame(Action<int> callback)
    {
        // Only the success flag is passed on, and nothing from the response is stored.
        GameServer.Instance.Request("palace.php?do=Risk", null, (res) =>
        {
            if (!res.Success)
            {
                callback(1);
                return;
            }
            callback(0);
        });
    }

    /// <summary>
    /// 跳过关卡  跳转到下一关卡
    /// </summary>
    /// <param name="id"></param>
    /// <param name="callback"></param>
    public void SkipLevel(int id, Action<int> callback)
    {
        WWWForm wwwForm = new WWWForm();
        // The level id goes in the senceId field, whereas StartNotBattle uses SenceId.
        wwwForm.AddField("senceId", id);

        GameServer.Instance.Request("palace.php?do=Skip", wwwForm, (res) =>
        {
            if (!res.Success)
            {
                callback(1);
                return;
            }
            callback(0);
        });
    }

    public void ResetGame(Action<int> callback)
    {
        // Posts Reset with no form and reports only success (0) or failure (1).
        GameServer.Instance.Request("palace.php?do=Reset", null, (res) =>
        {
            if (!res.Success)
            {
                callback(1);
                return;
            }
            callback(0);
        });
    }

    /// <summary>
    /// 装备圣物
    /// </summary>
    /// <param name="ids"></param>
    public void EquipHoly(List<string> ids, Action<int> callback)
    {
        string holyId = "";
        for (int i = 0; i < ids.Count; i++)
        {
            if (i == 0)
            {
                holyId = ids[i];
            }
            else
            {
                holyId += "_" + ids[i];
            }
        }

        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("HolyId", holyId);

        // Sends the joined ids as HolyId to FitHoly. Nothing is stored locally on success.
        GameServer.Instance.Request("palace.php?do=FitHoly", wwwForm, (res) =>
        {
            if (!res.Success)
            {
                callback(1);
                return;
            }
            callback(0);
        });
    }

    /// <summary>
    /// 开始战斗
    /// </summary>
    public void StartBattle(string sceneid)
    {
        UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", (UIWindow layer) =>
        {
            // Passes OnBattleResult as the battle callback, so the outcome of the level comes back
            // through it.
            layer.GetComponent<BattleGroundBase>().StartPalaceBattle(sceneid, new BattleGroundBase.BattleCallback(OnBattleResult));
        });
    }

    /// <summary>
    /// 战斗结束返回
    /// </summary>
    void OnBattleResult(bool bWin, JsonData result)
    {
        // On a win, the Awards node replaces LevelAwardData if it is present. If it is absent,
        // ShowLevelAward checks whatever LevelAwardData already holds.
        if (bWin)
        {
            //返回结果
            if (result.Contains("Awards"))
            {
                Singleton<EndlessPalaceData>.Instance.LevelAwardData = result["Awards"];
            }
            ShowLevelAward();
        }
        else
        {
            // On a loss no award is shown. Main data is refreshed without autoUpdte and only the
            // top display is redrawn, whatever the result code.
            RequestMainData((res) =>
            {
                UISystem.Instance.FindWindow<UIEndlessPalace>().UpdateTopDisplay();
            });
        }
    }

    /// <summary>
    /// 开始无战斗关卡
    /// </summary>
    public void StartNotBattle(string levelID,string type, Action<int> callback)
    {
        WWWForm wwwForm = new WWWForm();
        // levelID goes in SenceId. type decides what follows a successful response.
        wwwForm.AddField("SenceId", levelID);

        GameServer.Instance.Request("palace.php?do=NoCombat", wwwForm, (res) =>
        {
            if (!res.Success)
            {
                callback(1);
                return;
            }
            // The callback gets 0 before the award and shop data are read, so the caller runs
            // before any window opens here.
            callback(0);
            Singleton<EndlessPalaceData>.Instance.LevelAwardData = res.Data["Awards"];
            // "2_4" opens ShengwuShop in Buy mode with HolyStore, and "2_5" opens it in Charge
            // mode with HolyCharge, both under the UIEndlessPalace window. Any other type goes
            // straight to ShowLevelAward. For the two shop types ShowLevelAward is not called
            // here.
            if (type.Equals("2_4"))//圣物神殿
            {
                JsonData storeData = res.Data["HolyStore"];
                ShowShengwuShop(UISystem.Instance.FindWindow<UIEndlessPalace>().transform).Init(ShengwuShop.Type.Buy,storeData);
            }
            else if(type.Equals("2_5"))//圣物铸造
            {
                JsonData storeData = res.Data["HolyCharge"];
                ShowShengwuShop(UISystem.Instance.FindWindow<UIEndlessPalace>().transform).Init(ShengwuShop.Type.Charge, storeData);
            }
            else
            {
                ShowLevelAward();
            }
        });
    }

    /// <summary>
    /// 点击店内商品
    /// buyType 9001门票 9002体力 9003行动点
    /// </summary>
    /// <param name="type"></param>
    /// <param name="price"></param>
    public void OnBuyItem(int type, int price,System.Action<int> callback)
    {
        // Builds a confirm dialog for one of three buy types. It refuses when the current amount
        // is already at its maximum, then checks cash before posting BuyItem.
        string info = "";//弹窗的内容
        string title = "";
        string ticketnum = "";//门票数量
        string lifenum = "";//体力数量
        string actionnum = "";//行动力数量
        // The counts are filled in only when m_strLanguage is "chs". For other languages the
        // format strings get empty strings in place of the counts.
        if (GameClient.Instance.m_strLanguage == "chs")
        {
            ticketnum = Singleton<EndlessPalaceData>.Instance.Ticket_BuyNum.ToString();
            lifenum = Singleton<EndlessPalaceData>.Instance.LifePoint_BuyNum.ToString();
            actionnum = Singleton<EndlessPalaceData>.Instance.ActionPower_BuyNum.ToString();
        }
        // With type 9001, Ticket_Now 5 and Ticket_Max 5, the max-ticket message box opens and the
        // method returns. A type outside 9001–9003 matches no case, so the dialog opens with an
        // empty title and info.
        switch (type)
        {
            case 9001:
                info = string.Format(LanguageSystem.Instance.IDTable.GetUIString("Palace_BuyTicket"), ticketnum, price);
                title = LanguageSystem.Instance.IDTable.GetUIString("Palace_Ticket");
                if(Singleton<EndlessPalaceData>.Instance.Ticket_Now >= Singleton<EndlessPalaceData>.Instance.Ticket_Max)
                {
                    ShowMsgBox(LanguageSystem.Instance.IDTable.GetUIString("Palace_MaxTicket"));
                    return;
                }
                break;
            case 9002:
                info = string.Format(LanguageSystem.Instance.IDTable.GetUIString("Palace_BuyLifePoint"), lifenum, price);
                title = LanguageSystem.Instance.IDTable.GetUIString("LifePoint");
                if (Singleton<EndlessPalaceData>.Instance.LifePoint_Now >= Singleton<EndlessPalaceData>.Instance.LifePoint_Max)
                {
                    ShowMsgBox(LanguageSystem.Instance.IDTable.GetUIString("Palace_MaxLifePoint"));
                    return;
                }
                break;
            case 9003:
                info = string.Format(LanguageSystem.Instance.IDTable.GetUIString("Palace_BuyActivePoint"), actionnum, price);
                title = LanguageSystem.Instance.IDTable.GetUIString("ActivePoint");
                if (Singleton<EndlessPalaceData>.Instance.ActionPower_Now >= Singleton<EndlessPalaceData>.Instance.ActionPower_Max)
                {
                    ShowMsgBox(LanguageSystem.Instance.IDTable.GetUIString("Palace_MaxActivePoint"));
                    return;
                }
                break;
        }

        string agree = LanguageSystem.Instance.IDTable.GetUIString("agree");
        string cancel = LanguageSystem.Instance.IDTable.GetUIString("cancel");
        string gobuy = LanguageSystem.Instance.IDTable.GetUIString("没有足够的游戏币");
        // The cancel label is passed as left and the agree label as right. A result of 1 is taken
        // as confirmation, and any other result does nothing.
        ShowTipWindow(title, info, cancel, agree, res1 => {
            if (res1 == 1)
            {
                //购买金钱
                if (UserData.Instance.Info.Cash < price)
                {
                    // When Cash is below price, for example 80 against 100, a second dialog offers
                    // to open the store through BuyDiamo instead of sending the request.
                    ShowTipWindow("",gobuy,cancel,agree,res2 =>
                    {
                        if(res2 == 1)
                        {
                            BuyDiamo();
                        }
                    });
                    return;
                }
                // Loading starts on the UIEndlessPalace window and ends in the response handler
                // before the success check, so it is cleared on both outcomes.
                UISystem.Instance.StartLoading(UISystem.Instance.FindWindow<UIEndlessPalace>().gameObject);
                WWWForm wwwForm = new WWWForm();
                wwwForm.AddField("buyType", type);
                wwwForm.AddField("Price", price);
                GameServer.Instance.Request("palace.php?do=BuyItem", wwwForm, (res) =>
                {
                    UISystem.Instance.OnLoadOK(UISystem.Instance.FindWindow<UIEndlessPalace>().gameObject);
                    if (!res.Success)
                    {
                        // On failure the callback is not called at all. Only success reports 0.
                        return;
                    };
                    callback(0);
                });
            }
        });
    }

    public void BuyDiamo()
    {
        // Opens the store window and calls OnClickJinnzhuan on it once it is created.
        UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", (UIWindow layer) =>
        {
            layer.GetComponent<UIStoreNew>().OnClickJinnzhuan();
        });
    }

    /// <summary>
    /// 购买圣物
    /// </summary>
    /// <param name="ids"></param>
    public void OnBuyHoly(List<string> ids,Action<int> callback)
    {
        string holyId = "";
        for (int i = 0; i < ids.Count; i++)
        {
            if (i == 0)
            {
                holyId = ids[i];
            }
            else
            {
                holyId += "_" + ids[i];
            }
        }

        WWWForm wwwForm = new WWWForm();
        // The joined ids go in the PropId field, unlike the HolyId field used by the other holy
        // actions.
        wwwForm.AddField("PropId", holyId);

        GameServer.Instance.Request("palace.php?do=BuyHoly", wwwForm, (res) =>
        {
            if (!res.Success)
            {
                callback(1);
                return;
            }
            callback(0);
        });
    }

    /// <summary>
    /// 铸造圣物
    /// </summary>
    /// <param name="ids"></param>
    public void OnChargeHoly(List<string> ids, Action<int> callback)
    {
        string holyId = "";
        for (int i = 0; i < ids.Count; i++)
        {
            if (i == 0)
            {
                holyId = ids[i];
            }
            else
            {
                holyId += "_" + ids[i];
            }
        }

        WWWForm wwwForm = new WWWForm();
        // Sends the underscore-joined ids as HolyId to Charge and reports only 0 or 1.
        wwwForm.AddField("HolyId", holyId);

        GameServer.Instance.Request("palace.php?do=Charge", wwwForm, (res) =>
        {
            if (!res.Success)
            {
                callback(1);
                return;
            }
            callback(0);
        });
    }

    /// <summary>
    /// 圣物商城关闭弹回
    /// </summary>
    public void OnHolyShopClose()
    {
        // Shows the level award through the same refresh-then-check path as after a battle win.
        ShowLevelAward();
    }

    /// <summary>
    /// 请求商店数据
    /// </summary>
    public void RequestShopData(Action<GameServer.Response> callback)
    {
        // The caller's callback is passed straight to the server, so it receives the raw Response,
        // failures included, and nothing is stored here.
        GameServer.Instance.Request("palace.php?do=Store", null, callback);
    }
    #endregion
}
