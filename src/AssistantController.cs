/*
 * Drives a Live2D companion character. It loads an interaction config from the server into
 * ScenesDic, then steps through scenes: each scene can set an Animator transition, change Mood,
 * say a line with optional voice, and offer up to three reply buttons. Update clears the
 * transition bools every frame. It calls playScene at once when a tap, reply or forced notice is
 * pending, and otherwise once per finished animation loop. The next scene comes from the first
 * pending reply, tap or notice, then the current scene's mood-ranged EndJump, then standby. Timers
 * set up after the first config poll player state for trigger events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Live2D;
using Live2D.Cubism.Framework.Json;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Live2D.Cubism.Core;
using System;
using Live2D.Cubism.Framework.UserData;
using DG.Tweening;
using LitJson;
using UnityEngine.Networking;
using Random = System.Random;

public class AssistantController : MonoBehaviour
{
    /// <summary>
    /// Found in Start; UpDateMouth writes into its parameter list.
    /// </summary>
    CubismModel _model;
    /// <summary>
    /// Lets Update fire playScene once when the current Animator state completes a loop; it is
    /// re-armed when normalizedTime drops below 1 or reaches 2.
    /// </summary>
    bool isFirstFinish = true;
    Animator anim;
    /// <summary>
    /// Stays false until the initial scene has played; while false, Update calls playScene every
    /// frame to retry the welcome.
    /// </summary>
    bool welcome = false;
    JsonData InteractionData = new JsonData();///交互配置数据
    Dictionary<string, JsonData> ScenesDic = new Dictionary<string, JsonData>();///场景字典  键是场景的名称   值是场景数据
    string scenesName = "";///场景名称
    /// <summary>
    /// An empty JsonData until a scene is found, so every Contains check on it fails and nothing
    /// plays.
    /// </summary>
    JsonData scenesData = new JsonData();  
    /// <summary>
    /// Smoothed loudness carried between frames by UpDateMouth.
    /// </summary>
    float vol;
    int sampleRate;
    /// <summary>
    /// Interleaved PCM data of the last voiced line, filled by Talk. It stays null until the first
    /// voiced line, which keeps UpDateMouth idle.
    /// </summary>
    float[] samples;
    int idx;
    float startTime;
    /// <summary>
    /// Last sample index already averaged, so each frame reads only the samples played since the
    /// previous frame.
    /// </summary>
    int lastIndex;
    bool open = true;
    /// <summary>
    /// Rate per second at which vol may fall toward a quieter average.
    /// </summary>
    public float closeSpeed =  1f;
    public float openSpeed = 1f;
    /// <summary>
    /// Gain on vol before it reaches the model parameter; an average of 0.1 becomes 0.75.
    /// </summary>
    public float multiple = 7.5f;

    /// <summary>
    /// Set by User_Choice so Update plays the reply at once instead of waiting for the animation
    /// loop; playScene clears it.
    /// </summary>
    bool isDialogClick = false;
    /// <summary>
    /// userChoice, clickRole and notice are pending-request flags, each paired with a target scene
    /// name below; playScene consumes at most one per call, in this order.
    /// </summary>
    bool userChoice = false;
    bool clickRole = false;
    bool notice = false;

    /// <summary>
    /// True once the player has opened a trigger event in the current timer interval;
    /// checkUserInfoChange stays silent until UpDateInteraction clears it.
    /// </summary>
    bool hasShowInteraction = false;

    /// <summary>
    /// Set only for notices queued with judge false, so Update plays them without waiting for the
    /// loop end.
    /// </summary>
    bool isClickInteraction = false;
    string userChoiceScenes = "";
    string clickRoleScenes = "";
    string noticeScenes = "";
    
    /// <summary>
    /// Snapshots taken when the timers start; -1 means none yet, and the &gt; 0 checks skip the
    /// comparison until one exists.
    /// </summary>
    int _Rank = -1;
    int _Level = -1;

    public GameObject m_pobjDiaologPanel;
    public GameObject[] m_pobj_Btn = new GameObject[3];
    public GameObject m_pobjContent;
    public UILabel[] m_Lab_Btn = new UILabel[3];
    /// <summary>
    /// Scene that opened the dialog. DialogSelect reads its choices from here because scenesData
    /// may already have moved on.
    /// </summary>
    string dialogScenes = "";

    void Start()
    {
        _model = this.FindCubismModel();
        anim = GetComponent<Animator>();
        // Both panels are hidden before the request, so nothing shows until OnInteraction delivers
        // the config.
        m_pobjTips.gameObject.SetActive(false);
        m_pobjDiaologPanel.gameObject.SetActive(false);
        GameServer.Instance.Request("kanban.php?do=Interaction", null, OnInteraction);
    }

    private int _mood = -1;
    public int Mood
    {
        get
        {
            // A negative stored value counts as unset and is reloaded from UserData. Only the
            // returned value is clamped: a stored 120 with max 100 reads as 100 but stays 120 in
            // the field.
            int ret = _mood;
            if (ret < 0)
            {
                _mood = UserData.Instance.Info.MoodValue;
                ret = UserData.Instance.Info.MoodValue;
            }

            if (ret > UserData.Instance.Info.MoodValueMax)
            {
                ret = UserData.Instance.Info.MoodValueMax;
            }

            if (ret < UserData.Instance.Info.MoodValueMin)
            {
                ret = UserData.Instance.Info.MoodValueMin;
            }

            return ret;
        }

        set
        {
            // The stored value is clamped here, so Mood += 15 from 95 with max 100 stores 100.
            _mood = value;
            if (_mood > UserData.Instance.Info.MoodValueMax)
            {
                _mood = UserData.Instance.Info.MoodValueMax;
            }
            
            if (_mood < UserData.Instance.Info.MoodValueMin)
            {
                _mood = UserData.Instance.Info.MoodValueMin;
            }
        }
    }

    private void Update()
    {
        // Read before this frame's bools change, so the loop check below sees the state the
        // Animator reached last frame.
        AnimatorStateInfo AnimState = anim.GetCurrentAnimatorStateInfo(0);
        // Every transition bool lasts one frame. The Animator evaluates after Update and can take
        // a transition set by playMotion, but the bool is cleared again before it could retrigger.
        ResetAllAnimator();
        // A pending tap, reply or forced notice skips the wait. Before the welcome, this retries
        // every frame until the config and character are ready.
        if (!welcome || clickRole || isClickInteraction || isDialogClick)
        {
            playScene();
        }
        
        // normalizedTime counts loops of the current state, so 1 means the clip's first pass has
        // ended. This is where the next scene starts if none was forced sooner.
        if (AnimState.normalizedTime>= 1)
        {
            if (isFirstFinish)
            {
                playScene();
                isFirstFinish = false;
            }

            if (AnimState.normalizedTime >= 2)
            {
                isFirstFinish = true;
            }
            
        }
        else
        {
            isFirstFinish = true;
        }
    }

    private void LateUpdate()
    {
        UpDateMouth();
    }

    /// <summary>
    /// Callback for both the initial config request and the mood upload; each successful response
    /// rebuilds the scene table.
    /// </summary>
    void OnInteraction(GameServer.Response res)
    {
	    // Failed or data-less responses leave the previous config and scenes in place.
	    if (res.NetError || (!res.Success)) return;
        if (!res.Body.Contains("data")) return;
		JsonData resp = res.Data;
        InteractionData = resp;
        // Dictionary.Add throws if an entry in Scenes already uses one of the event keys added
        // below.
        ScenesDic.Clear();
        foreach (DictionaryEntry data in (IDictionary) resp["Scenes"])
        {
            ScenesDic.Add(data.Key.ToString(),resp["Scenes"][data.Key.ToString()]);
        }

        // Each trigger event present is stored under an "Event"-suffixed key, which the polling
        // and click code look up. Absent events have no key, and Notice ignores them.
        if (resp["TriggerEvent"].Contains("BattleFailed"))
        {
            ScenesDic.Add("BattleFailedEvent",resp["TriggerEvent"]["BattleFailed"]);
        }

        if (resp["TriggerEvent"].Contains("SalaryCountLimit"))
        {
            ScenesDic.Add("SalaryCountEvent",resp["TriggerEvent"]["SalaryCountLimit"]);
        }
        
        if (resp["TriggerEvent"].Contains("FriendApplyNum"))
        {
            ScenesDic.Add("FriendApplyNumEvent",resp["TriggerEvent"]["FriendApplyNum"]);
        }
        if (resp["TriggerEvent"].Contains("Rank"))
        {
            ScenesDic.Add("RankEvent",resp["TriggerEvent"]["Rank"]);
        }
        if (resp["TriggerEvent"].Contains("TowerdupStatus"))
        {
            ScenesDic.Add("TowerdupStatusEvent",resp["TriggerEvent"]["TowerdupStatus"]);
        }
        if (resp["TriggerEvent"].Contains("SecretLandStatus"))
        {
            ScenesDic.Add("SecretLandStatusEvent",resp["TriggerEvent"]["SecretLandStatus"]);
        }
        if (resp["TriggerEvent"].Contains("PveStatus"))
        {
            ScenesDic.Add("PveStatusEvent",resp["TriggerEvent"]["PveStatus"]);
        }
        if (resp["TriggerEvent"].Contains("BossStatus"))
        {
            ScenesDic.Add("BossStatusEvent",resp["TriggerEvent"]["BossStatus"]);
        }
        if (resp["TriggerEvent"].Contains("Energy"))
        {
            ScenesDic.Add("EnergyEvent",resp["TriggerEvent"]["Energy"]);
        }
        if (resp["TriggerEvent"].Contains("Level"))
        {
            ScenesDic.Add("LevelEvent",resp["TriggerEvent"]["Level"]);
        }
        

        // Later responses only refresh data; the timers and rank and level snapshots are set up
        // once.
        if (IsInvoking("checkUserInfoChange")) return;
        _Rank = UserData.Instance.Info.Rank;
        _Level = UserData.Instance.Info.Level;
        
        // With TimeInterval 30, checks run at 2 s, 31 s, 60 s and so on, and hasShowInteraction is
        // cleared at 30 s, 60 s and so on.
        int loopTime = int.Parse(resp["TimeInterval"].ToString());
	    InvokeRepeating("checkUserInfoChange", 2f,(loopTime-1));//设置定时器；
	    InvokeRepeating("UpDateInteraction", loopTime,loopTime);//设置定时器；

    }

    void playScene()
    {
        // Requests queued while another window is on top wait here until the main interface is top
        // again.
        if (!MainInterface.Instace.isTopWindow) return;
        if (!welcome)
        {
            // The welcome waits for the interaction config, which arrives after the model is shown.
            if(MainInterface.Instace.m_YourWife.CurrentID == "10" && ScenesDic.Count > 0)
            {
                // Set first so this branch runs only once.
                welcome = true;
                scenesName = UserData.Instance.Info.InitKanBanType;
                // scenesName is set even if the type is missing from ScenesDic, and this is what
                // later unlocks ChangeScenes.
                if (ScenesDic.ContainsKey(scenesName))
                {
                    scenesData = ScenesDic[scenesName];
                }

                playMotion();
                // The line is delayed 0.2 s after the motion starts.
                GameClient.Instance.NextTick(() => {
                    Talk();
                }, 0.2f);
                return;
            }            
        }
        else
        {
            if (userChoice)
            {
                isDialogClick = false;
                ChangeScenes(userChoiceScenes);
                userChoice = false;
                playMotion();
                Talk();
                return;
            }
            if (clickRole)
            {
                clickRole = false;
                ChangeScenes(clickRoleScenes);
                playMotion();
                Talk();
                return;
            }
            if (notice)
            {
                isClickInteraction = false;
                ChangeScenes(noticeScenes);
                notice = false;
                playMotion();
                Talk();
                return;
            }
            // With nothing pending, EndJump picks the next scene by Mood; standby is used when
            // nothing matches or the scene has no EndJump.
            if (scenesData.Contains("EndJump"))
            {
                string sceneName = SelectEndJump(scenesData["EndJump"]);
                if (sceneName != "")
                {
                    ChangeScenes(sceneName);
                    playMotion();
                    Talk();
                }
                else
                {
                    ChangeScenes("standby");
                    playMotion();
                    Talk();
                }
            }
            else
            {
                ChangeScenes("standby");
                playMotion();
                Talk();
            }
        }
    }

    void playMotion()
    {
        // Callers set scenesData through ChangeScenes before calling this, since Action, Point and
        // UserChoice are all read from it.
        AnimatorStateInfo AnimState = anim.GetCurrentAnimatorStateInfo(0);
        if (scenesData.Contains("Action"))
        {
          string motion=  getMotionByAction(scenesData["Action"].ToString());
          // "1_1" is the idle request: the character only returns to state 01 if it is elsewhere.
          if (motion == "1_1")
          {
              if (!AnimState.IsName("01"))
              {
                  BackToIdle();                
              }
          }
          else
          {
              if (!AnimState.IsName("01"))
              {
                  BackToIdle();                
              }
              // The N_1 bool from BackToIdle and this 1_N bool are set in the same frame; both are
              // cleared on the next Update.
              anim.SetBool(motion, true);
          }
        }

        if (scenesData.Contains("Point"))
        {
            // Goes through the clamped setter, so Mood 50 with Point 5 becomes 55, and is then
            // uploaded if the gain is large enough.
            Mood += int.Parse(scenesData["Point"].ToString());
            changMoodToSever();
        }
        ShowDialog();
    }

    void ResetAllAnimator()
    {
        // Clears the 26 bools for motions 2 to 14 in both directions; 1_1 is never set, so it is
        // not listed.
        anim.SetBool("1_2", false);
        anim.SetBool("2_1",false);
        
        anim.SetBool("1_3", false);
        anim.SetBool("3_1",false);
        
        anim.SetBool("1_4", false);
        anim.SetBool("4_1",false);
        
        anim.SetBool("1_5", false);
        anim.SetBool("5_1",false);
        
        anim.SetBool("1_6", false);
        anim.SetBool("6_1",false);
        
        anim.SetBool("1_7", false);
        anim.SetBool("7_1",false);
        
        anim.SetBool("1_8", false);
        anim.SetBool("8_1",false);
        
        anim.SetBool("1_9", false);
        anim.SetBool("9_1",false);
        
        anim.SetBool("1_10", false);
        anim.SetBool("10_1",false);
        
        anim.SetBool("1_11", false);
        anim.SetBool("11_1",false);
        
        anim.SetBool("1_12", false);
        anim.SetBool("12_1",false);
        
        anim.SetBool("1_13", false);
        anim.SetBool("13_1",false);
        
        anim.SetBool("1_14", false);
        anim.SetBool("14_1",false);
    }

    void BackToIdle()
    {
        // For states 02 to 14 this sets the matching N_1 bool. In state 01, or any unnamed state,
        // nothing is set.
        AnimatorStateInfo AnimState = anim.GetCurrentAnimatorStateInfo(0);
        if (AnimState.IsName("01"))
        {
            return;
        }
        else if (AnimState.IsName("02"))
        {
            anim.SetBool("2_1",true);
        }
        else  if (AnimState.IsName("03"))
        {
            anim.SetBool("3_1",true);
        }
        else if (AnimState.IsName("04"))
        {
            anim.SetBool("4_1",true);
        }
        else if (AnimState.IsName("05"))
        {
            anim.SetBool("5_1",true);
        }
        else if (AnimState.IsName("06"))
        {
            anim.SetBool("6_1",true);
        }
        else if (AnimState.IsName("07"))
        {
            anim.SetBool("7_1",true);
        }
        else if (AnimState.IsName("08"))
        {
            anim.SetBool("8_1",true);
        }
        else if (AnimState.IsName("09"))
        {
            anim.SetBool("9_1",true);
        }
        else if (AnimState.IsName("10"))
        {
            anim.SetBool("10_1",true);
        }
        else if (AnimState.IsName("11"))
        {
            anim.SetBool("11_1",true);
        }
        else if (AnimState.IsName("12"))
        {
            anim.SetBool("12_1",true);
        }
        else if (AnimState.IsName("13"))
        {
            anim.SetBool("13_1",true);
        }
        else if (AnimState.IsName("14"))
        {
            anim.SetBool("14_1",true);
        }
    }

    void OnClickHead()
    {
        // Wrappers selecting the head or body branch of ClickHeadBody.
        ClickHeadBody(true);
    }
    void OnClickBody()
    {
        ClickHeadBody(false);
    }

    void ClickHeadBody(bool head)
    {
        // Uses the current scene's tap map. The part's entry is an EndJump that picks a scene by
        // Mood and queues it through Click_Role. Scenes without the entry ignore the tap, and
        // changMoodToSever runs whether or not a scene matched.
        if (scenesData.Contains("tap") && scenesData["tap"].Count > 0)
        {
            if (head)
            {
                if (scenesData["tap"].Contains("head"))
                {
                    string sceneName = SelectEndJump(scenesData["tap"]["head"]);
                    if (sceneName != "")
                    {
                        Click_Role(sceneName);     
                    }
                    changMoodToSever();
                    return;
                }

            }
            else
            {
                if (scenesData["tap"].Contains("body"))
                {
                    string sceneName = SelectEndJump(scenesData["tap"]["body"]);
                    if (sceneName != "")
                    {
                        Click_Role(sceneName);     
                    }
                    changMoodToSever();
                }            
            }
        }
    }

    void Talk()
    {
        if (scenesData.Contains("message") && scenesData["message"].Count>0)
        {
            // One random entry of the message list is used; a missing or empty list says nothing.
            int talkIndex = new Random().Next(0, scenesData["message"].Count);//随机取一条
            string message = scenesData["message"][talkIndex]["dialogue"].ToString();
            if (scenesData["message"][talkIndex].Contains("dubbing"))
            {
                var word = scenesData["message"][talkIndex]["dubbing"].ToString();
                // An empty dubbing name plays no voice and leaves the previous samples and clock
                // untouched.
                if (word != "")
                {
                    AudioClip clip = ResourceSystem.Load<AudioClip>("Live2D/Voice/" + word);               
                    // All channels' samples are copied once so UpDateMouth can read them each
                    // frame without touching the clip.
                    samples = new float[clip.samples * clip.channels];
                    clip.GetData(samples, 0);
                    sampleRate = clip.frequency;
                    MainInterface.Instace.m_YourWife.live2DMusic(clip);
                    // Resetting the clock and cursor starts mouth sync at the clip's start,
                    // together with playback.
                    idx = 0;
                    startTime = Time.time;
                    lastIndex = 0;
                }
            }
            if (message != "")
            {
                MainInterface.Instace.m_YourWife.Live2DTalk(message);
            }  
        }
    }

    void UpDateMouth()
    {
        {
            if (null != samples)
            {
                // With sampleRate 44100, 0.5 s after start gives index 22050. Past the end the
                // index is clamped to the last element, so the value stops changing.
                int idx = (int) ((Time.time - startTime) * sampleRate);
                if (idx >= samples.Length)
                    idx = samples.Length - 1;
                // No new samples, such as within the same frame time or after the clip ends,
                // leaves the parameter unchanged.
                if (idx <= lastIndex)
                    return;
                float value = 0f;
                for (int i = lastIndex + 1; i < idx; i++)
                {
                    value += Mathf.Abs(samples[i]);
                }
			
                // With lastIndex 100 and idx 200, samples 101 to 199 are summed and divided by
                // 100.
                value /= idx - lastIndex;
                if (vol > value)
                {
                    // Falling: vol drops by closeSpeed per second, e.g. 0.3 becomes 0.284 at speed
                    // 1 and 16 ms, but never below the new average or 0.
                    vol -= closeSpeed * Time.deltaTime;
                    if (vol < value)
                        vol = value;
                    if (vol < 0)
                        vol = 0;
                }
                else
                {
                    // Rising: vol ends equal to the average at once, so the mouth opens without
                    // delay.
                    vol += openSpeed * Time.deltaTime;
                    if (vol > value)
                        vol = value;
                    vol = value;
                }
			
                lastIndex = idx;
                {
                    // The index refers to the model's own parameter order.
                    _model.Parameters[18].Value = vol * multiple;
                }
            }
        }
    }

    string getMotionByAction(string action)
    {
        // Maps Action "N" to bool "1_N" for 1 to 14; any other value falls back to "1_1", the idle
        // case in playMotion.
        switch (action)
        {
            case "1":
                return "1_1";
            case "2":
                return "1_2";
            case "3":
                return "1_3";
            case "4":
                return "1_4";      
            case "5":
                return "1_5";  
            case "6":
                return "1_6";  
            case "7":
                return "1_7";  
            case "8":
                return "1_8";  
            case "9":
                return "1_9";  
            case "10":
                return "1_10";  
            case "11":
                return "1_11";  
            case "12":
                return "1_12";  
            case "13":
                return "1_13";   
            case "14":
                return "1_14";                                                                                                
            default:
                return "1_1";
        }
    }

    public void OnDialog1()
    {
        // Reply slots 0, 1 and 2. ShowDialog enables only buttons that have an entry, so id stays
        // inside the list.
        DialogSelect(0);
    }
    
    public void OnDialog2()
    {
        DialogSelect(1);
    }
    
    public void OnDialog3()
    {
        DialogSelect(2);
    }

    public void DialogSelect(int id)
    {
        // KeyNotFoundException if dialogScenes is not in ScenesDic. The panel closes below whether
        // or not a scene matched.
        JsonData dialog = ScenesDic[dialogScenes]["UserChoice"][id];
        string sceneName = SelectEndJump(dialog["EndJump"]);
        if (sceneName != "")
        {
            User_Choice(sceneName);
        }
        m_pobjDiaologPanel.gameObject.SetActive(false);
    }

    public string SelectEndJump(JsonData EndJump)
    {
        // Each EndJump key is a scene name and its value an inclusive "min_max" Mood range. The
        // first entry enumerated whose range holds Mood wins: {"a":"0_49","b":"50_100"} with Mood
        // 50 gives "b". An empty map or no match gives "". Values must be two integers joined by
        // an underscore, or parsing throws.
        string scenesName = "";
        if (EndJump.Count == 0)
        {
            return scenesName; 
        }

        foreach (DictionaryEntry endJump in (IDictionary) EndJump)
        {
            string[] moodRange = EndJump[endJump.Key.ToString()].ToString().Split('_');
            if (Mood >= int.Parse(moodRange[0]) && Mood <= int.Parse(moodRange[1]))
            {
                return endJump.Key.ToString();
            }
        }

        return scenesName;

    }

    public void User_Choice(string _scenesName)
    {
        // isDialogClick makes the next Update play the reply; another call before then replaces
        // the target.
        isDialogClick = true;
        userChoice = true;
        userChoiceScenes = _scenesName;
    }

    public void Click_Role(string _scenesName)        
    {       
        // The first tap wins; later taps are ignored until playScene consumes it.
        if (!clickRole)
        {
            clickRole = true;
            clickRoleScenes = _scenesName;            
        }
    }
   
    public void Notice(string _scenesName,bool judge = true)
    {
        // Unknown scenes are dropped. With judge true, as from the timer checks, a pending notice
        // is kept and plays at the loop end. With judge false, the notice always replaces the
        // pending one and plays on the next Update.
        if (!ScenesDic.ContainsKey(_scenesName))
        {
            return ;
        }
        if (!notice||!judge)
        {
            notice = true;
            noticeScenes = _scenesName;
            if (!judge)
            {
                isClickInteraction = true;
            }
        }
    }

    public void ChangeScenes(string _scenesName)
    {
        // Does nothing until scenesName is non-empty, which first happens in the welcome branch.
        // An unknown name still updates scenesName but keeps the old scenesData, so that scene
        // replays.
        if (scenesName != "")
        {
            scenesName = _scenesName;
            if (!ScenesDic.ContainsKey(scenesName))
            {
                Debug.Log("找到不到名字为："+scenesName + "的场景，请确认配置中是否缺少" + scenesName+ "场景");
                return;
            }
            scenesData = ScenesDic[scenesName];
            if (scenesData.Contains("endtime"))
            {
                // endtime is in milliseconds: 2500 schedules ForceChangeScenesToEndJump after 2.5
                // s. Every entry into such a scene schedules its own call, and none is cancelled.
                float time = float.Parse(scenesData["endtime"].ToString());
                time = time / 1000;
                GameClient.Instance.NextTick(ForceChangeScenesToEndJump, time);
            }
        }
    }

    void ForceChangeScenesToEndJump()
    {
        
        // Reads scenesData when the timer fires, which may be a later scene than the one that
        // scheduled it; with no match, the scene stays.
        if (scenesData.Contains("EndJump"))
        {
            string sceneName = SelectEndJump(scenesData["EndJump"]);
            if (sceneName != "")
            {
                ChangeScenes(sceneName);
                playMotion();
                Talk();
            }
        }
    }
    
    /// <summary>
    /// Indicator shown while a trigger event is waiting to be opened.
    /// </summary>
    public GameObject m_pobjTips;
    void checkUserInfoChange()
    {
        // Checks in a fixed priority. The first hit queues its scene with judge true and leaves
        // the indicator on; no hit hides it.
        if (!MainInterface.Instace.isTopWindow) return;
        if (hasShowInteraction)
        {
            return;
        }
        m_pobjTips.gameObject.SetActive(true);
        // isFightFail stays set until the player opens the event, so this check repeats each
        // interval until then.
        if (MainInterface.Instace.isFightFail)
        {
            Notice("BattleFailedEvent");
            return;
        }
        if (UserData.Instance.Info.SalaryCountLimit > 0)
        {
            Notice("SalaryCountEvent");
            return;
        }
        if (UserData.Instance.Info.FriendApplyNum > 0)
        {
            Notice("FriendApplyNumEvent");
            return;
        }
        // The rank snapshot changes only in OnClickInteraction, so a rank change keeps firing
        // until opened.
        if (_Rank>0&&_Rank!=UserData.Instance.Info.Rank)
        {
            Notice("RankEvent");
            return;
        }
        if (UserData.Instance.Info.TowerdupStatus > 0)
        {
            Notice("TowerdupStatusEvent");
            return;
        }
        if (UserData.Instance.Info.SecretLandStatus > 0)
        {
            Notice("SecretLandStatusEvent");
            return;
        }
        if (UserData.Instance.Info.PveStatus > 0)
        {
            Notice("PveStatusEvent");
            return;
        }
        if (UserData.Instance.Info.BossStatus > 0)
        {
            Notice("BossStatusEvent");
            return;
        }
        if (UserData.Instance.Info.Energy > UserData.Instance.Info.EnergyMax)
        {
            Notice("EnergyEvent");
            return;
        }
        if (_Level>0&&_Level!=UserData.Instance.Info.Level)
        {
            Notice("LevelEvent");
            return;
        }
        m_pobjTips.gameObject.SetActive(false);
    }

    public void UpDateInteraction()
    {
	    hasShowInteraction = false;
    }
    
    public void OnClickInteraction()
    {
        // Same priority order as checkUserInfoChange, so the event opened is the one the indicator
        // announced.
        m_pobjTips.gameObject.SetActive(false);
        if (!hasShowInteraction)
        {
            hasShowInteraction = true;
            if (MainInterface.Instace.isFightFail)
            {
                JumpTriggerEvent("BattleFailedEvent");
                // Clearing the flag and refreshing the snapshots below stops these events from
                // repeating once opened.
                MainInterface.Instace.isFightFail = false;
                return;
            }
            if (UserData.Instance.Info.SalaryCountLimit > 0)
            {
                JumpTriggerEvent("SalaryCountEvent");
                return;
            }
            if (UserData.Instance.Info.FriendApplyNum > 0)
            {
                JumpTriggerEvent("FriendApplyNumEvent");
                return;
            }
            if (_Rank>0&&_Rank!=UserData.Instance.Info.Rank)
            {
                JumpTriggerEvent("RankEvent");
                _Rank = UserData.Instance.Info.Rank;
                return;
            }
            if (UserData.Instance.Info.TowerdupStatus > 0)
            {
                JumpTriggerEvent("TowerdupStatusEvent");
                return;
            }
            if (UserData.Instance.Info.SecretLandStatus > 0)
            {
                JumpTriggerEvent("SecretLandStatusEvent");
                return;
            }
            if (UserData.Instance.Info.PveStatus > 0)
            {
                JumpTriggerEvent("PveStatusEvent");
                return;
            }
            if (UserData.Instance.Info.BossStatus > 0)
            {
                JumpTriggerEvent("BossStatusEvent");
                return;
            }
            if (UserData.Instance.Info.Energy > UserData.Instance.Info.EnergyMax)
            {
                JumpTriggerEvent("EnergyEvent");
                return;
            }
            if (_Level>0&&_Level!=UserData.Instance.Info.Level)
            {
                JumpTriggerEvent("LevelEvent");
                _Level = UserData.Instance.Info.Level;
                return;
            }
        }

        //打断主动触发的if
        if (scenesData.Contains("Talk")&&scenesData["Talk"].Count>0 &&
            scenesData["Talk"][0].Contains("EndJump"))
        {
            // Reached when an event was already opened this interval or none matched. The first
            // Talk entry's EndJump picks a scene by Mood and forces it.
            string sceneName = SelectEndJump(scenesData["Talk"][0]["EndJump"]);
            if (sceneName!="")
            {
                Notice(sceneName,false);    
            }            
        }

    }

    public void JumpTriggerEvent(string event_name)
    {
        // Resolves an event to a scene and forces it with judge false. An empty name, unknown
        // event or missing jump does nothing.
        if (event_name != "")
        {
            if (ScenesDic.ContainsKey(event_name))
            {
                JsonData triggerEvent = ScenesDic[event_name];
                if (triggerEvent.Contains("jump"))
                {
                    // These two events nest by player level, with "min-max" keys separated by a
                    // dash, before the mood EndJump. The others hold the EndJump directly.
                    if (event_name == "LevelEvent" || event_name == "BattleFailedEvent")
                    {
                        var jump = triggerEvent["jump"];
                        if (jump.Count != 0)
                        {
                            foreach (DictionaryEntry data in (IDictionary)jump)
                            {
                                // Level 12 matches "10-19". Every matching range queues a notice,
                                // and judge false replaces any earlier one, so the last match
                                // enumerated wins.
                                string[] levelRange = data.Key.ToString().Split('-');
                                if (UserData.Instance.Info.Level >= int.Parse(levelRange[0]) &&
                                    UserData.Instance.Info.Level <= int.Parse(levelRange[1]))
                                {
                                    JsonData EndJump = jump[data.Key.ToString()];
                                    string target = SelectEndJump(EndJump);
                                    if (target != "")
                                    {
                                        Notice(target, false);
                                    }
                                }

                            }
                        }
                    }
                    else
                    {
                        string target = SelectEndJump(triggerEvent["jump"]);
                        if (target != "")
                        {
                            Notice(target, false);
                        }
                    }
                }

            }
        }
    }
    
    public void ShowDialog()
    {
        // While the panel is open, a new scene's choices do not replace the ones shown.
        if (m_pobjDiaologPanel.gameObject.activeInHierarchy) return;
        if (!scenesData.Contains("UserChoice")) return;
        if (scenesData["UserChoice"].Count > 0)
        {
            // All three slots are hidden first, then the first Count are filled; entries past the
            // third are not shown.
            for (int i = 0; i < 3; i++)
            {
                m_pobj_Btn[i].gameObject.SetActive(false);
                if (scenesData["UserChoice"].Count> i)
                {
                    m_Lab_Btn[i].text = scenesData["UserChoice"][i]["content"].ToString();
                    m_pobj_Btn[i].gameObject.SetActive(true);                    
                }
            }

            // The content's y position depends on the count: -60 for one, 0 for two, 70 for three
            // or more.
            if (scenesData["UserChoice"].Count == 1)
            {
                m_pobjContent.transform.localPosition = new Vector3(285, -60, 0);
            }else if (scenesData["UserChoice"].Count == 2)
            {
                m_pobjContent.transform.localPosition = new Vector3(285, 0, 0);
            }
            else
            {
                m_pobjContent.transform.localPosition = new Vector3(285, 70, 0);
            }

            // Lets DialogSelect read the choices of this scene later.
            dialogScenes = scenesName;
            m_pobjDiaologPanel.gameObject.SetActive(true);
        }
    }

    public void changMoodToSever()
    {
        // Sends only when Mood exceeds the server's MoodValue by more than 10. From 50, a Mood of
        // 61 sends and 60 does not; drops never send. OnInteraction handles the reply.
        if (Mood - UserData.Instance.Info.MoodValue > 10)
        {
            WWWForm form = new WWWForm();
            form.AddField("Mood", Mood);
            GameServer.Instance.Request("kanban.php?do=KanBanConf", form, OnInteraction);        
        }
    }
}
