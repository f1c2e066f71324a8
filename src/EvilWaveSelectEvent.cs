/*
 * Shows one step of a random map event. Init reads stepInfo from the section JSON to fill the
 * speaker, dialogue, background and choice buttons; the buttons are rebuilt from the choose map
 * and centred over two frames. Update detects clicks through polygon colliders. A choice whose
 * NextStep maps to a handler in EvilWaveEventHandleFactory runs that handler, and any other choice
 * posts BlockActions and re-runs Init with the returned data. The current handler is kept so
 * OnAtop can let it react when this window is back on top, and PendingCount drives the loading
 * indicator.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
/// <summary>
/// 随机事件选项
/// </summary>
public class EvilWaveSelectEvent : UIWindow
{

    public GameObject EventButton;
    public UIGrid ButtonsGrid;
    public UILabel RoleLabel;
    public UILabel ExplainLabel;
    public UITexture BgTexture;
    public UILabel TokenLabel;
    public UILabel IntegralLabel;
    public UILabel TitleLabel;
    public UISprite TitleSprite;
    public Transform buttonCenter;
    public UILabel PropNumLabel;
    public GameObject Mask;

    /// <summary>
    /// Update shows the loading indicator while this is above zero and hides it once it falls to
    /// zero or below.
    /// </summary>
    public int PendingCount = 0;
    private bool showLoaing = false;

    #region //界面数据
    private string StepId;
    private string x;
    private string y;
    private string eventType;
    LitJson.JsonData m_SectionData;
    #endregion
    #region//交互数据
    private EvilWaveEventHandleBase currentEventHandle;
    #endregion
    /// <summary>
    /// The factory creates a new handler on each click, so state such as RevertSuccess lives only
    /// in the handler from the latest click.
    /// </summary>
    readonly EvilWaveEventHandleFactory EventFactory = new EvilWaveEventHandleFactory();
    protected override void OnLoad(UISystem.Navigation op)
    {
        OnMapDataChanged();
    }
    protected override void OnAtop(UISystem.Navigation op)
    { 
        // Lets the handler from the last click react when this window is back on top, such as the
        // revert handler showing its tip.
        if (currentEventHandle != null)
        {
            currentEventHandle.OnRefershSelectEventWindow();
        }
    }
    private void OnMapDataChanged()
    {

        TokenLabel.text = Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.Tokens.ToString();
        PropNumLabel.text = Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.PropNum.ToString();
        IntegralLabel.text = Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.Integral.ToString();
    }
    /// <summary>
    /// 重新初始化按钮显示
    /// </summary>
    public void ReInitButton()
    {
        // Rebuilds the buttons from the data center's section data, which the revert handler
        // updates before it calls this.
        InitButtons(Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.Data["stepInfo"]);
    }
  
    private bool isInitButton = true;
    public void Init(LitJson.JsonData data)
    {
        m_SectionData = data;
        x = m_SectionData["x"].ToString();
        y = m_SectionData["y"].ToString();
        LitJson.JsonData resInfo = m_SectionData["stepInfo"];
        eventType = resInfo["StepType"].ToString();
        StepId = resInfo["StepId"].ToString();
        RoleLabel.text = resInfo["StepName"].ToString();
        // The <PlayerID> placeholder is replaced with the player's nickname in both the name and
        // the dialogue.
        RoleLabel.text=RoleLabel.text.Replace("<PlayerID>", UserData.Instance.Info.NickName);
        ExplainLabel.text = resInfo["StepDialogue"].ToString();
        ExplainLabel.text = ExplainLabel.text.Replace("<PlayerID>", UserData.Instance.Info.NickName);
        string imgid = "SelectEventBg_" + resInfo["StepPerson"].ToString();
        // A cached texture is used directly; otherwise the background is hidden while the image
        // downloads and is added to the UserData cache on success.
        if (UserData.Instance.m_objTextureData.ContainsKey(imgid))
        {
            BgTexture.mainTexture = UserData.Instance.m_objTextureData[imgid];
        }
        else {
            string neUrl = "http://cdn.game.example/mkhx/fullimg/EvilWave/Role/" + imgid + ".png";
            BgTexture.gameObject.SetActive(false);
            WebRequest.GetUrl(neUrl, (res) =>
            {  
                // Unity's overloaded == reports a destroyed object as null, so a reply that
                // arrives after the window is gone is dropped.
                if (this == null)
                {
                    Debug.Log("evilwaveRoleBg Destroyed");
                    return;
                }

                // On a download error the background stays hidden.
                if (!string.IsNullOrEmpty(res.error)) {
                    return;
                }
                BgTexture.gameObject.SetActive(true);
                 Texture2D te = (res.downloadHandler as UnityEngine.Networking.DownloadHandlerTexture).texture;
                BgTexture.mainTexture = te;
                UserData.Instance.AddTexture(imgid, te);
            });

            
        }
        initTitle(eventType);
        InitButtons(resInfo);
        Mask.SetActive(false);
    }
    /// <summary>
    /// 设置标题栏内容
    /// </summary>
    /// <param name="eventType"></param>
    void initTitle(string eventType)
    {
        #region //设置标题
        TitleLabel.text = Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.LastBuildingName;
        // Types "1", "3" and "4" all use the same sprite; any other type keeps the current sprite.
        switch (eventType)
        {
            case "4":
                TitleSprite.spriteName = "juqing_icon";
                break;
            case "1":
                TitleSprite.spriteName = "juqing_icon";
                break;
            case "3":
                TitleSprite.spriteName = "juqing_icon";
                break;
        }
        #endregion
    }

    /// <summary>
    /// 初始化按钮
    /// </summary>
    /// <param name="stepinfo"></param>
    void InitButtons(LitJson.JsonData stepinfo)
    {
        GameObject buttonObj;
        EvilWaveEventSelectButton button;
        int count = 0;
        clearButtons();
        // One button per key in choose; the key becomes the button's index, and NeedCoins, when
        // present, goes to every button.
        JsonDataExtensions.GetKeyValue(stepinfo["choose"], (key, value) =>
        {
            buttonObj = GameObject.Instantiate(EventButton, ButtonsGrid.transform);
            button = buttonObj.GetComponent<EvilWaveEventSelectButton>();
            button.Init(this, Convert.ToInt32(key),value.ToString(),
                stepinfo.Contains("NeedCoins")? int.Parse(stepinfo["NeedCoins"].ToString()):0);
            buttonObj.gameObject.SetActive(true);
            count++;
        });
        #region//动态调整间距

        // Two choices get 200-wide cells and three or more get 165-wide cells.
        if (count <= 2)
        {
            ButtonsGrid.cellWidth = 200;
        }
        else
        {
            ButtonsGrid.cellWidth = 165;
        }
        #endregion

        // The first tick repositions the grid once the new buttons exist, and the second measures
        // its bounds for centring.
        GameClient.Instance.NextTick(() =>
        {
            #region  //调正水平中点
            ButtonsGrid.Reposition();
            GameClient.Instance.NextTick(() => {
                float buttonWidth=EventButton.transform.Find("bg").localScale.x;
                Bounds theBounds = NGUIMath.CalculateRelativeWidgetBounds(ButtonsGrid.transform, ButtonsGrid.transform);
                float width = theBounds.size.x;
                // Offsets the grid by half its width from buttonCenter plus half the button's x
                // scale: a centre at 0, width 330 and scale 150 give 0 - 165 + 75 = -90.
                ButtonsGrid.transform.localPosition = new Vector3(buttonCenter.localPosition.x - width / 2 + buttonWidth/2, ButtonsGrid.transform.localPosition.y);
                buttonCenter.gameObject.SetActive(false);
               
            });
            #endregion
        });
          
     
        
        
    }
    void clearButtons()
    {
        // Starts at 1, so the grid's first child is kept.
        for (int i = 1; i < ButtonsGrid.transform.childCount; i++)
        {
            Destroy(ButtonsGrid.transform.GetChild(i).gameObject);
        }
    }
    /// <summary>
    /// 点击按钮
    /// </summary>
    /// <param name="button"></param>
    void Button_OnClickButton(EvilWaveEventSelectButton button)
    {

        // The new handler replaces the previous one even when the factory returns null.
        currentEventHandle = EventFactory.GetEventHandle(button.NextStep);
        if (currentEventHandle != null)
        {
            currentEventHandle.DoHandle(this, button.Index.ToString(), m_SectionData);
            return;
        }
        
        // A choice without a handler goes straight to BlockActions with the button index as
        // ChooseId.
        WWWForm wwwForm = new WWWForm();
        wwwForm.AddField("MapId", Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.MapId);
        wwwForm.AddField("CoordinateX", x);
        wwwForm.AddField("CoordinateY", y);
        wwwForm.AddField("StepId", StepId);
        wwwForm.AddField("ChooseId", button.Index);
        UISystem.Instance.StartLoading(gameObject);
        GameServer.Instance.Request("evilWave.php?do=BlockActions", wwwForm, OnActionBack);
      
     }
     private void OnActionBack(GameServer.Response res)
     {
         UISystem.Instance.OnLoadOK(gameObject);
         if (!res.Success) { return; }
         // The data from DoActionOperation's callback re-runs Init on this same window.
         EvilWaveMap.DoActionOperation(res, (data) =>
         {
             Init(data);
         });
     }

    /// <summary>
    /// 冥想市的弹窗
    /// </summary>
    void doMeditate()
    {
        UISystem.Instance.CreateMessageBox("GUI/EvilWave/EvilWaveSelectedCard", UILayer.ZOrder.Layer_MessageBox_Low, box =>
        {
            box.GetComponent<SelectCards>().Init(SelectCards.ContentType.Meditate, false, null);
        });
    }


    void Update()
    {
        base.Update();
        // Clicks are handled only while isTopLayer is true, and the first collider that contains
        // the point wins.
        if (Input.GetMouseButtonDown(0) && isTopLayer)
        {
            // The UI camera converts the mouse position to world space so it can be tested against
            // the colliders.
            Vector3 mouPos = UICamera.currentCamera.ScreenToWorldPoint(Input.mousePosition);
            PolygonCollider2D[] colliders = ButtonsGrid.GetComponentsInChildren<PolygonCollider2D>();
            if (colliders.Length != 0)
            {
                for (int i = 0; i < colliders.Length; i++)
                {
                    if (colliders[i].OverlapPoint(mouPos))
                    {
                        Button_OnClickButton(colliders[i].GetComponentInParent<EvilWaveEventSelectButton>());
                        break;
                    }
                }
            }
        }
        if (PendingCount > 0 && !showLoaing)
        {
            UISystem.Instance.StartLoading(gameObject);
            showLoaing = true;
        }
        else if (PendingCount <= 0 && showLoaing)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            showLoaing = false;
        }

    }

    public void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject, null);
    }

    #region//处理地图中的随机事件
    public class EvilWaveEventHandleFactory {
        public EvilWaveEventHandleBase GetEventHandle(string NextStep)
        {
            // Step names must match exactly, case included; an unknown step returns null, and the
            // caller then falls back to BlockActions.
            switch (NextStep)
            {
                case step_meditate:
                    return new EvilWaveMeditateEventHandle();
                case step_revert:
                    return new EvilWaveRevertEventHandle();
                case step_nextMap:
                    return new EvilWaveNextMapEventHandle();
            }
            return null;
        }

       
    }

    private const string step_meditate = "meditate";
    private  const string step_revert = "revert";
    private const string step_nextMap = "NextMap";


#endregion
}
