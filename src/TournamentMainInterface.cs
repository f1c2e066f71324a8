/*
 * Drives the tournament lobby, which shows a coins event and a cash event from one
 * "melee.php?do=GetInfo" reply. Each event's isApply value picks a status sprite and a button
 * sprite. The button sprite name then acts as the state the click handlers branch on: one state
 * fetches the match record, one opens the entry deck, and any other checks the player's level and
 * asks for confirmation before entry. The reply is kept in m_JsData so clicks can re-read isApply.
 * Winner panels tick a per-second countdown through InvokeRepeating, and entry and record actions
 * set the shared TournamentLogicData type and status.
 */
using UnityEngine;
using LitJson;


public class TournamentMainInterface : UIWindow
{
    public UISprite m_uiSpriteStatusCoin;
    public UISprite m_uiSpriteStatusCash;

    public UILabel m_labelCoins;    //消耗金币
    public UILabel m_labelCash;     //消耗钻石

    /// <summary>
    /// The click handlers compare this sprite name, so changing a sprite name here or in
    /// OnAckMeleeInfo changes which action a click takes.
    /// </summary>
    public UISprite m_uiSpriteRedButtonCoin; //1：立即报名   2：查看参赛卡组  3：等待开奖  4:报名未开启
    public UISprite m_uiSpriteRedButtonCash; //1：立即报名   2：查看参赛卡组  3：等待开奖  4:报名未开启

    public GameObject m_objWinnerCoin; //金币赛事胜利情况
    public GameObject m_objWinnerCash; //钻石赛事胜利情况

    public UILabel m_labelNameCoin; //胜利者名字
    public UILabel m_labelNameCash; //胜利者名字

    public UISprite m_uiSpritePicCoin; //胜利者头像默认
    public UISprite m_uiSpritePicCash; //胜利者头像默认

    public UITexture m_uiTexturePicCoin; //胜利者头像
    public UITexture m_uiTexturePicCash; //胜利者头像

    public UILabel m_labelWinnerCoin; //胜利者获得的钻石数
    public UILabel m_labelWinnerCash; //胜利者获得的钻石数

    public UILabel m_labelCountDownCoin; //倒计时
    public UILabel m_labelCountDownCash; //倒计时

    /// <summary>
    /// Seconds left, parsed from CountDown and lowered once per second by RefreshCoinTime, or
    /// RefreshCashTime for the cash field.
    /// </summary>
    int m_n32CountDownCoin;        //获奖倒计时
    int m_n32CountDownCash;            //获奖倒计时

    /// <summary>
    /// Details text of each event, shown by OnClickDetailCoin and OnClickDetailCash.
    /// </summary>
    string m_strContentCoin;
    string m_strContentCash;

    /// <summary>
    /// The whole GetInfo reply is kept so the click handlers can re-check isApply.
    /// </summary>
    JsonData m_JsData;

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;
        GameServer.Instance.Request("melee.php?do=GetInfo", null, OnAckMeleeInfo);
    }

    private void OnAckMeleeInfo(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);

        // A failed reply or a network error closes the window instead of showing empty event
        // panels.
        if (res.Success == false || res.NetError == true) //没有赛事信息
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }

        m_JsData = res.Data;

        // The coins and cash sections are handled independently; a missing key leaves that panel's
        // sprites and labels as they were.
        if (res.Data.Contains("coins"))
        {
            m_strContentCoin = res.Data["coins"]["Details"].ToString();
            // isApply "0", "3" and "4" show a status sprite and set the button to
            // rect_liaojiesaikuang. "1" and "2" show the winner panel with a countdown and set the
            // button to rect_mashangbaoming or rect_chakancansaikazu. "5" only shows a status
            // sprite and leaves the button sprite as it was.
            if (res.Data["coins"]["isApply"].ToString() == "0")
            {
                m_uiSpriteStatusCoin.spriteName = "bisaireliejinxingzhong";
                m_uiSpriteStatusCoin.gameObject.SetActive(true);

                m_uiSpriteRedButtonCoin.spriteName = "rect_liaojiesaikuang";
            }
            else if (res.Data["coins"]["isApply"].ToString() == "1")
            {
                // This must be set before ShowResultCoin, which draws the first countdown text
                // from this field.
                m_n32CountDownCoin = int.Parse(res.Data["coins"]["CountDown"].ToString());
                ShowResultCoin(res.Data["coins"]["Winner"].ToString(), res.Data["coins"]["Avatar"].ToString(), res.Data["coins"]["Sex"].ToString(), res.Data["coins"]["Bonus"].ToString(),
                   res.Data["coins"]["CountDown"].ToString());
                m_uiSpriteRedButtonCoin.spriteName = "rect_mashangbaoming";
            }
            else if (res.Data["coins"]["isApply"].ToString() == "2")
            {
                m_n32CountDownCoin = int.Parse(res.Data["coins"]["CountDown"].ToString());
                ShowResultCoin(res.Data["coins"]["Winner"].ToString(), res.Data["coins"]["Avatar"].ToString(), res.Data["coins"]["Sex"].ToString(), res.Data["coins"]["Bonus"].ToString(),
                    res.Data["coins"]["CountDown"].ToString());
                m_uiSpriteRedButtonCoin.spriteName = "rect_chakancansaikazu";
            }
            else if (res.Data["coins"]["isApply"].ToString() == "3")
            {
                m_uiSpriteStatusCoin.spriteName = "bisaiyijieshu";
                m_uiSpriteStatusCoin.gameObject.SetActive(true);
                m_uiSpriteRedButtonCoin.spriteName = "rect_liaojiesaikuang";
            }
            else if (res.Data["coins"]["isApply"].ToString() == "4")
            {
                m_uiSpriteStatusCoin.spriteName = "bisaiweikaiqi";
                m_uiSpriteStatusCoin.gameObject.SetActive(true);
                m_uiSpriteRedButtonCoin.spriteName = "rect_liaojiesaikuang";
            }
            else if (res.Data["coins"]["isApply"].ToString() == "5")
            {
                m_uiSpriteStatusCoin.spriteName = "bisaiweikaiqi";
                m_uiSpriteStatusCoin.gameObject.SetActive(true);
            }

            // This EntryFee text is parsed back into a number by OnAckApplyCoin to deduct coins
            // locally.
            m_labelCoins.text = res.Data["coins"]["EntryFee"].ToString();
        }
        // The same isApply mapping as the coins section, applied to the cash fields.
        if (res.Data.Contains("cash"))
        {
            m_strContentCash = res.Data["cash"]["Details"].ToString();
            if (res.Data["cash"]["isApply"].ToString() == "0")
            {
                m_uiSpriteStatusCash.spriteName = "bisaireliejinxingzhong";
                m_uiSpriteStatusCash.gameObject.SetActive(true);

                m_uiSpriteRedButtonCash.spriteName = "rect_liaojiesaikuang";
            }
            else if (res.Data["cash"]["isApply"].ToString() == "1")
            {
                m_n32CountDownCash = int.Parse(res.Data["cash"]["CountDown"].ToString());
                ShowResultCash(res.Data["cash"]["Winner"].ToString(), res.Data["cash"]["Avatar"].ToString(), res.Data["cash"]["Sex"].ToString(), res.Data["cash"]["Bonus"].ToString(),
                     res.Data["cash"]["CountDown"].ToString());
                m_uiSpriteRedButtonCash.spriteName = "rect_mashangbaoming";
            }
            else if (res.Data["cash"]["isApply"].ToString() == "2")
            {
                m_n32CountDownCash = int.Parse(res.Data["cash"]["CountDown"].ToString());
                ShowResultCash(res.Data["cash"]["Winner"].ToString(), res.Data["cash"]["Avatar"].ToString(), res.Data["cash"]["Sex"].ToString(), res.Data["cash"]["Bonus"].ToString(),
                     res.Data["cash"]["CountDown"].ToString());
                m_uiSpriteRedButtonCash.spriteName = "rect_chakancansaikazu";
            }
            else if (res.Data["cash"]["isApply"].ToString() == "3")
            {
                m_uiSpriteStatusCash.spriteName = "bisaiyijieshu";
                m_uiSpriteStatusCash.gameObject.SetActive(true);
                m_uiSpriteRedButtonCash.spriteName = "rect_liaojiesaikuang";
            }
            else if (res.Data["cash"]["isApply"].ToString() == "4")
            {
                m_uiSpriteStatusCash.spriteName = "bisaiweikaiqi";
                m_uiSpriteStatusCash.gameObject.SetActive(true);
                m_uiSpriteRedButtonCash.spriteName = "rect_liaojiesaikuang";
            }
            else if (res.Data["cash"]["isApply"].ToString() == "5")
            {
                m_uiSpriteStatusCash.spriteName = "bisaiweikaiqi";
                m_uiSpriteStatusCash.gameObject.SetActive(true);
            }

            // Parsed back by OnAckApplyCash to deduct cash locally.
            m_labelCash.text = res.Data["cash"]["EntryFee"].ToString();
        }


    }

    void ShowResultCoin(string name, string avatar, string sex, string bonus, string countdown)
    {
        // The first label is written at once; InvokeRepeating then updates it every second,
        // starting one second later.
        m_objWinnerCoin.SetActive(true);
        m_labelWinnerCoin.text = bonus;

        m_labelCountDownCoin.text = ShowTime(m_n32CountDownCoin);
        InvokeRepeating("RefreshCoinTime", 1, 1);
        // With no winner name the default sprite stays visible and the texture is hidden. With a
        // name the sprite is hidden and the avatar texture is loaded asynchronously from avatar
        // and sex.
        if (string.IsNullOrEmpty(name))
        {
            m_labelNameCoin.text = "";
            m_uiTexturePicCoin.gameObject.SetActive(false);
        }
        else
        {
            m_labelNameCoin.text = name;
            m_uiSpritePicCoin.gameObject.SetActive(false);
            ResourceSystem.LoadAsync(Common.GetCardHeadPath(avatar, sex), (asset) => { m_uiTexturePicCoin.mainTexture = asset as Texture; }); //sex
        }
    }

    void ShowResultCash(string name, string avatar, string sex, string bonus, string countdown)
    {
        m_objWinnerCash.SetActive(true);
        m_labelWinnerCash.text = bonus;

        // Same flow as ShowResultCoin, for the cash panel.
        m_labelCountDownCash.text = ShowTime(m_n32CountDownCash);
        InvokeRepeating("RefreshCashTime", 1, 1);
        if (string.IsNullOrEmpty(name))
        {
            m_labelNameCash.text = "";
            m_uiTexturePicCash.gameObject.SetActive(false);
        }
        else
        {
            m_labelNameCash.text = name;
            m_uiSpritePicCash.gameObject.SetActive(false);
            ResourceSystem.LoadAsync(Common.GetCardHeadPath(avatar, sex), (asset) => { m_uiTexturePicCash.mainTexture = asset as Texture; }); //sex
        }
    }


    void RefreshCashTime()
    {
        // Counts down to 0, so the label reaches "00:00", and the call after that stops the
        // repeat.
        if (m_n32CountDownCash > 0)
        {
            m_labelCountDownCash.text = ShowTime(--m_n32CountDownCash);
        }
        else
        {
            CancelInvoke("RefreshCashTime");
        }
    }

    void RefreshCoinTime()
    {
        if (m_n32CountDownCoin > 0)
        {
            m_labelCountDownCoin.text = ShowTime(--m_n32CountDownCoin);
        }
        else
        {
            CancelInvoke("RefreshCoinTime");
        }
    }

    /// <summary>
    /// Formats seconds as [HH:]MM:SS and drops the hour part when it is 0: 3725 gives "01:02:05",
    /// 125 gives "02:05", and 360000 gives "100:00:00", since hours are not capped.
    /// </summary>
    string ShowTime(int t)
    {
        string timeStr = null;
        string timeH = (t / 60 / 60).ToString();
        string timeM = ((t % (60 * 60)) / 60).ToString();
        string timeS = ((t % (60 * 60)) % 60).ToString();
        if (timeH.Length >= 2)
        {
            timeStr = timeH + ":";
        }
        else
        {
            // When hours are 0, timeStr stays null here; the following += treats null as an empty
            // string, so the result starts with minutes.
            if (timeH != "0" && timeH.Length == 1)
            {
                timeStr = "0" + timeH + ":";
            }
        }

        // For a non-negative t, minutes and seconds are below 60 after the modulo, so a single
        // digit gets a leading zero.
        if (timeM.Length == 2)
        {
            timeStr += timeM + ":";
        }
        else
        {
            timeStr += "0" + timeM + ":";
        }

        if (timeS.Length == 2)
        {
            timeStr += timeS;
        }
        else
        {
            timeStr += "0" + timeS;
        }

        return timeStr;
    }


    //是否等级满足需求
    bool JoinLimit()
    {
        // Level 15 is allowed; any lower level shows a notice box and blocks entry.
        if (UserData.Instance.Info.Level < 15)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
            {
                layer.GetComponent<AlphaBox>().Init("cardfightLevelReject", "dialog_sclose");
            });
            return false;
        }
        return true;
    }

    private void OnClickCheckInCoin()
    {
        // Type is set before branching, so every path, including the windows opened
        // asynchronously, sees the coins event as current.
        Singleton<TournamentLogicData>.Instance.type = "1";
        if (m_uiSpriteRedButtonCoin.spriteName == "rect_liaojiesaikuang")
        {
            // Even in this button state, isApply "4" only shows a notice and makes no request.
            if (m_JsData["coins"]["isApply"].ToString() == "4")
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
                {
                    layer.GetComponent<AlphaBox>().Init("cardFightNotEnoughPeople", "dialog_sclose");
                });
                return;
            }

            WWWForm formCoin = new WWWForm();
            formCoin.AddField("type", "1");
            GameServer.Instance.Request("melee.php?do=GetRecord", formCoin, OnAckCheckInCoin);
            // StartLoading is paired with OnLoadOK in OnAckCheckInCoin.
            UISystem.Instance.StartLoading(gameObject);
        }
        else if (m_uiSpriteRedButtonCoin.spriteName == "rect_chakancansaikazu")
        {
            UISystem.Instance.CreateWindow("GUI/Arena/Tournament/TournamentCardGroupInterface",
                    (obj) =>
                    {
                        obj.GetComponent<TournamentCardGroupInterface>().Init(UserData.Instance.Info.UID, "1", false);
                        // Status values in this class are 1 when the record window opens, 2 after
                        // a successful entry and 3 when the entry deck is viewed.
                        Singleton<TournamentLogicData>.Instance.status = 3;
                    });
        }
        else
        {
            // The level check runs before the confirmation box, so under-level players never reach
            // OnClickSureCoin.
            if (!JoinLimit()) return;
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", (layer) =>
            {
                var box = layer.GetComponent<AgreeCancelBox>();
                box.Init("goldCardFightApplyConfirm");
                box.SetCallback(OnClickSureCoin);
            });
        }
    }

    private void OnClickSureCoin(int ret)
    {
        // Only a result of 1 from the confirmation box sends the entry request.
        if (ret == 1)
        {
            WWWForm formCoin = new WWWForm();
            formCoin.AddField("type", "1");
            GameServer.Instance.Request("melee.php?do=Apply", formCoin, OnAckApplyCoin);
            UISystem.Instance.StartLoading(gameObject);
        }
    }
    private void OnAckApplyCoin(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (res.NetError || !res.Success) return;

        // The fee is deducted locally from the EntryFee text shown on the label.
        UserData.Instance.Info.Coins -= int.Parse(m_labelCoins.text);
        // Switching the sprite makes the next click open the entry deck instead of the entry
        // confirmation.
        m_uiSpriteRedButtonCoin.spriteName = "rect_chakancansaikazu";
        Singleton<TournamentLogicData>.Instance.status = 2;
        var data = res.Data;
        UISystem.Instance.CreateWindow("GUI/Arena/Tournament/ChangeCardsInterface", (layer) =>
        {
            // Opens the card change window with the event type, the dealt cards, and the reset
            // count and price from the reply.
            layer.GetComponent<ChangeCardsInterface>().SetCards("1", data["CardAll"].ToString(), int.Parse(data["ResetTime"].ToString()), int.Parse(data["ResetPrice"].ToString()));
        });
    }

    private void OnAckCheckInCoin(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (res.NetError || !res.Success) return;

        // An empty record shows a tip only while the button is still in the rect_liaojiesaikuang
        // state; otherwise nothing is shown.
        if (res.Data.Count == 0)
        {
            if (m_uiSpriteRedButtonCoin.spriteName == "rect_liaojiesaikuang")
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
                {
                    layer.GetComponent<AlphaBox>().Init("noCardFightTips", "dialog_sclose");
                });
            }
        }
        else
        {
            Singleton<TournamentLogicData>.Instance.status = 1;
            UISystem.Instance.CreateWindow("GUI/Arena/Tournament/TournamentInfoInterface", (obj) =>
            {
                // The record data and the event type string go straight to
                // TournamentInfoInterface.
                obj.GetComponent<TournamentInfoInterface>().Init(res.Data, "1");
            });
        }
    }

    private void OnClickCheckInCash()
    {
        // Cash mirrors the coins flow, with type "2" and the cash fields and callbacks.
        Singleton<TournamentLogicData>.Instance.type = "2";
        if (m_uiSpriteRedButtonCash.spriteName == "rect_liaojiesaikuang")
        {
            if (m_JsData["cash"]["isApply"].ToString() == "4")
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
                {
                    layer.GetComponent<AlphaBox>().Init("cardFightNotEnoughPeople", "dialog_sclose");
                });
                return;
            }

            WWWForm formCash = new WWWForm();
            formCash.AddField("type", "2");
            GameServer.Instance.Request("melee.php?do=GetRecord", formCash, OnAckCheckInCash);
            UISystem.Instance.StartLoading(gameObject);

        }
        else if (m_uiSpriteRedButtonCash.spriteName == "rect_chakancansaikazu")
        {
            UISystem.Instance.CreateWindow("GUI/Arena/Tournament/TournamentCardGroupInterface",
                    (obj) =>
                    {
                        obj.GetComponent<TournamentCardGroupInterface>().Init(UserData.Instance.Info.UID, "2", false);
                        Singleton<TournamentLogicData>.Instance.status = 3;
                    });
        }
        else
        {
            if (!JoinLimit()) return;
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", (layer) =>
            {
                var box = layer.GetComponent<AgreeCancelBox>();
                box.Init("cashCardFightApplyConfirm");
                box.SetCallback(OnClickSureCash);
            });
        }
    }

    private void OnClickSureCash(int ret)
    {
        if (ret == 1)
        {
            WWWForm formCash = new WWWForm();
            formCash.AddField("type", "2");
            GameServer.Instance.Request("melee.php?do=Apply", formCash, OnAckApplyCash);
            UISystem.Instance.StartLoading(gameObject);
        }
    }
    private void OnAckApplyCash(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (res.NetError || !res.Success) return;
        // Cash is deducted using the entry fee label, as coins are in OnAckApplyCoin.
        UserData.Instance.Info.Cash -= int.Parse(m_labelCash.text);
        Singleton<TournamentLogicData>.Instance.status = 2;
        m_uiSpriteRedButtonCash.spriteName = "rect_chakancansaikazu";
        var data = res.Data;
        UISystem.Instance.CreateWindow("GUI/Arena/Tournament/ChangeCardsInterface", (layer) =>
        {
            layer.GetComponent<ChangeCardsInterface>().SetCards("2", data["CardAll"].ToString(), int.Parse(data["ResetTime"].ToString()), int.Parse(data["ResetPrice"].ToString()));
        });
    }

    private void OnAckCheckInCash(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (res.NetError || !res.Success) return;

        if (res.Data.Count == 0)
        {
            if (m_uiSpriteRedButtonCash.spriteName == "rect_liaojiesaikuang")
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
                {
                    layer.GetComponent<AlphaBox>().Init("noCardFightTips", "dialog_sclose");
                });
            }
        }
        else
        {
            Singleton<TournamentLogicData>.Instance.status = 1;
            UISystem.Instance.CreateWindow("GUI/Arena/Tournament/TournamentInfoInterface", (obj) =>
            {
                // Same as OnAckCheckInCoin, passing type "2".
                obj.GetComponent<TournamentInfoInterface>().Init(res.Data, "2");
            });
        }
    }

    private void OnClickDetailCoin()
    {
        // The detail panel is instantiated as a child of this window rather than opened through
        // UISystem.
        ResourceSystem.LoadAsync("GUI/Arena/Tournament/EventDetailInterface", (prefab) =>
        {

            var obj = Instantiate(prefab) as GameObject;
            obj.GetComponent<EventDetailInterface>().Init(m_strContentCoin);
            obj.transform.parent = gameObject.transform;
            obj.transform.localScale = Vector3.one;
            // Unit scale resets the size after reparenting, and z is set to -50 relative to this
            // window.
            obj.transform.localPosition = new Vector3(0, 0, -50);
        });
    }

    private void OnClickDetailCash()
    {
        ResourceSystem.LoadAsync("GUI/Arena/Tournament/EventDetailInterface", (prefab) =>
        {

            var obj = Instantiate(prefab) as GameObject;
            // Same as OnClickDetailCoin, with the cash details text.
            obj.GetComponent<EventDetailInterface>().Init(m_strContentCash);
            obj.transform.parent = gameObject.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3(0, 0, -50);
        });
    }

    private void OnBackButton()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
