/*
 * Shows one journey target: its graded name, level, flee status, health bar, avatar, cooldown and
 * a pageable ranking of players who hit it. Init(string) fetches the record from the game server
 * and fills the view in OnAckGetInfo. Init(JsonData) fills it from data already at hand. Both end
 * the loading state begun in OnLoad. OnFight opens a battle whose result goes to OnBattleResult,
 * which queues reward popups. On a win it then marks the target caught and leaves; on a loss it
 * fetches the record again. m_bClose stops a late avatar download from touching a closing window.
 */
using System;
using UnityEngine;
using LitJson;

public class JourneyShow : UIWindow
{
	public UILabel m_labelBossName = null;
	public StringIDLabel m_strIDThieveType = null;
	public StringIDLabel m_strIDRunaway_1 = null;
    public StringIDLabel m_strIDRunaway_2 = null;
    public StringIDLabel m_strIDRunaway_3 = null;
    public UILabel m_labelLevel = null;
    public UILabel m_labelAttack = null;
    public TimeCountdown m_labelRunawayTime = null;
    public TimeCountdown m_labelCDTime = null;
    public Transform m_haemalTrans=null;

    public UITexture m_objUITexture = null;

    public StringIDLabel m_strlabelPlayerPos = null;
    public UILabel m_labelPlayerName= null;
    public UILabel m_labelAtk=null;
    public UILabel m_labelATKCount=null;
    public GameObject m_objPlayerInfo = null;
    public GameObject m_objLeft = null;
    public GameObject m_objRight = null;

    /// <summary>
    /// Ranking entries of the current record. SetPlayer pages through them, and m_n32CurPlayer is
    /// the shown index, or -1 when there are none.
    /// </summary>
    private JsonData m_JsPlayers=null;
    private int m_n32CurPlayer = -1;

    private int m_n32MaxCDT;
    /// <summary>
    /// Holds the time and cash fields that OnBuyTime uses to price clearing the cooldown.
    /// </summary>
    private JsonData m_JsClearCDT;
    private bool m_bBattle;
    /// <summary>
    /// The journey id sent with every fetch and battle request; both Init overloads set it.
    /// </summary>
    private string m_n32ID = "";
    /* 血量最大时全血度*/
    private float m_fHaemalLength;
    /* 最大血量*/
    private int m_n32HPMax = 0;

    /* 是否正在关闭窗口*/
    private bool m_bClose = false;

    public enum ThieveType
    {
        eMysticThief = 0,//神秘大盗
        eEliteThief = 1,//精英大盗
    }

    protected override void OnLoad(UISystem.Navigation op)
    {
        // Captures the full-health bar width from the prefab before setHp ever scales it. Every
        // later width is a fraction of this value.
        m_fHaemalLength = m_haemalTrans.localScale.x;
        // Opens a loading state that OnLoadOK closes, either in Init(JsonData) or in OnAckGetInfo.
        op.startLoading = true;
    }

    public void Init(string id)
    {
        m_bClose = false;
        m_n32ID = id;
        WWWForm form = new WWWForm();
        form.AddField("userJourneyId", id);
        GameServer.Instance.Request("Journey.php?do=GetUserJourneyInfo", form, OnAckGetInfo);
    }
    public void Init(JsonData data)
    {
        m_n32ID = data["UserJourneyId"].ToString();
        SetContent(data);
        UISystem.Instance.OnLoadOK(gameObject);
    }

    void OnAckGetInfo(GameServer.Response res)
    {
        // Loading ends before the result is checked, so a failed request does not leave the
        // loading state on.
        UISystem.Instance.OnLoadOK(gameObject);
        if (res.NetError || !res.Success)
        {
            // Marking the window as closing keeps a pending avatar download from updating it after
            // it is gone.
            m_bClose = true;
            UISystem.Instance.Backward(gameObject);
            return;
        }
        SetContent(res.Data["userJourneyInfo"]);
    }
    //设置数据
    private void SetContent(JsonData data)
    {
        if (data["JourneyName"].ToString() == null)
        {
            m_labelBossName.text = "";
            m_strIDThieveType.text = "";
        }
        else
        {
            // Grades 1 to 4 each get their own colour tag, and grades 5 to 11 share one. Any other
            // grade leaves the label text as it was, and the boss name label then copies whatever
            // that text is.
            switch (Int32.Parse(data["Grade"].ToString()))
            {
                case 1: m_strIDThieveType.text = "[ffffd0]" + data["JourneyName"].ToString(); break;
                case 2: m_strIDThieveType.text = "[00ff00]" + data["JourneyName"].ToString(); break;
                case 3: m_strIDThieveType.text = "[0000ff]" + data["JourneyName"].ToString(); break;
                case 4: m_strIDThieveType.text = "[ff00ff]" + data["JourneyName"].ToString(); break;
                case 5: m_strIDThieveType.text = "[fff000]" + data["JourneyName"].ToString(); break;
                case 6: m_strIDThieveType.text = "[fff000]" + data["JourneyName"].ToString(); break;
                case 7: m_strIDThieveType.text = "[fff000]" + data["JourneyName"].ToString(); break;
                case 8: m_strIDThieveType.text = "[fff000]" + data["JourneyName"].ToString(); break;
                case 9: m_strIDThieveType.text = "[fff000]" + data["JourneyName"].ToString(); break;
                case 10: m_strIDThieveType.text = "[fff000]" + data["JourneyName"].ToString(); break;
                case 11: m_strIDThieveType.text = "[fff000]" + data["JourneyName"].ToString(); break;
                default: break;
            }
            m_labelBossName.text = m_strIDThieveType.text;
        }
        m_labelLevel.text = data["Level"].ToString();
        // Exactly one of the three runaway labels is shown. The second shows when status is 2, the
        // third when the flee time has run out, and otherwise the first shows together with the
        // countdown.
        if(data["Status"].ToString()=="2")//抓住
        {        
            m_labelRunawayTime.gameObject.SetActive(false);
            m_strIDRunaway_1.gameObject.SetActive(false);
            m_strIDRunaway_2.gameObject.SetActive(true);
            m_strIDRunaway_3.gameObject.SetActive(false);
        }
        else
        {
            if (Int32.Parse(data["FleeTime"].ToString()) <= 0)//已经逃走
            {
                m_labelRunawayTime.gameObject.SetActive(false);
                m_strIDRunaway_1.gameObject.SetActive(false);
                m_strIDRunaway_2.gameObject.SetActive(false);
                m_strIDRunaway_3.gameObject.SetActive(true);
            }
            else
            {
                m_labelRunawayTime.gameObject.SetActive(true);
                m_strIDRunaway_1.gameObject.SetActive(true);
                m_labelRunawayTime.setTime(Int32.Parse(data["FleeTime"].ToString()));
                m_strIDRunaway_2.gameObject.SetActive(false);
                m_strIDRunaway_3.gameObject.SetActive(false);
            }
        }
        // setHp below replaces this text with a possibly coloured version of the same numbers.
        m_labelAttack.text = data["HPCurrent"].ToString()+"/"+ data["HPCount"].ToString();
        m_n32HPMax = Int32.Parse(data["HPCount"].ToString());
        setHp(Int32.Parse(data["HPCurrent"].ToString()), m_n32HPMax);

        // The avatar is cached under the part of its path after the last slash or backslash; for
        // example, a/b/boss.png gives boss.png. OnAckGetPic derives the same key from the request
        // url, so a downloaded texture is found here next time.
        string[] str_strs = data["JourneyBigAvatar"].ToString().Split('/', '\\');
        string n = str_strs[str_strs.Length-1];
        if (UserData.Instance.m_objTextureData.ContainsKey(n))
        {
            m_objUITexture.mainTexture = UserData.Instance.m_objTextureData[n];
            m_objUITexture.MakePixelPerfect();
            m_objUITexture.gameObject.transform.localPosition = new Vector3(0, 0, -1);
            m_objUITexture.gameObject.SetActive(true);
        }
        else
        {
            WebRequest.GetUrl(data["JourneyBigAvatar"].ToString(), OnAckGetPic);
        }


        m_bBattle = data["CDTimeStatus"].ToString() == "1";
        m_JsClearCDT = data["clear_cd_time"];
        m_n32MaxCDT = Int32.Parse(data["max_cd_time"].ToString()); ;
        m_labelCDTime.setTime(Int32.Parse(data["CDTime"].ToString()));

        // With no ranking list, the player panel and both arrows are hidden; otherwise the first
        // entry is shown.
        if (data.Contains("HpRankList") && data["HpRankList"].Count>0)
        {
            m_objPlayerInfo.SetActive(true);
            m_JsPlayers = data["HpRankList"];
            SetPlayer(0);
        }
        else
        {
            m_objPlayerInfo.SetActive(false);
            m_objLeft.SetActive(false);
            m_objRight.SetActive(false);
        }
    }

    void SetPlayer(int pos)
    {
        if (m_JsPlayers.Count == 0)
        {
            m_n32CurPlayer = -1;
            return;
        }
        // An out-of-range position is ignored, so clicking past either end keeps the current
        // entry.
        if (pos < 0 || pos >= m_JsPlayers.Count)
            return;
        // The arrow rules apply in order: both on, left off at the first entry, right off at the
        // last, and both off for a single entry. With three entries, position 0 shows only right,
        // 1 shows both and 2 shows only left.
        m_objLeft.SetActive(true);
        m_objRight.SetActive(true);
        if (pos == 0)
        {
            m_objLeft.SetActive(false);
            m_objRight.SetActive(true);
        }
        if (pos == m_JsPlayers.Count - 1)
        {
            m_objLeft.SetActive(true);
            m_objRight.SetActive(false);
        }
        if (m_JsPlayers.Count == 1)
        {
            m_objLeft.SetActive(false);
            m_objRight.SetActive(false);
        }
        m_n32CurPlayer = pos;
        m_labelPlayerName.text = m_JsPlayers[m_n32CurPlayer]["NickName"].ToString();
        m_labelAtk.text = m_JsPlayers[m_n32CurPlayer]["HP"].ToString();
        m_labelATKCount.text = m_JsPlayers[m_n32CurPlayer]["Round"].ToString();
        // The first entry gets the MVP text. Later entries get the rank text with a 1-based
        // number, so position 2 reads as rank 3.
        if (pos == 0 || m_JsPlayers.Count==1)
        {
            m_strlabelPlayerPos.text = LanguageSystem.Instance.IDTable.GetUIString("firewar_curmvp");
        }
        else
        {
            m_strlabelPlayerPos.text = LanguageSystem.Instance.IDTable.GetUIString("firewar_currank") +( pos + 1).ToString()+": ";
        }
    }

    void OnAckGetPic(UnityEngine.Networking.UnityWebRequest www)
    {
        // On error the message is only logged, and the texture stays as it was.
        if (!string.IsNullOrEmpty(www.error))
            DebugLog.Log(www.error);
        else
        {
            Texture2D texture = (www.downloadHandler as UnityEngine.Networking.DownloadHandlerTexture).texture;
            if (texture != null)
            {
                string[] str_strs = www.url.Split('/', '\\');
                string n =str_strs[str_strs.Length-1];
                // The texture is cached even when the window is closing, so the next opening of
                // the same avatar needs no download.
                UserData.Instance.AddTexture(n, texture);
                if (!m_bClose)
                {
                    m_objUITexture.mainTexture = texture;
                    m_objUITexture.MakePixelPerfect();
                    m_objUITexture.gameObject.transform.localPosition = new Vector3(0, 0, -1);
                    m_objUITexture.gameObject.SetActive(true);
                }
            }
        }
	}

	/// <summary>
	/// Shows the caught state locally without another fetch: an empty health bar, a zeroed flee
	/// countdown, and the caught label with its string id set to catched.
	/// </summary>
	public  void UpdateThief()
    {
        setHp(0, m_n32HPMax);
        m_labelRunawayTime.setTime(0);
        m_labelRunawayTime.gameObject.SetActive(false);
        m_strIDRunaway_1.gameObject.SetActive(false);
        m_strIDRunaway_2.gameObject.SetActive(true);
        m_strIDRunaway_3.gameObject.SetActive(false);
        m_strIDRunaway_2.stringID = "catched";
    }

    //设置血量信息
    void setHp(int curHp,int maxHp)
    {
        // Ratios strictly between 0.2 and 0.5 are yellow and ratios at or below 0.2 are red, with
        // only the current value coloured. For example, 30/100 is yellow, 20/100 red and 60/100
        // plain. A max of zero skips colouring.
        if (maxHp > 0 && curHp / (float)maxHp < 0.5f && curHp / (float)maxHp > 0.2f)
        {
            m_labelAttack.text = "[ffff00]" + curHp.ToString() + "[-]/" + maxHp.ToString();
           
        }
        else if (maxHp > 0 && curHp / (float)maxHp <= 0.2f)
        {
            m_labelAttack.text = "[ff0000]" + curHp.ToString() + "[-]/" + maxHp.ToString();
           
        }
        else
        {
            m_labelAttack.text = curHp.ToString() + "/" + maxHp.ToString();
        }
        
        Vector3 angle = m_haemalTrans.localScale;
        // The width scales with the health ratio; for example, a full width of 200 at 50/100 gives
        // 100. It is capped at the full width, and at zero or below the bar is hidden instead of
        // scaled.
        angle.x =  m_fHaemalLength * curHp / maxHp;

        if (angle.x>m_fHaemalLength)
        {
            angle.x = m_fHaemalLength;
        }
        if (angle.x <= 0)
        {
            m_haemalTrans.gameObject.SetActive(false);
        }
        else
        {        
            m_haemalTrans.localScale = angle;
            m_haemalTrans.gameObject.SetActive(true);
        }

    }

    void OnBattleResult(bool bWin, JsonData result)
    {
        // A null result returns without calling Result, so the window neither closes nor
        // refreshes.
        if (result == null)
            return;

        // Coins are added without a popup. Cash and tickets below are added and shown only when
        // present and non-zero.
        if (result.Contains("Award") && result["Award"].Contains("Coins"))
        {
            UserData.Instance.Info.Coins += Int32.Parse(result["Award"]["Coins"].ToString());
        }
        if (result.Contains("Award") && result["Award"].Contains("Cash") && (!string.IsNullOrEmpty(result["Award"]["Cash"].ToString()) && Int32.Parse(result["Award"]["Cash"].ToString()) != 0))
        {
            UserData.Instance.Info.Cash += Int32.Parse(result["Award"]["Cash"].ToString());
            BonusShow.AddBonus("Cash_" + result["Award"]["Cash"].ToString());
        }
        if (result.Contains("Award") && result["Award"].Contains("Ticket") && (!string.IsNullOrEmpty(result["Award"]["Ticket"].ToString()) && Int32.Parse(result["Award"]["Ticket"].ToString()) != 0))
        {
            UserData.Instance.Info.Ticket += Int32.Parse(result["Award"]["Ticket"].ToString());
            BonusShow.AddBonus("Ticket_" + result["Award"]["Ticket"].ToString());
        }
        if (result.Contains("Award") && result["Award"].Contains("achievedPointsTarget"))
        {
            String n = "";
            // The targets are joined with underscores and split again, giving one popup per entry.
            // Targets 3 and 5 become 3_5, then JourneyPointLevel_3 and JourneyPointLevel_5. An
            // empty array adds nothing.
            for (int i = 0; i < result["Award"]["achievedPointsTarget"].Count - 1; i++)
            {
                n += result["Award"]["achievedPointsTarget"][i].ToString() + "_";
            }
            if (result["Award"]["achievedPointsTarget"].Count != 0)
                n += result["Award"]["achievedPointsTarget"][result["Award"]["achievedPointsTarget"].Count - 1].ToString();
            if (!string.IsNullOrEmpty(n))
            {
                string[] strs = n.Split('_');
                for (int i = 0; i < strs.Length; i++)
                {
                    BonusShow.AddBonus("JourneyPointLevel_" + strs[i]);
                }
            }
        }
        if (result.Contains("AwardChips"))
        {
            for (int i = 0; i < result["AwardChips"].Count; i++)
            {

                // Chips and props are shown only when their id is known to the local card or prop
                // database. A prop entry is an id and a count joined by an ampersand.
                if (CardDataBase.Instance.GetCardForID(result["AwardChips"][i]["ChipId"].ToString()) != null)
                {
                    BonusShow.AddBonus("CardChip_" + result["AwardChips"][i]["ChipId"].ToString() + "_" + result["AwardChips"][i]["Num"].ToString());
                }
            }
        }
        if (result.Contains("Prop"))
        {
            for (int i = 0; i < result["Prop"].Count; i++)
            {
                string[] strs = result["Prop"][i].ToString().Split('&');
                if (PropDataBase.Instance.GetPropDataForID(strs[0]) != null)
                    BonusShow.AddBonus("Prop_" + strs[0] + "&" + strs[1]);
            }
        }
        // Keeps the star, name and player invite code of the last award card at or above the share
        // star threshold. Every known award card is queued as a popup.
        string[] card = new string[3] { "", "", "" };
        if (result.Contains("AwardCards"))
        {
            for (int i = 0; i < result["AwardCards"].Count; i++)
            {
                CardData data = CardDataBase.Instance.GetCardForID(result["AwardCards"][i].ToString());
                if (data != null)
                {
                    if (data.Star >= Common.Elite_Star_For_Share)
                    {
                        card[0] = data.Star.ToString();
                        card[1] = data.CardName;
                        card[2] = UserData.Instance.Info.InviteCode;
                    }
                    BonusShow.AddBonus("Card_" + result["AwardCards"][i].ToString());
                }

            }
        }

        // With nothing queued, Result runs at once; otherwise it runs after the bonus popups
        // finish.
        if (BonusShow.GetCount() == 0)
        {
            Result(bWin);
            return;
        }


        BonusShow.Show(res =>
        {
            Result(bWin);

        });
    }

    void Result(bool flag)
    {
        // A win marks the target caught and leaves the window. A loss fetches the record again so
        // that health and ranking are current.
        if (flag)
        {
            UpdateThief();
            UISystem.Instance.Backward(gameObject);
        }
        else
        {
            RefreshJourneyInfo();
        }
	}
    //刷新可交谈人物信息
    public void RefreshJourneyInfo()
    {
        UISystem.Instance.StartLoading(this.gameObject);
        WWWForm form = new WWWForm();
        form.AddField("userJourneyId", m_n32ID);
        GameServer.Instance.Request("Journey.php?do=GetUserJourneyInfo", form, OnAckGetInfo);
        UISystem.Instance.StartLoading(this.gameObject);
    }
    void OnClickLeft()
    {
        SetPlayer(m_n32CurPlayer - 1);
    }
    void OnClickRight()
    {
        SetPlayer(m_n32CurPlayer + 1);
    }
    void OnFight()
    {
        //打架 
        UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", (layer) =>
        {
            // The battle window reports back through OnBattleResult with the win flag and the
            // reward data.
            layer.GetComponent<BattleGroundBase>().StartJourneyBattle(m_n32ID, OnBattleResult);
        });

    }

    void OnAddFriend()
    {
        UISystem.Instance.CreateWindow("GUI/Society/friend/FriendListInterface");
    }
    void OnBuyThievesTime(GameServer.Response ret)
    {
        if (ret.Success)
        {
            m_labelCDTime.setTime(0);
        }
    }
    void OnBuyTime()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelRechargeBoxPrefab", (layer) =>
        {
            // The price is the cooldown rounded up to whole time steps, times the cash per step.
            // With 125 seconds left, a step of 60 and 10 cash per step, 125/60 gives 2, plus 1 for
            // the remainder, so the price is 30; 120 seconds gives 20.
            string[] strs = new string[] { (m_labelCDTime.NowTime / (int.Parse(m_JsClearCDT["time"].ToString()))+ (((m_labelCDTime.NowTime % (int.Parse(m_JsClearCDT["time"].ToString()))==0)) ? 0 : 1))* (int.Parse(m_JsClearCDT["cash"].ToString())) + "" };

            layer.GetComponent<AgreeCancelRechargeBox>().Init("clearCoolTime", strs);
            layer.GetComponent<AgreeCancelRechargeBox>().SetCallback(this.MessageBoxCallback);
        });
    }
    void MessageBoxCallback(int ret)
    {
        // Only a box result of 1 sends the clear request; any other result does nothing.
        if (ret == 1)
        {
            UISystem.Instance.StartLoading(this.gameObject);
            GameServer.Instance.Request("Journey.php?do=ClearCDTime", null, OnAckBuyRankTimes);
        }
    }
    void OnAckBuyRankTimes(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (res.NetError || !res.Success)
        {
            return;
        }
        // On success the rank count goes up by one, the cash reported by the server is subtracted,
        // and the cooldown display is zeroed.
        UserData.Instance.Info.RankTimes += 1;
        UserData.Instance.Info.Cash -= Int32.Parse(res.Data["Cash"].ToString());        
        m_labelCDTime.setTime(0);
    }

    void OnReturn()
    {//返回
        // Set before leaving, so an avatar download still in flight only fills the cache.
        m_bClose = true;
        UISystem.Instance.Backward(gameObject);
    }
    void OnClickRules()
    {
        // Once its prefab has loaded, the rule page is attached under this window with unit scale
        // at local z -150 and then initialized.
        ResourceSystem.LoadAsync("GUI/Journey/JourneyRule", (prefab)=> {
            GameObject rulepage = UnityEngine.Object.Instantiate(prefab) as GameObject;
            rulepage.transform.parent = this.gameObject.transform;
            rulepage.transform.localScale = Vector3.one;
            rulepage.transform.localPosition = new Vector3(0,0,-150);
            rulepage.GetComponent<JourneyRule>().Init();
        });
    }

    void OnClickCardGroup()
    {
        UISystem.Instance.CreateWindow("GUI/CardGroup/CardGroup");
    }
}
