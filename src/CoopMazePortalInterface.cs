/*
 * Window that lists the co-op maze portals of one stage, four to a page, over up to sixteen slots.
 * Init asks the server for the stage's towers. initPage then sets the page count and starting
 * page, refreshBtn updates the arrows, page dots and target scroll x, and each returned tower
 * fills a Portal slot. FixedUpdate slides the list toward the target x on every fixed step, so
 * paging only changes cur_page and calls refreshBtn. A click on an unlocked portal is sent as a
 * message to the top window, whose OnClickPortal opens the hall for that tower id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public class CoopMazePortalInterface : UIWindow
{
    /// <summary>
    /// One portal slot, added in code to an existing child object; Init must run before any
    /// property is read, because they all parse the stored JSON.
    /// </summary>
    public class Portal : MonoBehaviour
    {
        UILabel name;
        StringIDLabel remain;
        UILabel count;
        JsonData data;
        GameObject Lock;
        UITexture bg;


        public int id { get { return int.Parse(data["id"].ToString()); } }
        public bool isLock { get { return data["islock"].Equals(0); } }
        public int remainCount { get { return int.Parse(data["remnum"].ToString()); } }

        public void Init(JsonData data, int idx)
        {
            UIButton button = transform.Find("Contents").GetComponent<UIButton>();
            name = transform.Find("Contents/Name").GetComponent<UILabel>();
            remain = transform.Find("Remains/Label").GetComponent<StringIDLabel>();
            count = transform.Find("Remains/Count").GetComponent<UILabel>();
            bg = transform.Find("Contents/Background").GetComponent<UITexture>();
            Lock = transform.Find("Contents/Lock").gameObject;

            this.data = data;
            name.text = data["name"].ToString();

            // The background cycles through eight textures by slot index, so slot 8 reuses slot
            // 0's texture.
            int tem = idx % 8;
            string path = "UIAtlas/CoopMaze/";
            if (tem == 0)
            {
                path += "water";
            }
            else if (tem == 1)
            {
                path += "wind";
            }
            else if (tem == 2)
            {
                path += "fire";
            }
            else if (tem == 3)
            {
                path += "earth";
            }
            else if (tem == 4)
            {
                path += "julongzhita";
            }
            else if (tem == 5)
            {
                path += "huanghunzhita";
            }
            else if (tem == 6)
            {
                path += "xuanwozhita";
            }
            else if (tem == 7)
            {
                path += "xukongzhita";
            }
            // The texture arrives asynchronously, so the background can stay blank for a moment.
            ResourceSystem.LoadAsync(path, (asset) => { bg.mainTexture = asset as Texture; });

            // Assigns the button's enabled state and branches on it: an unlocked portal shows its
            // remaining count, and a locked one shows the lock and the unlock requirement from the
            // data.
            if (button.isEnabled = !isLock)
            {
                Lock.SetActive(false);
                count.text = remainCount.ToString();
                remain.stringID = "ui_coopmaze_remainingChance";
            }
            else
            {
                Lock.SetActive(true);
                count.text = data["unlock"].ToString();
                remain.stringID = "HD_REQUIREMENT";
            }
        }

        void OnClickItem()
        {
            // Locked portals ignore clicks; the send does not fail if the top window has no
            // OnClickPortal handler.
            if (isLock)
            {
                return;
            }
            UISystem.Instance.TopWindow.SendMessage("OnClickPortal", data, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Sixteen slots, filled in OnLoad from children named Portal 1 to Portal 16 and all hidden
    /// until data arrives.
    /// </summary>
    Portal[] portals = new Portal[16];
    public UITexture[] points = new UITexture[4];
    public UILabel openTimes;

    public string stageId { get; protected set; }
    public string mapId { get; protected set; }

    JsonData data;

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;

        for (int i = 0; i < 16; ++i)
        {
            portals[i] = transform.Find("Content/Grid/List/Portal " + (i + 1)).gameObject.AddComponent<Portal>();
            portals[i].gameObject.SetActive(false);
        }
    }

    protected override void OnRefresh(UISystem.Navigation op)
    {
        // A refresh reloads the same stage and map but keeps the current page.
        Init(stageId, mapId, false);
    }

    public void Init(string stageId, string _mapId, bool refreshPage = true)
    {
        this.stageId = stageId;
        this.mapId = _mapId;

        UISystem.Instance.StartLoading(gameObject);

        WWWForm form = new WWWForm();
        form.AddField("MapStageId", stageId);

        // The loading state started above is ended first thing in the callback, whether or not the
        // request succeeded; on failure the window goes back.
        GameServer.Instance.Request("towerdup.php?do=Show", form, (response) =>
        {
            UISystem.Instance.OnLoadOK(gameObject);
            if (!response.Success)
            {
                UISystem.Instance.Backward(gameObject);
                return;
            }

            data = response.Data;

            // initPage must run before refreshBtn, which reads cur_page and max_page to place the
            // arrows, the dots and the scroll target.
            initPage(response.Data["towers"].Count, refreshPage);
            refreshBtn();
            for (int i = 0; i < response.Data["towers"].Count; ++i)
            {
                portals[i].Init(response.Data["towers"][i], i);
                portals[i].gameObject.SetActive(true);
            }
            string times = "";
            for(int i=0;i < response.Data["openPeriod"].Count;i++)
            {
                // Builds start-end pairs separated by two spaces; with two periods the text
                // becomes a-b  c-d once TrimEnd strips the trailing spaces.
                times = times + response.Data["openPeriod"][i]["start"]?.ToString() + "-" + response.Data["openPeriod"][i]["end"]?.ToString() + "  ";
            }
            openTimes.text = times.TrimEnd(' ');
        });
    }

    public void Backward()
    {
        UISystem.Instance.Backward(gameObject);
    }

    public void OnClickPortal(JsonData portal)
    {
        // The tower id is read from the JSON the Portal passed along and handed to the new hall
        // window.
        UISystem.Instance.CreateWindow("GUI/CoopMaze/CoopMazeHall", (layer) =>
        {
            (layer as CoopMazeHall).Init((int)portal["id"]);
        });
    }

    #region 翻页

    int cur_page = 1;               // 当前页
    int max_page = 1;             // 最大页数
    public UIButton m_pobjLeftBtn, m_pobjRightBtn;
    public GameObject m_pobjList, m_pobjPoint;
    float list_Seed = 30;               // 滚动速度
    float list_Posx;                    // 滚动X坐标
    float waitTime = 3;                 // 等待时间
    bool isMove = false;

    private void initPage(int TowerNum, bool refreshPage)
    {
        // Rounds up: 8 towers give 2 pages, and 6 towers also give 2, so a partial last
        // page is counted.
        max_page = (TowerNum + 3) / 4;

        if (refreshPage)
        {
            cur_page = 1;
            // The first assignment is overwritten. For mapId "9" this gives (8 / 4) + 1 = 3, held
            // to the pages there are.
            cur_page = Mathf.Max(1, Mathf.Min((int.Parse(mapId) -1) / 4+1, max_page));  // 进入界面时当前页
        }

        // Jumps the list straight to the page's position so it does not slide there on entry: page
        // 1 is x = 0, page 2 is -996 and page 3 is -1992.
        m_pobjList.transform.localPosition = new Vector3(996 - 996 * cur_page, 0, 0);

        for (int i = 0; i < points.Length; i++)        // 根据最大页数设置点
        {
            if (i < max_page)
            {
                points[i].gameObject.SetActive(true);
            }
            else
            {
                points[i].gameObject.SetActive(false);
            }
        }
        // The dot row moves 25 units left per page: 1 page gives x = 0 and 4 pages give x = -75.
        m_pobjPoint.transform.localPosition = new Vector3(25 - 25 * (max_page), -255, 0);	// 点位置
    }

    /// <summary>
    /// 更新按钮显示状态
    /// </summary>
    private void refreshBtn()
    {
        // The left arrow hides on the first page and the right arrow on the last; with no towers
        // max_page is 0 while cur_page is held at 1, so the >= check also hides the right arrow
        // then.
        if (cur_page == 1)
        {
            m_pobjLeftBtn.gameObject.SetActive(false);

        }
        else
        {
            m_pobjLeftBtn.gameObject.SetActive(true);
        }
        if (cur_page >= max_page)
        {
            m_pobjRightBtn.gameObject.SetActive(false);

        }
        else
        {
            m_pobjRightBtn.gameObject.SetActive(true);
        }
        // Only the target changes here; FixedUpdate does the sliding.
        list_Posx = 996 - 996 * cur_page;               // 目标X坐标
        for (int i = 0; i < points.Length; i++)
        {
            // Num copies i so each async callback sets its own dot and not the loop's final index.
            int Num = i;
            if (Num == cur_page - 1)
            {
                ResourceSystem.LoadAsync("UIAtlas/CoopMaze/ui_point", (asset) => { points[Num].mainTexture = asset as Texture; });
            }
            else
            {
                ResourceSystem.LoadAsync("UIAtlas/CoopMaze/ui_point_dark", (asset) => { points[Num].mainTexture = asset as Texture; });
            }
        }
    }

    /// <summary>
    /// 固定刷新，控制滚动
    /// </summary>
    void FixedUpdate()
    {
        
        // Moves list_Seed (30) units per fixed step and snaps once it is within that distance:
        // going from 0 to -996 it reaches -990 after 33 steps, then snaps to -996.
        float x = m_pobjList.transform.localPosition.x;
        if (x > list_Posx)
        {
            if (x - list_Posx> list_Seed)
            {
                m_pobjList.transform.localPosition = new Vector3(x - list_Seed, 0, 0);
            }
            else
            {
                m_pobjList.transform.localPosition = new Vector3(list_Posx, 0, 0);
            }
        }
        else
        {
            if (list_Posx - x > list_Seed)
            {
                m_pobjList.transform.localPosition = new Vector3(x + list_Seed, 0, 0);
            }
            else
            {
                m_pobjList.transform.localPosition = new Vector3(list_Posx, 0, 0);
            }
        }
    }

    /// <summary>
    /// 点击左按钮
    /// </summary>
    void pageLeft()
    {
        isMove = true;
        // isMove is set now and cleared waitTime seconds later by the scheduled callback.
        GameClient.Instance.NextTick(() =>
        {
            isMove = false;
        }, waitTime);
        if (cur_page > 1)
        {
            cur_page--;
            refreshBtn();
        }
    }

    /// <summary>
    /// 点击右按钮
    /// </summary>
    void pageRight()
    {
       GameClient.Instance.NextTick(() =>
       {
           isMove = false;
       }, waitTime);
        // Mirrors pageLeft in the other direction, bounded by max_page.
        if (cur_page < max_page)
        {
            cur_page++;
            refreshBtn();
        }
    }
    #endregion
}
