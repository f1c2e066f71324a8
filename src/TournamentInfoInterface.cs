/*
 * Shows a three-day tournament summary from a JSON response whose keys "1" to "3" hold each day's
 * data, with one screen-wide page per day placed side by side in a draggable panel. Init sizes and
 * places the pages and fills in whichever days are present, closing the window if day 1 is absent.
 * It then derives the player's own status and bonus through AboutMe and selects the latest present
 * day. SelectDay moves the highlighted day button and springs the panel to that day's page, and
 * OnDragFinished turns a drag into either a change of day or a snap back. Click handlers open
 * card-group or game windows using uids and lists taken from the stored response.
 */
using LitJson;
using UnityEngine;

public class TournamentInfoInterface : UIWindow
{
    /// <summary>
    ///  前三个按钮精灵
    /// </summary>
    public UISprite[] m_uiSpriteButtons = new UISprite[3];

    /// <summary>
    /// Status text chosen by string ID in AboutMe: winner, loser or obsolete group, or not joined.
    /// </summary>
    public StringIDLabel m_strLabelStatus;
    /// <summary>
    /// The player's own bonus, set in AboutMe; "0" when the player has no entry on any scanned day.
    /// </summary>
    public UILabel m_labelBonus;

    /// <summary>
    /// One collider per day page; Init widens each to the screen width, lines them up at x = 0, w
    /// and 2w, and hides pages 2 and 3 when their day is absent.
    /// </summary>
    public BoxCollider[] m_objDays = new BoxCollider[3];

    public UITexture m_texBackground;

    /// <summary>
    /// Clipping panel whose clip width is kept at one screen width, so only one day page shows at a
    /// time.
    /// </summary>
    public UIPanel m_UIVisiablePanel;
    public UIDraggablePanel m_draggablePanel;
    public UISprite m_uiSpriteBonus;
    public UITexture m_texHead;
    public UILabel m_labelName;

    /// <summary>
    /// Greyed out, with its parent's collider disabled, when the player has no entry on any scanned
    /// day.
    /// </summary>
    public UISprite m_uiSpriteButtonCardGroup;

    public UILabel m_strLabelWinPerson;
    public UILabel m_strLabelLostPerson;

    /// <summary>
    /// Day 2 portraits: the Left slots show WinList entries 0 and 1, and the Right slots show
    /// LoseList entries 0 and 1; the click handlers use the same mapping.
    /// </summary>
    public UITexture m_texLeft2;
    public UITexture m_texLeft1;
    public UITexture m_texRight2;
    public UITexture m_texRight1;
    public UILabel m_labelNameLeft2;
    public UILabel m_labelNameLeft1;
    public UILabel m_labelNameRight2;
    public UILabel m_labelNameRight1;

    public UITexture m_texChampion;
    public UILabel m_uilabelChampionName;
    public UILabel m_uilabelChampionBonus;
    public UISprite m_uiSpriteChampionBonus;

    /// <summary>
    /// Selected day as "1" to "3"; it stays empty until the first SelectDay, which is why SelectDay
    /// checks for empty before restoring a previous button.
    /// </summary>
    private string m_strDay = "";
    /// <summary>
    /// Panel x that the last SelectDay sprang to, -w*(day-1); OnDragFinished measures each drag
    /// against it.
    /// </summary>
    private float m_fLastDraggbleX;

    /// <summary>
    /// Screen width in UI units with the height taken as 640; one day page is this wide.
    /// </summary>
    private float m_fScreenWidth;
    private JsonData m_JsData;
    /// <summary>
    /// Reward type: "1" picks coin icons and "2" diamond icons; it is also passed to the card group
    /// window.
    /// </summary>
    private string m_strType = "";

    protected override void OnLoad(UISystem.Navigation op)
    {
    }

    public void Init(JsonData res, string type)
    {
        m_strType = type;
        if (type == "1")
        {
            m_uiSpriteBonus.spriteName = "icon_coin_1";
        }
        else if (type == "2")
        {
            m_uiSpriteBonus.spriteName = "icon_dimond_2";
        }


        // Scales the width to a 640-unit height; for example, a 1920x1080 screen gives
        // 1920*640/1080 ≈ 1137.8 units.
        m_fScreenWidth = Screen.width * 640.0f / Screen.height;
        m_UIVisiablePanel.clipRange = new Vector4(m_UIVisiablePanel.clipRange.x, m_UIVisiablePanel.clipRange.y,
            m_fScreenWidth, m_UIVisiablePanel.clipRange.w);
        m_objDays[0].size = new Vector3(m_fScreenWidth, m_objDays[0].size.y, m_objDays[0].size.z);
        m_objDays[1].size = new Vector3(m_fScreenWidth, m_objDays[1].size.y, m_objDays[1].size.z);
        m_objDays[2].size = new Vector3(m_fScreenWidth, m_objDays[2].size.y, m_objDays[2].size.z);

        m_draggablePanel.onDragFinished += OnDragFinished;

        m_objDays[0].transform.localPosition =
            new Vector3(0, m_objDays[0].transform.localPosition.y, m_objDays[0].transform.localPosition.z);
        m_objDays[1].transform.localPosition = new Vector3(m_fScreenWidth, m_objDays[1].transform.localPosition.y,
            m_objDays[1].transform.localPosition.z);
        m_objDays[2].transform.localPosition = new Vector3(m_fScreenWidth * 2,
            m_objDays[2].transform.localPosition.y, m_objDays[2].transform.localPosition.z);
        // Must be stored before the AboutMe calls below, which read it.
        m_JsData = res;

        // Ends as the highest day present, which becomes the initially selected page.
        int isShowDay = 0;
        #region 第一天有数据
        // Day 1 is required; without it the window goes back at once and nothing else is filled
        // in.
        if (res.Contains(""+1))
        {
            isShowDay = 1;
            m_labelName.text = res["1"]["ExtData"]["NickName"].ToString();
            ResourceSystem.LoadAsync(
                Common.GetCardHeadPath(
                    res["1"]["ExtData"]["Avatar"].ToString(),
                    res["1"]["ExtData"]["Sex"].ToString()), texture => { m_texHead.mainTexture = texture as Texture; });
            // Marks the day button as having data; SelectDay switches the selected one to "day1".
            m_uiSpriteButtons[0].spriteName = "day2";
            m_strLabelWinPerson.text = res["1"]["ExtData"]["WinNum"].ToString();
            m_strLabelLostPerson.text = res["1"]["ExtData"]["LoseNum"].ToString();
            // AboutMe runs once per present day in ascending order, so the status and bonus left
            // on screen come from the call for the highest present day.
            AboutMe("1");
        }
        else
        {
            UISystem.Instance.Backward(gameObject, null);
            return;
        }
        #endregion
        #region 第二天有数据
        if (res.Contains(""+2))
        {
            isShowDay = 2;
            m_uiSpriteButtons[1].spriteName = "day2";
            // Reads entries 0 and 1 of both WinList and LoseList, so each list needs at least two
            // entries.
            m_labelNameLeft1.text = res["2"]["ExtData"]["WinList"][0]["NickName"].ToString();
            m_labelNameLeft2.text = res["2"]["ExtData"]["WinList"][1]["NickName"].ToString();
            m_labelNameRight1.text = res["2"]["ExtData"]["LoseList"][0]["NickName"].ToString();
            m_labelNameRight2.text = res["2"]["ExtData"]["LoseList"][1]["NickName"].ToString();

            ResourceSystem.LoadAsync(
                Common.GetCardHeadPath(
                    res["2"]["ExtData"]["WinList"][0]["Avatar"].ToString(),
                    res["2"]["ExtData"]["WinList"][0]["Sex"].ToString()), texture => { m_texLeft1.mainTexture = texture as Texture; });
            ResourceSystem.LoadAsync(
                Common.GetCardHeadPath(
                    res["2"]["ExtData"]["WinList"][1]["Avatar"].ToString(),
                    res["2"]["ExtData"]["WinList"][1]["Sex"].ToString()), texture => { m_texLeft2.mainTexture = texture as Texture; });
            ResourceSystem.LoadAsync(
                Common.GetCardHeadPath(
                    res["2"]["ExtData"]["LoseList"][0]["Avatar"].ToString(),
                    res["2"]["ExtData"]["LoseList"][0]["Sex"].ToString()),
                    texture => { m_texRight1.mainTexture = texture as Texture; });
            ResourceSystem.LoadAsync(
                Common.GetCardHeadPath(
                    res["2"]["ExtData"]["LoseList"][1]["Avatar"].ToString(),
                    res["2"]["ExtData"]["LoseList"][1]["Sex"].ToString()),
                    texture => { m_texRight2.mainTexture = texture as Texture; });
            AboutMe("2");
        }
        else
        {
            // Without day 2 only its page is hidden; a day 3 page can still show.
            m_objDays[1].transform.gameObject.SetActive(false);
        }
        #endregion
        #region 第三天有数据
        if (res.Contains(""+3))
        {
            isShowDay = 3;
            m_uiSpriteButtons[2].spriteName = "day2";
            ResourceSystem.LoadAsync(
                Common.GetCardHeadPath(
                    res["3"]["ExtData"]["Champion"]["Avatar"].ToString(),
                    res["3"]["ExtData"]["Champion"]["Sex"].ToString()),
                    texture => { m_texChampion.mainTexture = texture as Texture; });
            m_uilabelChampionName.text = res["3"]["ExtData"]["Champion"]["NickName"].ToString();
            m_uilabelChampionBonus.text = res["3"]["ExtData"]["Champion"]["Bonus"].ToString();

            // Same icon choice as for m_uiSpriteBonus at the top of Init.
            if (type == "1")
            {
                m_uiSpriteChampionBonus.spriteName = "icon_coin_1";
            }
            else if (type == "2")
            {
                m_uiSpriteChampionBonus.spriteName = "icon_dimond_2";
            }

            AboutMe("3");
        }
        else
        {
            m_objDays[2].transform.gameObject.SetActive(false);
        }
        #endregion
        if (isShowDay == 0)
        {
            UISystem.Instance.Backward(gameObject, null);
            return;
        }
        SelectDay(isShowDay);
    }

    /// <summary>
    /// Highlights the button for the given day and scrolls to its page; day must be 1 to 3 because
    /// it indexes the three-element button array. Reselecting the current day does nothing.
    /// </summary>
    private void SelectDay(int day)
    {
        if (m_strDay == "" + day)
        {
            return;
        }
        if (!string.IsNullOrEmpty(m_strDay))
        {
            var dayIndex = int.Parse(m_strDay);
            // Restores the previous button: its sprite goes back to "day2", and its parent is
            // raised by the 10 units it was lowered when selected, so the two offsets must stay
            // equal.
            m_uiSpriteButtons[dayIndex - 1].spriteName = "day2";
            m_uiSpriteButtons[dayIndex - 1].transform.parent.transform.localPosition =
                new Vector3(m_uiSpriteButtons[dayIndex - 1].transform.parent.transform.localPosition.x,
                    m_uiSpriteButtons[dayIndex - 1].transform.parent.transform.localPosition.y + 10,
                    m_uiSpriteButtons[dayIndex - 1].transform.parent.transform.localPosition.z);
        }
        m_strDay = "" + day;
        m_uiSpriteButtons[day - 1].spriteName = "day1";
        m_uiSpriteButtons[day - 1].transform.parent.transform.localPosition =
            new Vector3(m_uiSpriteButtons[day - 1].transform.parent.transform.localPosition.x,
                    m_uiSpriteButtons[day - 1].transform.parent.transform.localPosition.y - 10,
                    m_uiSpriteButtons[day - 1].transform.parent.transform.localPosition.z);
        // Springs the panel with strength 8 to x = -w*(day-1); with w = 1136, day 3 targets -2272,
        // which brings the page placed at 2272 to the origin.
        SpringPanel.Begin(m_draggablePanel.gameObject,
                  new Vector3(-m_fScreenWidth * (day - 1), m_draggablePanel.transform.localPosition.y,
                      m_draggablePanel.transform.localPosition.z), 8f);
        // Clip x follows the panel's position at the moment of this call, not the spring target.
        m_UIVisiablePanel.clipRange = new Vector4(-m_draggablePanel.transform.localPosition.x, m_UIVisiablePanel.clipRange.y,
            m_fScreenWidth, m_UIVisiablePanel.clipRange.w);
        m_fLastDraggbleX = -m_fScreenWidth * (day - 1);
    }

    /// <summary>
    /// Springs back to the current day's page without touching the buttons, after a drag too short
    /// to change day; m_strDay must already be set.
    /// </summary>
    private void SelectDay()
    {
        var day = int.Parse(m_strDay);
        SpringPanel.Begin(m_draggablePanel.gameObject,
            new Vector3(-m_fScreenWidth * (day - 1), m_draggablePanel.transform.localPosition.y,
                m_draggablePanel.transform.localPosition.z), 8f);
        m_UIVisiablePanel.clipRange = new Vector4(-m_draggablePanel.transform.localPosition.x, m_UIVisiablePanel.clipRange.y,
            m_fScreenWidth, m_UIVisiablePanel.clipRange.w);
    }

    /// <summary>
    /// Sets the player's status and bonus as of the given day, passed as a string from "1" to "3".
    /// </summary>
    private void AboutMe(string day)
    {
        // Walks back by position in m_JsData from day-1 to 0 and stops at the first entry with a
        // "me" list, so the latest day on which the player appears is used.
        var result = int.Parse(day) - 1;
        for (; result >= 0; --result)
        {
            if (m_JsData[result].Contains("me"))
            {
                // The last element of "me" supplies the group and the bonus; Group values other
                // than 1, 2 or 3 leave the status ID unchanged.
                var count = m_JsData[result]["me"].Count;
                if (m_JsData[result]["me"][count - 1]["Group"].ToString() == "1")
                {
                    m_strLabelStatus.stringID = "winner_group";
                }
                else if (m_JsData[result]["me"][count - 1]["Group"].ToString() == "2")
                {
                    m_strLabelStatus.stringID = "loser_group";
                }
                else if (m_JsData[result]["me"][count - 1]["Group"].ToString() == "3")
                {
                    m_strLabelStatus.stringID = "obsolete_group";
                }
                m_labelBonus.text = m_JsData[result]["me"][count - 1]["Bonus"].ToString();
                break;
            }
        }

        // result reaches -1 only when no scanned entry had "me".
        if (result < 0)
        {
            m_strLabelStatus.stringID = "notJoinRace";
            m_uiSpriteButtonCardGroup.spriteName = "rect_chakankazu2";
            m_uiSpriteButtonCardGroup.transform.parent.GetComponent<BoxCollider>().enabled = false;
            m_labelBonus.text = "0";
        }
        else
        {
            // For day 3, the values under the third entry's ExtData replace those taken from "me".
            // A null Bonus sets "0" and keeps the status; otherwise Bonus is parsed as an integer
            // and Group maps as above, with a null Group meaning not joined.
            if (day == "3")
            {
                if (m_JsData[2]["ExtData"]["Bonus"] == null)
                {
                    m_labelBonus.text = "0";
                }
                else
                {
                    m_labelBonus.text = int.Parse(m_JsData[2]["ExtData"]["Bonus"].ToString()).ToString ();
                    if (m_JsData[2]["ExtData"]["Group"] == null)
                    {
                        m_strLabelStatus.stringID = "notJoinRace";
                    }
                    else if (m_JsData[2]["ExtData"]["Group"].ToString() == "1")
                    {
                        m_strLabelStatus.stringID = "winner_group";
                    }
                    else if (m_JsData[2]["ExtData"]["Group"].ToString() == "2")
                    {
                        m_strLabelStatus.stringID = "loser_group";
                    }
                    else if (m_JsData[2]["ExtData"]["Group"].ToString() == "3")
                    {
                        m_strLabelStatus.stringID = "obsolete_group";

                    }
                }

            }
        }
    }

    private void OnDragFinished()
    {
        
        // A panel x below the last target means a drag toward the next day. A drag of more than
        // half a page changes day when that neighbour exists and has data, and a shorter one snaps
        // back. With w = 1136, dragging from -1136 to -1800 covers 664 > 568 and moves from day 2
        // to day 3.
        if (m_fLastDraggbleX > m_draggablePanel.transform.localPosition.x)
        {
            if (Mathf.Abs(m_fLastDraggbleX - m_draggablePanel.transform.localPosition.x) > m_fScreenWidth / 2)
            {
                if ((int.Parse(m_strDay) + 1) <= 3)
                {
                    if (m_JsData.Contains((int.Parse(m_strDay) + 1).ToString()))
                    {
                        SelectDay(int.Parse(m_strDay) + 1);
                        return;
                    }
                }

            }
            else
            {
                SelectDay();
            }
        }
        else
        {
            // The panel is at or right of the target, so this is a drag toward the previous day,
            // under the same half-page rule.
            if (Mathf.Abs(m_fLastDraggbleX - m_draggablePanel.transform.localPosition.x) > m_fScreenWidth / 2)
            {
                if ((int.Parse(m_strDay) - 1) >= 1)
                {
                    if (m_JsData.Contains((int.Parse(m_strDay) - 1).ToString()))
                    {
                        SelectDay(int.Parse(m_strDay) - 1);
                        return;
                    }
                }
            }
            else
            {
                SelectDay();
            }
        }
    }

    /// <summary>
    /// Opens the card group window for uid, passing the reward type and true to its Init once the
    /// window is created.
    /// </summary>
    private void LoadCardGroup(string uid)
    {
        UISystem.Instance.CreateWindow("GUI/Arena/Tournament/TournamentCardGroupInterface", (obj) =>
        {
            obj.GetComponent<TournamentCardGroupInterface>().Init(uid, m_strType, true);
        });

    }
    //我战斗的按钮
    private void OnClickMyGames()
    {
        // Records the selected day in the shared TournamentLogicData singleton before either
        // window is created.
        Singleton<TournamentLogicData>.Instance.day = m_strDay;
        // Day 3 opens the friend games window with that day's "last4" list when present. Days 1
        // and 2 open the detail window with the player's uid, the day and the whole response, plus
        // that day's "me" list when present.
        if (m_strDay == "3")
        {
            UISystem.Instance.CreateWindow("GUI/Arena/Tournament/FriendGamesInterface", (obj) =>
            {
                if (m_JsData[m_strDay].Contains("last4"))
                {
                    obj.GetComponent<DynamisCreate>().Init(m_JsData[m_strDay]["last4"]);
                }
                obj.GetComponent<FriendGamesInterface>().LastResult();
            });
        }
        else
        {
            UISystem.Instance.CreateWindow("GUI/Arena/Tournament/DetailGamesInterface", (obj) =>
            {
                obj.GetComponent<DetailGamesInterface>().Init(UserData.Instance.Info.UID, m_strDay, m_JsData);
                if (m_JsData[m_strDay].Contains("me"))
                {
                    obj.GetComponent<DynamisCreate>().Init(m_JsData[m_strDay]["me"]);
                }
            });
        }

    }

    //回退
    private void OnBackButton()
    {
        UISystem.Instance.Backward(gameObject, null);
    }

    /// <summary>
    /// Day 2 portrait clicks: Left uses WinList and Right uses LoseList, with slot 1 taking entry 0
    /// and slot 2 entry 1, matching the labels filled in Init.
    /// </summary>
    private void OnClickLeft1Day2()
    {
        LoadCardGroup(m_JsData["2"]["ExtData"]["WinList"][0]["Uid"].ToString());
    }

    private void OnClickLeft2Day2()
    {
        LoadCardGroup(m_JsData["2"]["ExtData"]["WinList"][1]["Uid"].ToString());
    }

    private void OnClickRight1Day2()
    {
        LoadCardGroup(m_JsData["2"]["ExtData"]["LoseList"][0]["Uid"].ToString());
    }

    private void OnClickRight2Day2()
    {
        LoadCardGroup(m_JsData["2"]["ExtData"]["LoseList"][1]["Uid"].ToString());
    }

    //我的卡组按钮
    private void OnClickCardsInfo()
    {
        // Opens the player's own card group; AboutMe disables this button's collider when the
        // player has no entry.
        LoadCardGroup(UserData.Instance.Info.UID);
    }

    private void OnClickChampionCardGroup()
    {
        LoadCardGroup(m_JsData["3"]["ExtData"]["Champion"]["Uid"].ToString());
    }

    /// <summary>
    /// Day button clicks select only days present in the response; all others are ignored.
    /// </summary>
    private void OnClickDay3()
    {
        if (m_JsData.Contains(""+3))
        {
            SelectDay(3);
        }
    }

    private void OnClickDay2()
    {
        if (m_JsData.Contains("" + 2))
        {
            SelectDay(2);
        }
    }

    private void OnClickDay1()
    {
        if (m_JsData.Contains("" + 1))
        {
            SelectDay(1);
        }
    }
}
