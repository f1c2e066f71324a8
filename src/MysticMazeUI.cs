/*
 * Mystic maze window. It requests the maze state from GameServer, builds one large item under
 * m_MyMaze and one sub-maze item per m_Mazes entry from prefabs loaded asynchronously, and runs a
 * countdown while every sub-maze is open. OnLoad replies go to OnAckGetMysticMaze, which creates
 * the items. OnRefresh replies go to OnAckGetMysticMaze2, which re-initialises the items already
 * in m_objs, so those items must already exist. OnClickAdd buys more countdown time, and OnAckAdd
 * adds it.
 */
using UnityEngine;

public class MysticMazeUI : UIWindow
{
    /// <summary>
    /// Anchor per sub-maze. Entry n shows server key n + 2.
    /// </summary>
    public GameObject[] m_Mazes = new GameObject[7];
    /// <summary>
    /// Slot 0 holds the large item and slot n + 1 holds the item for m_Mazes[n]. Slots fill in as
    /// the prefabs finish loading.
    /// </summary>
    private GameObject[] m_objs = new GameObject[8];
    public GameObject m_objT;
    public StringIDLabel m_labelT;
    public GameObject m_MyMaze;
    public UITexture m_bk;

    private int m_n32BuyLeft;
    private string m_strCash;
    /// <summary>
    /// Realtime at which the countdown of m_n32Total seconds started. Update derives the remaining
    /// seconds from it.
    /// </summary>
    private float m_fSTime;
    /// <summary>
    /// Remaining seconds as last computed. OnAckAdd extends the countdown from this value.
    /// </summary>
    private int m_n32Time;
    private int m_n32Total;
    private int m_n32Buy;
    private bool m_bEnter;
    private int m_n32Layer = 1;
    private int m_n32lastAddTime;
    private Effect m_pobjEffect;

    public int GetLayer()
    {
        return m_n32Layer;
    }

    protected override void OnLoad(UISystem.Navigation op)
    {
        // OnAckGetMysticMaze ends the loading with OnLoadOK on both the failure and the success
        // path.
        op.startLoading = true;
        GameServer.Instance.Request("maze.php?do=ShowMysticMaze", null,
            OnAckGetMysticMaze);

        //开启幻化塔引导  id:7
        if (UserData.Instance.Info.GetFreshStep("7") < 7)
        {
            // Marks guide 7 as being at step 7. The server is sent "7_7", and the local step is
            // set right away without waiting for the reply, whose result is ignored.
            WWWForm form = new WWWForm();
            form.AddField("FreshStep", 7.ToString() + "_" + 7.ToString());
            GameServer.Instance.Request("user.php?do=EditFresh", form,
                (GameServer.Response res) =>
                {
                    if (res.NetError)
                        return;
                });
            Singleton<GuideSystem>.Instance.RemoveGuide("7");
            UserData.Instance.Info.SetFreshStep("7", 7);
        }

        //开启幻化塔引导  id:8
        if (UserData.Instance.Info.GetFreshStep("8") < 3)
        {
            // Same pattern for guide 8, step 3, sent as "8_3".
            WWWForm form = new WWWForm();
            form.AddField("FreshStep", 8.ToString() + "_" + 3.ToString());
            GameServer.Instance.Request("user.php?do=EditFresh", form,
                (GameServer.Response res) =>
                {
                    if (res.NetError)
                        return;
                });
            Singleton<GuideSystem>.Instance.RemoveGuide("8");
            UserData.Instance.Info.SetFreshStep("8", 3);
        }
    }

    protected override void OnRefresh(UISystem.Navigation op)
    {

        // A refresh reuses the items already in m_objs and creates no new ones.
        GameServer.Instance.Request("maze.php?do=ShowMysticMaze", null,
          OnAckGetMysticMaze2);
        UISystem.Instance.StartLoading(gameObject);
    }

    protected override void OnHide(UISystem.Navigation op)
    {
        // The effect from Open is destroyed if it is still playing when the window hides. Its
        // completion callback clears the field otherwise.
        if (m_pobjEffect != null)
        {
            Destroy(m_pobjEffect.gameObject);
            m_pobjEffect = null;
        }
    }

    void Open()
    {
        // Dims m_bk to half grey and plays the effect above the large item. Once the effect
        // reports completion, it adds a TweenColor that brings m_bk back to white and names
        // CCalled as its finish call.
        m_bk.color = new Color(0.5f, 0.5f, 0.5f);
        Effect.Create("Skill/EF_ShenMiZhiTa01", delegate (Effect effect) {
            effect.transform.parent = m_MyMaze.transform;
            m_pobjEffect = effect;
            effect.transform.localPosition = new Vector3(0, 0, -5);
            effect.SetCallback(()=> { 
                m_pobjEffect = null;
                TweenColor tween = m_bk.gameObject.AddComponent<TweenColor>();
                tween.from = new Color(0.5f,0.5f,0.5f);
                tween.to = new Color(1,1,1);
                tween.callWhenFinished = "CCalled";
            });
        });
    }
    /// <summary>
    /// Removes the TweenColor added in Open, so a later Open can add a fresh one.
    /// </summary>
    void CCalled()
    {
        Destroy(m_bk.gameObject.GetComponent<TweenColor>());
    }

    void OnAckGetMysticMaze(GameServer.Response res)
    {
        if (!res.Success || res.NetError)
        {
            UISystem.Instance.OnLoadOK(this.gameObject);
            UISystem.Instance.Backward(gameObject);
            return;
        }

        //子迷宫开启状态
        bool open = true;
        // open stays true only if every sub-maze key from 2 to m_Mazes.Length + 1 reports a
        // nonzero value. For example, with seven entries the keys are 2 to 8.
        for (int n = 0; n < m_Mazes.Length; n++)
        {
            if (int.Parse(res.Data["subMazeInfo"][(n + 2).ToString()].ToString()) == 0)
                open = false;
        }

        //幻化塔
        ResourceSystem.LoadAsync("GUI/MysticMaze/myMazeItem", delegate (Object prefab) {
            // This runs when the prefab has loaded, which can be after this method returns. That
            // is why m_objs[0] is null-checked below.
            m_objs[0] = Instantiate(prefab) as GameObject;
            m_objs[0].transform.parent = m_MyMaze.transform;
            m_objs[0].transform.localScale = Vector3.one;
            m_objs[0].transform.localPosition = new Vector3(0, 0, -5);
            m_objs[0].GetComponent<mazeItem>().Init(open, this.gameObject);

        });

        //子迷宫
        for (int n = 0; n < m_Mazes.Length;n++)
        {
            // Copies n so that each load callback uses its own index and not the loop variable's
            // final value.
            int i = n;
            ResourceSystem.LoadAsync("GUI/MysticMaze/mazeItem", delegate (Object prefab) {
                m_objs[i + 1] = Instantiate(prefab) as GameObject;
                m_objs[i + 1].transform.parent = m_Mazes[i].transform;
                m_objs[i + 1].transform.localScale = Vector3.one;
                m_objs[i + 1].transform.localPosition = new Vector3(0, 0, -5);
                // Flag 1 or 0 from subMazeInfo gives the item its open or closed look. i + 2 is
                // also passed as the map ID the item looks up.
                m_objs[i + 1].GetComponent<mazeItem>().Init(int.Parse(res.Data["subMazeInfo"][(i + 2).ToString()].ToString()), i + 2,this.gameObject);
                if(int.Parse(res.Data["subMazeInfo"][(i + 2).ToString()].ToString()) == 0)
                {
                    open = false;
                }
            });
        }

        //get开启状态 和到期时间
        if (open == false)
        {
            // Any closed sub-maze hides the countdown and marks the large item closed. Otherwise
            // Open plays and the countdown starts from the expire seconds.
            m_objT.SetActive(false);
            if (m_objs[0] != null)
                m_objs[0].GetComponent<mazeItem>().Init(false , this.gameObject);
        }
        else
        {
            Open();
            m_objT.SetActive(true);
            SetT(int.Parse(res.Data["expire"].ToString())); 
            if(m_objs[0] != null)
                m_objs[0].GetComponent<mazeItem>().Init(true,this.gameObject);
        }

        // These purchase fields feed OnClickAdd and OnAckAdd. The layer is handed to items through
        // GetLayer.
        m_n32BuyLeft = int.Parse(res.Data["restTime"].ToString());
        m_strCash = res.Data["cash"].ToString();
        m_n32Layer = int.Parse(res.Data["layer"].ToString());
        m_n32lastAddTime = int.Parse(res.Data["addTime"].ToString());

        UISystem.Instance.OnLoadOK(this.gameObject);
    }


    void SetT(int t)
    {
        // A t of zero or less hides m_objT and leaves the previous countdown fields unchanged.
        if (t <= 0)
        {
            m_objT.SetActive(false);
            return;
        }
        m_objT.SetActive(true);
        m_n32Time = t;
        m_n32Total = t;
        m_fSTime = Time.realtimeSinceStartup;
        m_labelT.text = ShowTime(t);
    }

    /// <summary>
    /// Formats seconds as HH:MM:SS and drops the hours field when it is zero. For example, 3725
    /// gives 01:02:05, 125 gives 02:05 and 36000 gives 10:00:00.
    /// </summary>
    string ShowTime(int t)
    {
        string time = null;
        //hours为小时数（1小时=3600秒），minutes为分钟数，seconds为秒数
        string hours = (t / 3600).ToString();
        string minutes = ((t % 3600) / 60).ToString();
        string seconds = ((t % 3600) % 60).ToString();

        if (hours.Length >= 2)
        {
            time += hours + ":";
        }

        else if (hours != "0" && hours.Length == 1)
        {
            time += "0" + hours + ":";
        }

        //分钟 60=1分钟
        if (minutes.Length == 2)
        {
            time += minutes + ":";
        }

        else
        {
            time += "0" + minutes + ":";
        }

        //秒为单位
        if (seconds.Length == 2)
        {
            time += seconds;
        }

        else
        {
            time += "0" + seconds;
        }

        return time;
    }

    void Update()
    {
        if (!m_objT.activeSelf)
        {
            return;
        }

        // Remaining seconds are recomputed from realtime each frame. For example, a total of 600
        // started 90.4 s ago gives (int)509.6 = 509.
        m_n32Time = (int)(m_n32Total - (Time.realtimeSinceStartup - m_fSTime));
        if (m_n32Time > 0)
        {
            m_objT.SetActive(true);
            m_labelT.text = ShowTime(m_n32Time);
            return;
        }

        // On expiry the countdown is cleared and all items switch to their closed state locally,
        // without asking the server.
        m_n32Total = 0;
        m_n32Time = 0;

        m_objT.SetActive(false);

        for (int i = 0; i < m_Mazes.Length; i++)
        {
            m_objs[i + 1].GetComponent<mazeItem>().Init(0, i + 2, this.gameObject); 
        }
        m_objT.SetActive(false);
        m_objs[0].GetComponent<mazeItem>().Init(false,this.gameObject);
    }

    void OnAckGetMysticMaze2(GameServer.Response res)
    {
        if (!res.Success || res.NetError)
        {
            UISystem.Instance.OnLoadOK(this.gameObject);
            UISystem.Instance.Backward(gameObject);
            return;
        }

        bool open = true;
        for (int i = 0; i < m_Mazes.Length; i++)
        {
            // Unlike the first reply handler, this one re-initialises the existing items directly
            // and reads each flag in the same pass as the open check.
            m_objs[i + 1].GetComponent<mazeItem>().Init(int.Parse(res.Data["subMazeInfo"][(i + 2).ToString()].ToString()), i + 2, this.gameObject);
            if (int.Parse(res.Data["subMazeInfo"][(i + 2).ToString()].ToString()) == 0)
            {
                open = false;
            }
        }
        if (open == false)
        {
            m_objT.SetActive(false);
            m_objs[0].GetComponent<mazeItem>().Init(false, this.gameObject);
        }
        else
        {
            Open();
            m_objT.SetActive(true);
            SetT(int.Parse(res.Data["expire"].ToString()));
            if (m_objs[0] != null)
                m_objs[0].GetComponent<mazeItem>().Init(true, this.gameObject);
        }

        m_n32BuyLeft = int.Parse(res.Data["restTime"].ToString());
        m_strCash = res.Data["cash"].ToString();
        m_n32Layer = int.Parse(res.Data["layer"].ToString());
        m_n32lastAddTime = int.Parse(res.Data["addTime"].ToString());

        UISystem.Instance.OnLoadOK(this.gameObject);
    }



    void OnClickMysticMaze()
    {
    }

    void OnClickAdd()
    {
        // m_n32BuyLeft holds the purchases left; at zero only a notice is shown.
        if (m_n32BuyLeft <= 0)
        {
            //次数用完
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
             delegate (UIMessageBox layer)
             {


                 layer.GetComponent<AlphaBox>().Init("mystic_nochance", "dialog_sclose");


             });
            return;
        }

        //购买时间
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelRechargeBoxPrefab",
            delegate (UIMessageBox layer)
            {
                AgreeCancelRechargeBox box = layer.GetComponent<AgreeCancelRechargeBox>();
                // The box shows the time added per purchase in minutes, for example addTime 1800
                // shows 30, along with the current cash.
                box.Init("mystic_buytime", (m_n32lastAddTime / 60).ToString(), m_strCash);
                box.SetCallback(delegate (int ret)
                {
                    // Only ret 1 sends the purchase. Any other answer does nothing.
                    if (ret == 1)
                    {
                        UISystem.Instance.StartLoading(gameObject);
                        GameServer.Instance.Request("maze.php?do=BuyTime", null,
                        OnAckAdd);
                    }
                });
            });
    }

    void OnAckAdd(GameServer.Response res)
    {
        // Loading ends before the result is checked, so a failed purchase only ends the loading
        // state.
        UISystem.Instance.OnLoadOK(this.gameObject);

        if (!res.Success || res.NetError)
        {
            return;
        }
        // Extends from the seconds still remaining, so 120 left plus 1800 restarts the countdown
        // at 1920. addTime is replaced by the server's value only afterwards, for the next
        // purchase.
        SetT(m_n32Time + m_n32lastAddTime);
        m_n32BuyLeft = int.Parse(res.Data["restTime"].ToString());
        m_strCash = res.Data["cash"].ToString();
        m_n32lastAddTime = int.Parse(res.Data["addTime"].ToString());
        UserData.Instance.RequestUserInfo();
    }

    void OnBackButton()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
