/*
 * Drives one row of the daily task list from a JSON task object. Init parses the task type,
 * progress, description and point value and fills the labels, progress bar and buttons. A type
 * that does not parse hides the row. Three click handlers act on the row: OnClickGO opens the
 * window for the task's type behind level checks, OnClickReset pays cash to refresh the task, and
 * OnClickReceive claims its points. After a successful refresh or claim, the full daily data is
 * fetched again and handed to UIDailytasks.UpdateInterface, which rebuilds every row, this one
 * included.
 */
using System;
using UnityEngine;
using LitJson;

public class DailytaskItem : MonoBehaviour
{
    /// <summary>
    /// Member names must match the server's "Type" string exactly, since Enum.Parse is
    /// case-sensitive here. A numeric string also parses, to the enum value with that number.
    /// </summary>
    enum Type
    {
        None = 0,
        Thief,
        Dungeon,
        Maze,
        BuyEnerge,
        SellCard,
        Tower,
        Streng3StarCard,
        Streng4StarCard,
        Streng5StarCard,
        Evolution5StarCard,
        Cardchip5StarCard,
        Cardchip4StarCard,
        Wash5StarCard,
        Meditation,
        StrengRune,
        FreeFight,
        RankFight,
        SynEquip,
        CardAtkForce,
        CardHpForce,
    }
    public UILabel mLabTitle;
    public UILabel mLabProcessNow;
    public UILabel mLabProcessMax;
    public UILabel mLabDes;

    public SimpleProcessBar mProcessBar;
    /// <summary>
    /// Digit groups indexed by digit count minus one: group 0 shows one digit and group 1 shows
    /// two. Each group has children named num0, num1 and so on, with num0 holding the ones digit.
    /// </summary>
    public GameObject[] mActivePoint;

    /// <summary>
    /// Index 0 and index 1 are the two mutually exclusive action buttons that Init toggles by the
    /// finish flag. Index 1 is also the one grayed out when receiving is disabled.
    /// </summary>
    public GameObject[] mBtns;
    public GameObject mReset;

    private JsonData Data;

    /// <summary>
    /// Comes from UIDailytasks, which passes false once the player's points reach the maximum.
    /// OnClickReceive then does nothing.
    /// </summary>
    private bool canReceive;

    /// <summary>
    /// These accessors read Data again on every use, so they always reflect the JSON from the last
    /// Init. int.Parse in cash throws if the value is not an integer.
    /// </summary>
    private string activityID { get { return Data["ActivityId"].ToString(); } }
    private Type type
    {
        get
        {
            // Any exception while reading the key or parsing it gives None, which Init treats as a
            // row to hide.
            try
            {
                return (Type)Enum.Parse(typeof(Type), Data["Type"].ToString());
            }
            catch
            {
                return Type.None;
            }
        }
    }
    private int cash { get { return int.Parse(Data["Refresh"]["Cash"].ToString()); } }
    private string isFinish { get { return Data["IsFinish"].ToString(); } }


    public void Init(bool _canReceive, JsonData _data)
    {
        if(_data == null)
        {
            return;
        }
        Data = _data;

        // An unrecognised type hides the row. Because UIDailytasks pools rows by active state, the
        // hidden row is free to reuse on the next rebuild.
        if (type == Type.None)
        {
            this.gameObject.SetActive(false);
            return;
        }
        canReceive = _canReceive;
        // Only graying is applied. The button stays clickable, and OnClickReceive enforces the
        // same flag by returning early.
        if (!canReceive)
        {
            Common.setGrayColor(mBtns[1], true);
        }
        string title = GetTitle(type);
        mLabTitle.text = title;
        int now = int.Parse(Data["Process"]["Now"].ToString());
        int max = int.Parse(Data["Process"]["Max"].ToString());
        mLabProcessNow.text = now.ToString();
        mLabProcessMax.text = max.ToString();
        // When the finish flag is "1", the bar shows now/max and button 0 is visible; for example,
        // now 2 and max 5 give 0.4. Any other flag value fills the bar and shows button 1.
        if(isFinish == "1")
        {
            float process = now / (float)max;
            mProcessBar.SetProcess(process);
            mBtns[0].gameObject.SetActive(true);
            mBtns[1].gameObject.SetActive(false);
        }
        else
        {
            mProcessBar.SetProcess(1f);
            mBtns[0].gameObject.SetActive(false);
            mBtns[1].gameObject.SetActive(true);
        }
        mLabDes.text = Data["Title"].ToString(); ;

        // The point value goes through the same digit-image routine as the window's total, limited
        // here to two digits.
        int point = int.Parse(Data["Point"].ToString());
        SetActivePoint(point);
    }

    private void SetActivePoint(int point)
    {
        int digitCount = 0;
        int[] digits = new int[3];
        // Values of 100 or more leave digitCount at 0, so every digit group is hidden;
        // negative values take the one-digit branch.
        if (point < 10)
        {
            digitCount = 1;
            digits[0] = point;
        }
        else if (point >= 10 && point <= 99)
        {
            digitCount = 2;
            // Example: 25 gives digits[0]=5 and digits[1]=2 with group index 1 shown.
            digits[0] = point % 10;
            digits[1] = point / 10;
        }
        // Only the group whose index equals digitCount - 1 stays visible, and its num children get
        // one texture per digit. For example, 7 activates group 0 and loads ".../num/7" into num0.
        for (int i = 0; i < mActivePoint.Length; i++)
        {
            if (i == (digitCount - 1))
            {
                mActivePoint[i].gameObject.SetActive(true);
                for (int j = 0; j < digitCount; j++)
                {
                    mActivePoint[i].transform.Find("num" + j).GetComponent<UITexture>().mainTexture = ResourceSystem.Load("UIAtlas/Dailytasks/num/" + digits[j]) as Texture;
                }
            }
            else
            {
                mActivePoint[i].gameObject.SetActive(false);
            }
        }
    }
    // 根据任务类型获取任务描述
    private string GetTitle(Type _type)
    {
        string title = "";
        switch (_type)
        {
            case Type.Thief:
                title = LanguageSystem.Instance.IDTable.GetUIString("Daily_Thief");
                break;
            case Type.Dungeon:
                title = LanguageSystem.Instance.IDTable.GetUIString("Daily_Dungeon");
                break;
            case Type.Maze:
                title = LanguageSystem.Instance.IDTable.GetUIString("Daily_Maze");
                break;
            case Type.BuyEnerge:
                title = LanguageSystem.Instance.IDTable.GetUIString("Daily_BuyEnerge");
                break;
            case Type.SellCard:
                title = LanguageSystem.Instance.IDTable.GetUIString("Daily_SellCard");
                break;
            case Type.Tower:
                title = LanguageSystem.Instance.IDTable.GetUIString("Daily_Tower"); ;
                break;
            case Type.Streng3StarCard:
                title = LanguageSystem.Instance.IDTable.GetUIString("Daily_StrengthCard");
                break;
            case Type.Streng4StarCard:
                title = LanguageSystem.Instance.IDTable.GetUIString("Daily_StrengthCard");
                break;
            case Type.Streng5StarCard:
                title = LanguageSystem.Instance.IDTable.GetUIString("Daily_StrengthCard");
                break;
            case Type.Evolution5StarCard:
                title = LanguageSystem.Instance.IDTable.GetUIString("Daily_StrengthCard");
                break;
            case Type.Cardchip5StarCard:
                title = LanguageSystem.Instance.IDTable.GetUIString("Daily_ComposeCard");
                break;
            case Type.Cardchip4StarCard:
                title = LanguageSystem.Instance.IDTable.GetUIString("Daily_ComposeCard");
                break;
            case Type.Wash5StarCard:
                title = LanguageSystem.Instance.IDTable.GetUIString("Daily_ClearCard");
                break;
            case Type.Meditation:
                title = LanguageSystem.Instance.IDTable.GetUIString("Daily_Meditation");
                break;
            case Type.StrengRune:
                title = LanguageSystem.Instance.IDTable.GetUIString("Daily_StrengthRune");
                break;
            case Type.FreeFight:
                title = LanguageSystem.Instance.IDTable.GetUIString("Daily_FreePk");
                break;
            case Type.RankFight:
                title = LanguageSystem.Instance.IDTable.GetUIString("Daily_Rank");
                break;
            case Type.SynEquip:
                title = LanguageSystem.Instance.IDTable.GetUIString("Daily_CastingEquip");
                break;
            case Type.CardAtkForce:
                title = LanguageSystem.Instance.IDTable.GetUIString("Daily_ImprovePower");
                break;
            case Type.CardHpForce:
                title = LanguageSystem.Instance.IDTable.GetUIString("Daily_ImprovePower");
                break;
            default:
                break;
        }

        return title;
    }
    // 点击刷新按钮刷新任务
    private void OnClickReset()
    {
        Debug.Log("Reset");
        string title = LanguageSystem.Instance.IDTable.GetUIString("DailyTask_ResetTask");
        string info = string.Format(LanguageSystem.Instance.IDTable.GetUIString("DailyTask_ResetTip"), cash);
        string leftBtn = LanguageSystem.Instance.IDTable.GetUIString("DailyTask_ConfirmReset");
        string rightBtn = LanguageSystem.Instance.IDTable.GetUIString("DailyTask_Rechargemonthly");

        TwoOPTCloseableBox.ShowBox(title, info, leftBtn, rightBtn, true, (int res) =>
        {
            if (res == 0)
            {
                return;
            }
            else if (res == 1)
            {
                // The balance check uses the locally cached cash. On shortfall, only a notice
                // appears and no request is sent.
                if (UserData.Instance.Info.Cash < cash)
                {
                    UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) =>
                    {
                        layer.GetComponent<AlphaBox>().Init("DiamondsNotEnough", "dialog_sclose");
                    });
                    return;
                }
                // The loading overlay stays up across both requests. It is cleared when the
                // refresh fails or when the follow-up data fetch returns.
                UISystem.Instance.StartLoading(null);
                Singleton<DailytasksControl>.Instance.RefreshTask(activityID, (GameServer.Response res1) =>
                {
                    if (!res1.Success)
                    {
                        UISystem.Instance.OnLoadOK(null);
                        return;
                    }
                    // Cash is subtracted locally after the server accepts, without re-reading the
                    // balance. The window's cash label picks it up when UpdateInterface runs.
                    UserData.Instance.Info.Cash -= cash;
                    // 刷新任务是单个刷新，所以刷新任务返回数据直接传入会缺少进度信息
                    Singleton<DailytasksControl>.Instance.GetDailytaskData((GameServer.Response res2) =>
                    {
                        UISystem.Instance.OnLoadOK(null);
                        if (!res2.Success)
                        {
                            return;
                        }
                        UISystem.Instance.FindWindow<UIDailytasks>().UpdateInterface(res2.Data);
                    });
                });
            }
            else if (res == 2)
            {
                // The recharge choice opens the store and goes to the tab reached through
                // OnClickJinnzhuan.
                UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", (UIWindow layer) =>
                {
                    layer.GetComponent<UIStoreNew>().OnClickJinnzhuan();
                });
            }
        });
    }
    // 点击GO按钮跳转到任务对应场景
    private void OnClickGO()
    {
        switch (type)
        {
            default:
                break;
            case Type.Thief:
                UISystem.Instance.CreateWindow("GUI/ThieveWar/ThieveList");
                break;
            case Type.Dungeon:
                // 等级30解锁副本
                if(UserData.Instance.Info.Level >= 30)
                {
                    UISystem.Instance.CreateWindow("GUI/Arena/Dungeon/DungeonMain");
                }
                else
                {
                    UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",(UIMessageBox layer) =>
                    {
                        layer.GetComponent<AlphaBox>().Init("evoLowLevelTips", "dialog_sclose");
                    });
                }
                break;
            case Type.Maze:
                UISystem.Instance.CreateWindow("GUI/OutCity/OutCityUI");
                break;
            case Type.BuyEnerge:
                // The task progress changes only when energy is actually bought, so the list is
                // refetched only when the purchase box reports 1.
                popWindow_Buy.PopBuyEnergy((int res) =>
                {
                    if (res == 1)
                    {
                        UISystem.Instance.StartLoading(null);
                        Singleton<DailytasksControl>.Instance.GetDailytaskData((GameServer.Response res2) =>
                        {
                            UISystem.Instance.OnLoadOK(null);
                            if (!res2.Success)
                            {
                                return;
                            }
                            UISystem.Instance.FindWindow<UIDailytasks>().UpdateInterface(res2.Data);
                        });
                    }
                });
                break;
            case Type.SellCard:
                UISystem.Instance.CreateWindow("GUI/StrengthenRoom/CardExchangeAll");
                break;
            case Type.Tower:
                UISystem.Instance.CreateWindow("GUI/OutCity/OutCityUI");
                break;
            case Type.Streng3StarCard:
                if(UserData.Instance.Info.Level < 7)
                {
                    GeneralMessageBoxController.Pop("openGrowthByLevel");
                    return;
                }
                UISystem.Instance.CreateWindow("GUI/CardAwake/UISelectCardWindow");
                break;
            case Type.Streng4StarCard:
                if (UserData.Instance.Info.Level < 7)
                {
                    GeneralMessageBoxController.Pop("openGrowthByLevel");
                    return;
                }
                UISystem.Instance.CreateWindow("GUI/CardAwake/UISelectCardWindow");
                break;
            case Type.Streng5StarCard:
                if (UserData.Instance.Info.Level < 7)
                {
                    GeneralMessageBoxController.Pop("openGrowthByLevel");
                    return;
                }
                UISystem.Instance.CreateWindow("GUI/CardAwake/UISelectCardWindow");
                break;
            case Type.Evolution5StarCard:
                if (UserData.Instance.Info.Level < 7)
                {
                    GeneralMessageBoxController.Pop("openGrowthByLevel");
                    return;
                }
                UISystem.Instance.CreateWindow("GUI/CardAwake/UISelectCardWindow");
                break;
            case Type.Cardchip5StarCard:
                UISystem.Instance.CreateWindow("GUI/StrengthenRoom/CardExchangeAll");
                break;
            case Type.Cardchip4StarCard:
                UISystem.Instance.CreateWindow("GUI/StrengthenRoom/CardExchangeAll");
                break;
            case Type.Wash5StarCard:
                if (UserData.Instance.Info.Level < 7)
                {
                    GeneralMessageBoxController.Pop("openGrowthByLevel");
                    return;
                }
                UISystem.Instance.CreateWindow("GUI/CardAwake/UISelectCardWindow");
                break;
            case Type.Meditation:
                if (UserData.Instance.Info.Level < 21)
                {
                    GeneralMessageBoxController.Pop("openTempleByLevel");
                    return;
                }
                UISystem.Instance.CreateWindow("GUI/StrengthenRoom/Rune/RuneTowerWindowPrefab");
                break;
            case Type.StrengRune:
                if (UserData.Instance.Info.Level < 21)
                {
                    GeneralMessageBoxController.Pop("openTempleByLevel");
                    return;
                }
                UISystem.Instance.CreateWindow("GUI/StrengthenRoom/Rune/RuneTowerWindowPrefab", (UIWindow layer) =>
                {
                    // The rune window opens on tab index 2 for the rune strengthening task.
                    layer.GetComponent<RuneExchange>().RefreshCurrTab(2);
                });
                break;
            case Type.FreeFight:
                if(UserData.Instance.Info.Level < 11)
                {
                    GeneralMessageBoxController.Pop("openArenaByLevel");
                    return;
                }
                UISystem.Instance.CreateWindow("GUI/Arena/Arena");
                break;
            case Type.RankFight:
                if (UserData.Instance.Info.Level < 11)
                {
                    GeneralMessageBoxController.Pop("openArenaByLevel");
                    return;
                }
                UISystem.Instance.CreateWindow("GUI/Arena/Arena");
                break;
            case Type.SynEquip:
                UISystem.Instance.StartLoading(this.gameObject);
                // Equipment is reloaded from the server before the equip window opens. If the
                // request fails, the overlay is cleared and nothing opens.
                GameServer.Instance.Request("equip.php?do=UserEquip", null, (GameServer.Response ret) =>
                {
                    UISystem.Instance.OnLoadOK(this.gameObject);
                    if (ret.Success)
                    {
                        UserData.Instance.Equips = new UserEquips(ret.Body["info"]); // 更新背包中装备数据
                        UISystem.Instance.OnLoadOK(this.gameObject);
                        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/HeroEquip");
                    }
                });
                break;
            case Type.CardAtkForce:
                if (UserData.Instance.Info.Level < 7)
                {
                    GeneralMessageBoxController.Pop("openGrowthByLevel");
                    return;
                }
                UISystem.Instance.CreateWindow("GUI/CardAwake/UISelectCardWindow");
                break;
            case Type.CardHpForce:
                if (UserData.Instance.Info.Level < 7)
                {
                    GeneralMessageBoxController.Pop("openGrowthByLevel");
                    return;
                }
                UISystem.Instance.CreateWindow("GUI/CardAwake/UISelectCardWindow");
                break;
        }
    }
    // 点击领取奖励
    private void OnClickReceive()
    {
        if (!canReceive)
        {
            return;
        }
        UISystem.Instance.StartLoading(null);
        Singleton<DailytasksControl>.Instance.ReceiveActive(activityID, (GameServer.Response res) =>
        {
            if (!res.Success)
            {
                UISystem.Instance.OnLoadOK(null);
                return;
            }
            // 领取任务是单个领取，所以领取任务返回数据直接传入会缺少进度信息
            Singleton<DailytasksControl>.Instance.GetDailytaskData((GameServer.Response res2) =>
            {
                UISystem.Instance.OnLoadOK(null);
                if (!res2.Success)
                {
                    return;
                }
                UISystem.Instance.FindWindow<UIDailytasks>().UpdateInterface(res2.Data);
            });
        });
    }
}
