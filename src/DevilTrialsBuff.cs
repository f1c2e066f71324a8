/*
 * Runs the buff shop window. On load it asks the new or old gain endpoint, chosen by
 * MainInterface.Instace.isOldDevil, for the gain list, and OnGetDevilTrialsBuffList fills the cash
 * label, the refresh countdown, the item slots and the current-buff icon from the reply. The reply
 * is kept in data, and DevilTrialsBuffItem children change it after purchases through
 * setCurrentBuff and setCash. A refresh is sent only when the countdown has run out. Otherwise the
 * refresh button goes through the clear-cooldown prompt, and after a successful clear it resumes
 * the refresh through ifContinueRefreshBuffs. When Changed is true, OnRefresh reloads the list
 * once on returning to the window.
 */
using LitJson;
using UnityEngine;

public class DevilTrialsBuff : UIWindow
{
    public UIButton btn_refresh;    //刷新
    public UIButton btn_buff;   //显示当前状态的Buff
    public UIButton btn_return;
    public UIButton btn_clearCD;
    public UILabel cash;    //当前钻石数量
    public TimeCountdown count; //刷新剩余时间
    public GameObject[] buffs;  //当前所有Buff列表
    public UIGrid grid;
    public UISprite frame;
    public GameObject bg;
    /// <summary>
    /// Refresh cooldown length in seconds, counted from clearTimeSetAt. The time left is clearTime
    /// - (now - clearTimeSetAt), so for 60 set at 100s, at 130s there are 30 seconds left.
    /// </summary>
    private int clearTime;
    private float clearTimeSetAt;
    /// <summary>
    /// Set when a refresh click was blocked by the cooldown, so that a successful clear-cooldown
    /// reply runs the refresh.
    /// </summary>
    private bool ifContinueRefreshBuffs;

    /// <summary>
    /// Last gain-list reply. This class reads Cash, RefreshTime, RefreshCost, UserGain and
    /// CurrentGain from it, and child items write into it.
    /// </summary>
    public LitJson.JsonData data;
    public bool Changed { get; set; }

    protected override void OnLoad(UISystem.Navigation op)
    {
        // Keeps the loading indicator up until OnGetDevilTrialsBuffList calls OnLoadOK.
        op.startLoading = true;
        Changed = false;
        //刷新状态
        if(!MainInterface.Instace.isOldDevil) GameServer.Instance.Request(DevilTrialsUrl.NEW_DEVILTRIALS_GET_GAIN, null, OnGetDevilTrialsBuffList);
        else GameServer.Instance.Request(DevilTrialsUrl.DEVILTRIALS_GET_GAIN, null, OnGetDevilTrialsBuffList);
    }

    protected override void OnRefresh(UISystem.Navigation op)
    {
        if (Changed)
        {
            UISystem.Instance.StartLoading(gameObject);
            GameServer.Instance.Request(DevilTrialsUrl.DEVILTRIALS_DEFAULT, null, OnGetDevilTrialsBuffList);
            // Reset after sending, so one change causes only one reload.
            Changed = false;
        }
    }

    public void updateCDTime()
    {
        // Stores the start time so the time left can be computed on demand instead of by a timer
        // in this class.
        clearTimeSetAt = Time.realtimeSinceStartup;
        count.setTime(clearTime);
    }

    public void setCash(JsonData value)
    {
        // Cash is written into data before it is shown, because the purchase handlers do their
        // arithmetic on data["Cash"].
        data["Cash"] = value;
        cash.text = data["Cash"].ToString();
    }

    //设置状态图标
    public void setCurrentBuff(LitJson.JsonData d)
    {
        data["CurrentGain"] = d;
        UITexture currentBuffIcon = btn_buff.transform.Find("bg").GetComponent<UITexture>();
        GameObject nobuff = btn_buff.transform.Find("nobuff").gameObject;
        // The icon starts in the "no buff" state and switches only when CurrentGain and its GainId
        // are both present. The texture is filled in later by the async load callback.
        nobuff.SetActive(true);
        currentBuffIcon.gameObject.SetActive(false);
        if(data["CurrentGain"] != null && data["CurrentGain"]["GainId"] != null)
        {
            nobuff.SetActive(false);
            currentBuffIcon.gameObject.SetActive(true);
            ResourceSystem.LoadAsync("Imgs/anger/"+data["CurrentGain"]["GainId"]?.ToString(),(Object texture)=> {
                currentBuffIcon.mainTexture = texture as Texture;
            });
        }    
    }

    //效果刷新，收到新的Buff列表。
    private void OnGetDevilTrialsBuffList(GameServer.Response res)
    {
        // Called before the success check, so a failed request still clears the loading state.
        UISystem.Instance.OnLoadOK(gameObject);
        if (!res.Success)
            return;

        data = res.Data;
        cash.text = data["Cash"].ToString();    //剩余多少钻石

        // int.Parse throws if RefreshTime is not an integer.
        clearTime = int.Parse(data["RefreshTime"].ToString()); //刷新倒计时
        updateCDTime();

        //显示当前Buff列表
        for (int i = 0; i < buffs.Length; i++)
        {
            DevilTrialsBuffItem item = buffs[i].GetComponent<DevilTrialsBuffItem>();
            // A slot is shown only if a UserGain entry exists for it. With 4 slots and 3 gains,
            // slot 3 is hidden, and gains beyond the slot count are not shown.
            if (i < data["UserGain"].Count)
            {
                item.setData(data["UserGain"][i]);
                item.updateData();
                buffs[i].SetActive(true);
            }
            else
            {
                buffs[i].SetActive(false);
            }
        }

        //当前Buff状态
        setCurrentBuff(data["CurrentGain"]);
        
        // The grid cell is a third of the frame width, and the grid starts at the frame's left
        // edge plus 120 plus (w-240)/2. With a frame scale x of 900, w=300 and
        // pos.x=-450+120+30=-300.
        float w = frame.transform.localScale.x / 3;
        grid.cellWidth = w;
        Vector3 pos = grid.transform.localPosition;
        pos.x = -(frame.transform.localScale.x / 2) + 120 + ((w - 240) / 2);
        grid.transform.localPosition = pos;
        grid.Reposition();
    }

    //清除刷新CD成功
    private void OnClearDevilTrialsCD(GameServer.Response res)
    {
        if (res.Success)
        {
            // The Cash in the reply is subtracted from the local cash, so 500 - 50 leaves 450.
            data["Cash"] = int.Parse(data["Cash"].ToString()) - int.Parse(res.Data["Cash"].ToString());
            // Zeroing RefreshTime makes the countdown show 0 and lets the check in OnRefreshButton
            // pass right away.
            data["RefreshTime"] = "0";
            cash.text = data["Cash"].ToString();
            clearTime = int.Parse(data["RefreshTime"].ToString());
            updateCDTime();

            if (ifContinueRefreshBuffs)
            {
                // This goes to the request branch because clearTime is now 0.
                OnRefreshButton();
                ifContinueRefreshBuffs = false;
            }

            UserData.Instance.Info.Cash = int.Parse(data["Cash"].ToString());          
        }
        // Runs on failure too, so the loading state started in OnBuy always ends.
        UISystem.Instance.OnLoadOK(gameObject);
    }
    #region

    //刷新按钮点击回调
    private void OnRefreshButton()
    {
        // Time left that is zero or less sends a Type=Refresh request. Any time left sends the
        // user to the paid cooldown clear instead.
        if(clearTime - (Time.realtimeSinceStartup - clearTimeSetAt) <= 0)
        {
            UISystem.Instance.StartLoading(gameObject);
            WWWForm form = new WWWForm();
            form.AddField("Type", "Refresh");
            if (!MainInterface.Instace.isOldDevil)  GameServer.Instance.Request(DevilTrialsUrl.NEW_DEVILTRIALS_GET_GAIN, form, OnGetDevilTrialsBuffList);
            else GameServer.Instance.Request(DevilTrialsUrl.DEVILTRIALS_GET_GAIN, form, OnGetDevilTrialsBuffList);
        }
        else
        {
            ifContinueRefreshBuffs = true;
            OnClearCDButton();
            
        }
        
    }

    private void OnBuy(int value)
    {
        // Only a callback value of 1 from the confirm box sends the clear-cooldown request.
        if (value == 1)
        {
            UISystem.Instance.StartLoading(gameObject);
            if (!MainInterface.Instace.isOldDevil) GameServer.Instance.Request(DevilTrialsUrl.NEW_DEVILTRIALS_CLEAR_CD, null, OnClearDevilTrialsCD);
            else GameServer.Instance.Request(DevilTrialsUrl.DEVILTRIALS_CLEAR_CD, null, OnClearDevilTrialsCD);
        }
    }
    #endregion

    //清除刷新状态CD按钮
    private void OnClearCDButton()
    {
        if (clearTime - (Time.realtimeSinceStartup - clearTimeSetAt) > 0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelRechargeBoxPrefab",
                (UIMessageBox layer) =>
                {
                    AgreeCancelRechargeBox box = layer.GetComponent<AgreeCancelRechargeBox>();
                    // The box shows the clear price taken from RefreshCost.
                    box.Init("clearCoolTime", data["RefreshCost"].ToString());
                    box.SetCallback(OnBuy);
                });
        }
    }
    //点击返回
    private void OnReturnButton()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
