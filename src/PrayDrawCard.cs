/*
 * Runs one draw and shows its result. The static Init stores the draw type, the single/ten flag
 * and the animation choice, then opens the window. OnLoad sends a BuyPackage request, and
 * OnDrawGoods builds one result item per returned entry. While isCall is false, Update polls the
 * Animator frame through AnimatorData, which plays the tracks, reveals the buttons and opens a
 * card window for rarity "1" results; ShowResult skips this and reveals everything at once.
 * SelectType and SelectItem keep the decompose marks, the two override lists and the point label
 * in step. OnReceive then sends those lists, and OnReceiveAwardData either closes the window or
 * starts another draw.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
///
/// GUI/Pray/PrayDrawCard
/// </summary>
public class PrayDrawCard : UIWindow
{   

    /// <summary>
    /// The Spine skeleton's AnimationName is switched between the "loop", "show3", "loop(xunhuan)"
    /// and "kaixiang" states by the press and release handlers.
    /// </summary>
    public Spine.Unity.SkeletonAnimation animationObj;
    /// <summary>
    /// The Animator's speed is 0 while idle and 1 while playing; AnimatorData reads its current
    /// clip and progress to time every reveal step.
    /// </summary>
    public Animator animatiorObj;

    public UIGrid m_grid;
    /// <summary>
    /// Index 0 is the receive button and index 1 the continue button; each has a "bg" child whose
    /// BoxCollider is switched off while a request is pending.
    /// </summary>
    public GameObject[] m_pobjBtn;
    public GameObject itemPrefeb;
    public UITexture[] m_texTips;
    /// <summary>
    /// One PrayTrack per result slot. A single draw always uses index 2, and a multi-result draw
    /// uses index i for result i, so there must be at least as many tracks as results.
    /// </summary>
    public GameObject[] TrackPrefeb;
    public GameObject m_pobjContinueBtn;
    public GameObject m_pobjDecomposeSetting;
    public UILabel m_labDecomposePoint;
    public GameObject m_pobjBg;
    public GameObject m_pobjCamera;
    public AudioSource m_pobjAudio;
    /// <summary>
    /// ProductId of each rarity "1" result. A non-empty list holds the buttons back until the card
    /// window has been opened, and its ids are joined for that window.
    /// </summary>
    private List<JsonData> Ur_List = new List<JsonData>();
    /// <summary>
    /// Grid index of each rarity "1" result, used to find the item and hide its UR background once
    /// it is revealed.
    /// </summary>
    private List<JsonData> Ur_IdList = new List<JsonData>();
    /// <summary>
    /// Ids whose default was "not decomposed" but which the player checked; UndividedList holds the
    /// opposite case. Both go to the server as overrides of the defaults.
    /// </summary>
    private List<string> DecomposeList = new List<string>();
    private List<string> UndividedList = new List<string>();
    /// <summary>
    /// Default decompose flag of each item in grid order. OnDrawGoods fills it from IsDefault,
    /// SelectType rebuilds it from the current marks, and SelectItem reads it at id-1.
    /// </summary>
    private JsonData itemState = new JsonData();
    /// <summary>
    /// These are static so Init can set them before the window instance exists; OnLoad and the
    /// continue-draw request both read them.
    /// </summary>
    static string drawType;  //单抽：单抽十连抽
    static int isPrayOnce;  //是否为单抽 1 单抽，2 十连抽
    static bool showAnimation;


    /*设置动画*/
    private float currentTime;
    /// <summary>
    /// AnimatorData recomputes these every polled frame from the Animator's first layer.
    /// </summary>
    private float length;
    private float frameRate;
    private float totalFrame;
    private int currentFrame;
    private float _lastClickedTime;

    /// <summary>
    /// Set from the server's isTenTimesBatch field. It chooses between playing every track or only
    /// track 2, and decides whether the continue button is shown.
    /// </summary>
    public bool isTen;

    /// <summary>
    /// PlayerPrefs keys made from the user's UID. Once a key is stored, OnReceive skips the
    /// confirmation box for that kind of claim.
    /// </summary>
    private string PrayReceiveTip;
    private string PrayTenCompanyTip;
    private bool isfirst;
    
    protected override void OnLoad(UISystem.Navigation op)
    {
        // Keeps the loading state active until OnDrawGoods calls OnLoadOK.
        op.startLoading = true;
        Singleton<PrayData>.Instance.isConsume = true;
        AudioSystem.Stop();
        m_pobjAudio.Play();
        // Freezes the chest animation until OnPressDrawCard sets the speed to 1.
        animatiorObj.speed = 0;
        m_pobjBtn[0].SetActive(false);
        m_pobjBtn[1].SetActive(false);
        m_texTips[0].gameObject.SetActive(true);
        m_texTips[1].gameObject.SetActive(false);
        m_pobjDecomposeSetting.SetActive(false);
        animationObj.AnimationName = "loop";

        WWWForm form = new WWWForm();
        form.AddField("TenTimesBatch", isPrayOnce);
        form.AddField("Type", drawType);
        GameServer.Instance.Request("Inori.php?do=BuyPackage", form, OnDrawGoods);
    }
    private void OnDrawGoods(GameServer.Response res)
    {

        // OnLoadOK runs before the Success check, so loading ends on failure as well; a failed
        // draw then navigates back.
        UISystem.Instance.OnLoadOK(this.gameObject);
        if (!res.Success)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }
        /*吧所有的东西显示出来*/
        Singleton<PrayData>.Instance.totalPoint = 0;
        // The server flag is compared through its string form "True". A single draw centres the
        // receive button because the continue button stays hidden.
        if (res.Body["isTenTimesBatch"].ToString()!="True")//单抽
        {
            isTen = false;
            m_pobjBtn[0].transform.localPosition = new Vector3(0, -250, 0);
        }
        else
        {
            isTen = true;

        }

        itemState.Clear();
        // Each child is detached before Destroy because Destroy only takes effect at the end of
        // the frame. Without the detach, childCount would never drop and this loop would not end.
        while (m_grid.transform.childCount > 0)
        {
            Transform Itwm = m_grid.transform.GetChild(0);
            Itwm.parent = null;
            GameObject.Destroy(Itwm.gameObject);
        }

        for (int i = 0; i < res.Data.Count; i++)
        {
            // Items start inactive at 0.4 scale. ShowResult activates them and tweens them to full
            // size.
            GameObject itemObj = Instantiate(itemPrefeb);
            itemObj.transform.parent = m_grid.transform;   
            itemObj.transform.localScale = new Vector3(0.4f, 0.4f, 0);
            itemObj.transform.localPosition =  new Vector3(0, 0, 0);
            itemObj.SetActive(false);
            Singleton<PrayData>.Instance.RerairtyPoint(res.Data[i]["RairtyId"].ToString());
            if (res.Data[i]["RairtyId"].ToString() == "1")
            {
                Ur_List.Add(res.Data[i]["ProductId"].ToString());
                Ur_IdList.Add(i);
            }
            // A lone result is named "2" and uses track 2, matching every Find("2") lookup in this
            // class. Otherwise the name is the index, so Find(i.ToString()) reaches result i.
            if (res.Data.Count == 1)
            {
                itemObj.name = "2"; //为了配合
                m_grid.transform.localPosition = new Vector3(-11,142,0);
                TrackPrefeb[2].GetComponent<PrayTrack>().Init(res.Data[i]["RairtyId"].ToString(), i);
            }
            else
            {
                itemObj.name = i.ToString();
                TrackPrefeb[i].GetComponent<PrayTrack>().Init(res.Data[i]["RairtyId"].ToString(), i);
            }
            // IsDefault decides from rarity, type and index whether the item starts marked for
            // decomposition. The same flag is stored in itemState and passed to the item together
            // with the SelectItem callback.
            bool isDefault = Singleton<PrayData>.Instance.IsDefault(res.Data[i]["RairtyId"].ToString(), res.Data[i]["Type"].ToString(), i);
            itemState.Add(isDefault);
            itemObj.GetComponent<PrayResultItem>().Init(res.Data[i], isDefault, Singleton<PrayData>.Instance.decomposePoint, i, SelectItem);
        }
        m_grid.repositionNow = true;
        m_grid.Reposition();
        m_labDecomposePoint.text = Singleton<PrayData>.Instance.totalPoint.ToString();  //分解积分
       

       /*自定义设置连续抽卡显示动画的地方*/
      if (showAnimation)
      {
          ShowResult();
      }
    }
  
    /// <summary>
    /// Opens the decompose settings box with the user's defaults; the chosen setting comes back
    /// through SelectType.
    /// </summary>
    private void OnClickDecomposeSetting()
    {
        UISystem.Instance.CreateMessageBox("GUI/Pray/DecomposeSetting", delegate(UIMessageBox box)
        {
            box.GetComponent<DecomposeSetting>().Init(Singleton<PrayData>.Instance.UserDefaultData,SelectType);
        });
    }

    /// <summary>
    /// Applies a chosen setting to every item. If nothing is selected, every decompose mark is
    /// hidden; otherwise each item refreshes against data. itemState is then rebuilt from the
    /// resulting marks, and the label shows the sum of the marked items' points, e.g. marked items
    /// worth 5 and 8 give "13".
    /// </summary>
    private void SelectType(JsonData data)
    {
        itemState.Clear();
        Singleton<PrayData>.Instance.selectTypeData = data;   //保存数据
        bool isSelectNone= Singleton<PrayData>.Instance.IsSelectNone(data);//是否全取消勾选
        int point = 0;
        for (int i = 0; i < m_grid.transform.childCount; i++)//单抽和连抽的区分
        {
            bool isActive;
            if (m_grid.transform.childCount != 1)
            {
                if (isSelectNone)
                {
                    m_grid.transform.Find(i.ToString()).GetComponentInChildren<PrayResultItem>().m_pobjDecompose.SetActive(false);

                }
                else
                {
                    m_grid.transform.Find(i.ToString()).GetComponentInChildren<PrayResultItem>().DecomposeRefresh(data);
                }
              isActive = m_grid.transform.Find(i.ToString()).GetComponentInChildren<PrayResultItem>().m_pobjDecompose.activeSelf;
            }
            else
            {
                if (isSelectNone)
                {
                    m_grid.transform.Find("2").GetComponentInChildren<PrayResultItem>().m_pobjDecompose.SetActive(false);
                }
                else
                {
                    m_grid.transform.Find("2").GetComponentInChildren<PrayResultItem>().DecomposeRefresh(data);
                }
                isActive= m_grid.transform.Find("2").GetComponentInChildren<PrayResultItem>().m_pobjDecompose.activeSelf;

            }
            itemState.Add(isActive);
            if (isActive)
            {
                point += m_grid.transform.Find(m_grid.transform.childCount != 1 ? i.ToString() : "2").GetComponentInChildren<PrayResultItem>().point;
            }
        }
        m_labDecomposePoint.text = point.ToString();  //分解积分
        //存储需要分解的id包括未勾选的id
        Singleton<PrayData>.Instance.SelectArray(isSelectNone, (ret)=>
        {
            if (ret == 1)
            {
                //分解取消value
                DecomposeList.Clear();
                UndividedList.Clear();
            }
        });
    }

    private void OnClickContinueDrawCard()
    {
        // The continue button's collider stays off until the confirmation box opens or a failed
        // claim re-enables it, so repeated clicks cannot send twice.
        PrayTenCompanyTip = "PrayTenCompanyTip" + UserData.Instance.Info.UID;
        m_pobjBtn[1].transform.Find("bg").GetComponent<BoxCollider>().enabled = false;
        OnReceive(false);
    }


    /// <summary>
    /// Callback from an item when the player toggles its mark; isRevise is the new checked state.
    /// The point total is rebuilt by scanning every mark. The new state is then compared with the
    /// default at itemState[id-1] to update the override lists. For example, id 3 with default
    /// decompose, when unchecked, goes into UndividedList; checking it again removes it, restoring
    /// the default.
    /// </summary>
    private void SelectItem(bool isRevise, int id)
    {
        Debug.LogWarning("Select--" + isRevise);

        int point = 0;//分解积分
        for (int i = 0; i < m_grid.transform.childCount; i++)
        {      
            if (m_grid.transform.childCount != 1)
            {
                if (m_grid.transform.Find(i.ToString()).GetComponentInChildren<PrayResultItem>().m_pobjDecompose.activeSelf)
                {
                    point += m_grid.transform.Find(i.ToString()).GetComponentInChildren<PrayResultItem>().point;
                }
            }
            else
            {
                if (m_grid.transform.Find("2").GetComponentInChildren<PrayResultItem>().m_pobjDecompose.activeSelf)
                {
                    point += m_grid.transform.Find("2").GetComponentInChildren<PrayResultItem>().point;
                }
            }

        }
        // Reads the stored default through its string form "True".
        bool isDecompose = itemState[id-1].ToString() =="True"; //是否可以分解的元素
        if (isDecompose && !isRevise)
        {
           //及分解也不勾选
            if (DecomposeList.Contains(id.ToString()))
            {
                DecomposeList.Remove(id.ToString());
            }
            UndividedList.Add(id.ToString());
        }
        else if(!isDecompose& isRevise)
        {     //不分解却勾选了
            if (UndividedList.Contains(id.ToString()))
            {
                UndividedList.Remove(id.ToString());
            }
            DecomposeList.Add(id.ToString());

        }
        else if (isDecompose && isRevise)  //正常的分解并且被修改
        {
            if (UndividedList.Contains(id.ToString()))
            {
                UndividedList.Remove(id.ToString());
            }
        }
        else if (!isDecompose && !isRevise)
        {
            if (DecomposeList.Contains(id.ToString()))
            {
                DecomposeList.Remove(id.ToString());
            }
        }
        m_labDecomposePoint.text = point.ToString();  //分解积分
    }

    //转换为数组
    private string OnSendString(List<string> list)
    {
        // Joins with "_" and no trailing separator: ["1","4","7"] gives "1_4_7", and an empty list
        // gives "".
        string content = "";
        for (int i = 0; i < list.Count; i++)
        {
            if (i == list.Count-1)
            {
                content += list[i].ToString();
            }
            else
            {
                content += list[i].ToString()+"_";
            }
        }
        return content;
    }

    private void OnReviseGoodsData()
    {
        string Undivided = OnSendString(UndividedList);
        string Decompose =OnSendString(DecomposeList);
        Debug.LogWarning("undivided" + Undivided);
        Debug.LogWarning("decompose"+Decompose);
        
        // The overrides are sent as "Decompose" and "unDecompose"; the result goes to
        // OnReceiveAwardData.
        WWWForm form = new WWWForm();
        form.AddField("Decompose", Decompose);
        form.AddField("unDecompose",Undivided);
        GameServer.Instance.Request("Inori.php?do=ReceivePurchaseAward", form, OnReceiveAwardData);
    }

    #region 领取
    private void OnClickReceive()
    {
        // Blocks repeat clicks on the receive button while the claim is pending.
        m_pobjBtn[0].transform.Find("bg").GetComponent<BoxCollider>().enabled = false;
        PrayReceiveTip = "PrayReceive" + UserData.Instance.Info.UID;
         OnReceive(true);
    }

    /// <summary>
    /// isfirst records which button started the claim so OnReceiveAwardData can choose between
    /// closing and drawing again. If the matching key is stored, the claim is sent at once.
    /// Otherwise a tips box opens: result 2 stores the key and sends, result 1 sends without
    /// storing it, and any other result sends nothing. Only the receive box shows the check text.
    /// </summary>
    private void OnReceive(bool _isfirst)
    {
        Debug.Log("_lastClickedTime");
        isfirst = _isfirst;
        if (_isfirst?PlayerPrefs.HasKey(PrayReceiveTip): PlayerPrefs.HasKey(PrayTenCompanyTip))
        {
            OnReviseGoodsData();
            return;
        }

        // The colliders are re-enabled here so the buttons work again if the box is dismissed
        // without sending.
        m_pobjBtn[0].transform.Find("bg").GetComponent<BoxCollider>().enabled = true;//一次点击有效
        UISystem.Instance.CreateMessageBox("GUI/Pray/PrayResult_Tips_MsgBox", delegate(UIMessageBox lay)
        {
            string content;
            if (_isfirst)
            {
              content= LanguageSystem.Instance.IDTable.GetUIString("Pray_PrayResult_Tips_MsgBox_Content1");
            }
            else
            {
                content= LanguageSystem.Instance.IDTable.GetUIString("Pray_PrayResult_Tips_MsgBox_Content2");
            }
            string check = LanguageSystem.Instance.IDTable.GetUIString("Pray_PrayResult_Tips_MsgBox_Tips");
            PrayResult_Tips_MsgBox box = lay.GetComponent<PrayResult_Tips_MsgBox>();
            
            m_pobjBtn[1].transform.Find("bg").GetComponent<BoxCollider>().enabled = true;
            box.Init(content, _isfirst?check:"", "", "", (ret) =>
            {
                if (ret == 2)
                {
                    if (_isfirst)
                    {
                        PlayerPrefs.SetString(PrayReceiveTip, "1");
                    }
                    else
                    {
                        PlayerPrefs.SetString(PrayTenCompanyTip, "1");
                    }
                    OnReviseGoodsData();
                }
                else if (ret == 1)
                {
                    OnReviseGoodsData();
                }
            });
        });
    }
    /// <summary>
    /// A failed claim re-enables both buttons so the player can retry. On success from receive, the
    /// award box opens and the window closes. On success from continue, the award box opens without
    /// its cancel button; its result 1 starts a new draw in this same window.
    /// </summary>
    private void OnReceiveAwardData(GameServer.Response res)
    {
        if (!res.Success)
        {
            m_pobjBtn[0].transform.Find("bg").GetComponent<BoxCollider>().enabled = true;
            m_pobjBtn[1].transform.Find("bg").GetComponent<BoxCollider>().enabled = true;
            return;
        }
        if (isfirst)
        {
            UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/SeasonReceiveAward", delegate(UIMessageBox box)
            {
                box.GetComponent<SeasonReceiveAward>().Init(res.Data);
            });
            UISystem.Instance.Backward(this.gameObject);
        }
        else
        {
            UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/SeasonReceiveAward", delegate(UIMessageBox box)
            {
                box.GetComponent<SeasonReceiveAward>().m_Cancel.gameObject.SetActive(false);
                box.GetComponent<SeasonReceiveAward>().Init(res.Data);
                box.GetComponent<SeasonReceiveAward>().OnCallBack((ret) =>
                {
                    if (ret == 1)
                    {
                        // The overrides belong to the claimed draw, so they are cleared before the
                        // next one.
                        UndividedList.Clear();
                        DecomposeList.Clear();
                        //连抽领取之后继续抽
                        WWWForm form = new WWWForm();
                        form.AddField("TenTimesBatch", isPrayOnce);
                        form.AddField("Type", drawType);
                        // Same request as OnLoad with the same static parameters; OnDrawGoods
                        // rebuilds the grid from the response.
                        GameServer.Instance.Request("Inori.php?do=BuyPackage", form, OnDrawGoods);//点击前往再次抽
                        m_pobjCamera.SetActive(true);
                        m_pobjBg.SetActive(false);
                        //把动画关闭掉
                        m_pobjBtn[0].SetActive(false);
                        m_pobjBtn[1].SetActive(false);
                        m_texTips[0].gameObject.SetActive(true);
                        m_texTips[1].gameObject.SetActive(false);
                        m_pobjDecomposeSetting.SetActive(false);
                        // Rewinds the chest animation to its start; the speed is set to 0 just
                        // below, so it waits for the next press.
                        animatiorObj.Play("ui_chouka_001", 0, 0);
                        AudioClip Clip = ResourceSystem.Load<AudioClip>("Sound/Pray_default");
                        PrayMusic(Clip);
                        for (int j = 0; j < TrackPrefeb.Length; j++)
                        {
                            string tensorTrack;
                            // Track state names: the last track uses "track_" plus its number and
                            // the others "track_0" plus theirs. With ten tracks, j=0 gives
                            // "track_01" and j=9 gives "track_10".
                            if (j == TrackPrefeb.Length - 1)
                            {
                                tensorTrack = "track_" + (j + 1);
                            }
                            else
                            {
                                tensorTrack = "track_0" + (j + 1);
                            }
                            TrackPrefeb[j].GetComponent<PrayTrack>().m_AnimatiorObj.Play(tensorTrack, 0, 0);
                            Debug.LogWarning("track_0" + (j + 1));
                        }
                        animationObj.AnimationName = "loop";
                        animatiorObj.speed = 0;
                        // The next draw's rarity "1" ids must start from an empty list.
                        Ur_List.Clear();
                        m_pobjContinueBtn.GetComponent<BoxCollider>().enabled = true;
                        m_pobjBtn[1].transform.Find("bg").GetComponent<BoxCollider>().enabled = true;
                    }
                });
            });
            
        }

    }


    #endregion

    private void OnPressDrawCard()
    {
        // Setting isCall to false restarts the per-frame polling in Update. The chest plays
        // "show3" and switches to the loop after 5.1 s.
        isCall = false;
        Debug.LogWarning("OnClickDrawCard");
        m_texTips[0].gameObject.SetActive(false);
        m_texTips[1].gameObject.SetActive(true);
        //播放动画
         animationObj.AnimationName = "show3";
         animatiorObj.speed = 1;
         GameClient.Instance.NextTick(() =>
                 {
                     animationObj.AnimationName = "loop(xunhuan)";
                     animatiorObj.speed = 0;
                 }, 5.1f);
    }

    /// <summary>
    /// Chooses how to reach "kaixiang": at once if the loop is already playing, after 5.1 s if
    /// "show3" is still running, and otherwise by switching to the loop first and opening 2.1 s
    /// later. The continue button is disabled in every case.
    /// </summary>
    private void OnReleaseDrawCard()
    {
        m_texTips[1].gameObject.SetActive(false);
        Debug.LogWarning("OnReleaseDrawCard");
        if (animationObj.AnimationName == "loop(xunhuan)")
        {
            animationObj.AnimationName = "kaixiang";
            animatiorObj.speed = 1;
        }
        else if (animationObj.AnimationName == "show3")
        {
            GameClient.Instance.NextTick(() =>
            {
                animationObj.AnimationName = "kaixiang";
                animatiorObj.speed = 1;
            }, 5.1f);
        }
        else
        {
            animationObj.AnimationName = "loop(xunhuan)";
            GameClient.Instance.NextTick(() =>
           {
               animationObj.AnimationName = "kaixiang";
               animatiorObj.speed = 1;
           }, 2.1f);
        }  
       m_pobjContinueBtn.GetComponent<BoxCollider>().enabled = false;
    }
    /// <summary>
    /// Entry point for opening a draw. It sets the statics first because OnLoad reads them when
    /// CreateWindow builds the window.
    /// </summary>
    public static void Init(string _type, int _isPrayOnce,bool _showAnimation=false)  //单抽或十连抽
    {
        drawType = _type;
        isPrayOnce = _isPrayOnce;
        showAnimation = _showAnimation;
        UISystem.Instance.CreateWindow("GUI/Pray/PrayDrawCard");
    }
    /// <summary>
    /// Gates the frame polling in Update. The reveal at frame 265 and ShowResult set it to true;
    /// OnPressDrawCard sets it back to false.
    /// </summary>
    private bool isCall;

    //动画监听
    void AnimatorData()
    {
            // normalizedTime runs from 0 to 1 over one pass and keeps growing on repeats.
            // totalFrame equals length × frameRate: a 10 s clip at 30 fps gives 300 frames, so 0.6
            // maps to frame 180, and 1.2 wraps to 360 % 300 = 60.
            currentTime = animatiorObj.GetCurrentAnimatorStateInfo(0).normalizedTime;	//获取动画进度 0~1
            length = animatiorObj.GetCurrentAnimatorClipInfo(0)[0].clip.length;//获取动画时长
            frameRate = animatiorObj.GetCurrentAnimatorClipInfo(0)[0].clip.frameRate;//获取动画的帧率
            totalFrame = length / (1 / frameRate);		//总帧数
            currentFrame = (int)(Mathf.Floor(totalFrame * currentTime) % totalFrame);//当前帧数
            //播放第一条轨迹
            if (currentFrame >= 165)
            {
                if (isTen)
                {
                    for (int i = 0; i < TrackPrefeb.Length; i++)
                    {
                        TrackPrefeb[i].GetComponent<PrayTrack>().Play();
                    }
                }
                else
                {
                    TrackPrefeb[2].GetComponent<PrayTrack>().Play();
                
                }
            }
            //按钮显示
            if (currentFrame >= 229)
            {
                // With any rarity "1" result, the buttons stay hidden here and are shown 2 s after
                // the card window opens.
                m_pobjBtn[0].SetActive(Ur_List.Count == 0);
                m_pobjBtn[1].SetActive(isTen? Ur_List.Count == 0:false);
                m_pobjDecomposeSetting.SetActive(Ur_List.Count == 0);
            }
            //显示背景
            if (currentFrame > 240)
            {
                m_pobjBg.SetActive(true);
            }
            if (currentFrame > 265)
            {
                // Joins the ids with "_", e.g. ["101","205"] gives "101_205". The window splits
                // them again: an id without "&" is looked up directly, with store level 10 if it
                // is a contract, and an id with "&" uses its first part with store level 15.
                string m_strCardIDs = "";
                m_pobjCamera.SetActive(false);
                // Polling stops here, so this block and the card window run once per draw.
                isCall = true;
                if (Ur_List.Count == 0)
                {
                    return ;
                }
                for (int i = 0; i < Ur_List.Count; i++)
                {
                    if (Ur_List.Count == 1)
                    {
                        m_strCardIDs = Ur_List[i].ToString();
                    }
                    else if (i == Ur_List.Count - 1)
                    {
                        m_strCardIDs += Ur_List[i].ToString();
                    }
                    else
                    {
                        m_strCardIDs += Ur_List[i].ToString() + "_";
                    }
                }
                UISystem.Instance.CreateWindow("GUI/CommonWindows/CardRuneBorn/CardRuneBornWindowPrefab", delegate(UIWindow layer)
                {
                    CardRuneBornWindow prayWindow = layer as CardRuneBornWindow;
                    prayWindow.m_pobjSkip.SetActive(false);
                    string[] strArr = m_strCardIDs.Split('_');
                    List<CardData> CardSortList = new List<CardData>();
                    foreach (string str in strArr)
                    {
                        string[] cardArr = str.Split('&');
                        if (cardArr.Length == 1)
                        {
                            CardData card = Singleton<CardDataBase>.Instance.GetCardForID(str);
                            if (card.isContract)
                            {
                                card.storeLevel = 10;
    
                            }
                            CardSortList.Add(card);
                        }
                        else
                        {
                            CardData m_rune = Singleton<CardDataBase>.Instance.GetCardForID(cardArr[0]);
                            m_rune.storeLevel = 15;
                            CardSortList.Add(m_rune);
    
                        }
                    }

                    prayWindow.PrayShowDrawCard(CardSortList);
                });
                //显示Ur
                GameClient.Instance.NextTick(() =>
                 {
                     m_pobjBtn[0].SetActive(true);
                     m_pobjBtn[1].SetActive(isTen);
                     m_pobjDecomposeSetting.SetActive(true);
                    for (int i = 0; i < Ur_IdList.Count; i++)
                    {
                           if (m_grid.transform.childCount != 1)
                           {
                               m_grid.transform.Find(Ur_IdList[i].ToString()).GetComponentInChildren<PrayResultItem>().m_texUrBg.gameObject.SetActive(false);
                           }
                           else
                           {
                               m_grid.transform.Find("2").GetComponentInChildren<PrayResultItem>().m_texUrBg.gameObject.SetActive(false);
                           }
                     }
                 }, 2f);

            }
    }

    //连抽直接显示
 public void ShowResult()
 {
     // Direct reveal: it sets the same end state that AnimatorData reaches at frame 265, but
     // without the card window or any delay.
     m_pobjContinueBtn.GetComponent<BoxCollider>().enabled = false;
     m_texTips[0].gameObject.SetActive(false);
     //把动画关闭
     m_pobjCamera.SetActive(false);
     isCall = true;
     m_pobjBtn[0].SetActive(true);
     m_pobjBtn[1].SetActive(isTen);
     m_pobjDecomposeSetting.SetActive(true);
     m_pobjBg.SetActive(true);


     // Each item is activated and scaled from 0.4 up to full size over 0.2 s.
     for (int i = 0; i < m_grid.transform.childCount; i++)
     {
         GameObject child = m_grid.transform.GetChild(i).gameObject;
        
         child.SetActive(true);
         TweenScale.Begin(child,0.2f,Vector3.one);  //缩放出来
     }
     //显示Ur
     for (int i = 0; i < Ur_IdList.Count; i++)
     {
         if (m_grid.transform.childCount != 1)
         {
             m_grid.transform.Find(Ur_IdList[i].ToString()).GetComponentInChildren<PrayResultItem>().m_texUrBg.gameObject.SetActive(false);
         }
         else
         {
             m_grid.transform.Find("2").GetComponentInChildren<PrayResultItem>().m_texUrBg.gameObject.SetActive(false);
         }
     }
 }
    /// <summary>
    /// Polls the animation only until a reveal sets isCall.
    /// </summary>
    private void Update()
    {
        if (isCall == false)
        {
            AnimatorData();
            
        }
    }
    //背景音效
    public void PrayMusic(AudioClip clip)
    {
        m_pobjAudio.clip = clip;
        m_pobjAudio.Play();
    }
}
