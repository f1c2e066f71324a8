/*
 * Loads the poster girl profiles and their lines from the server, picks the current profile, loads
 * its picture, and shows or hides it with a typewriter-style talk bubble and voice clip. Init must
 * run first: it sets the static Controller, reads the saved volume and ID, and sends the request
 * whose reply, OnGetPosterData, fills the static profile list and calls LoadYourWife. The Volumn
 * and DefaultID statics act on the instance through Controller. Operating and m_bLoaded gate
 * FixedUpdate, which then drives Show from the guide state each physics step. Clicks go through
 * ClickedPosterGirl and OnClickYourWife to BeginTalk and the two talk coroutines.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using LitJson;

/// <summary>
/// This class handles talking of the poster girl.
/// </summary>
public class PosterGirlController : MonoBehaviour {
	public static MainInterface Instace;
	public UITexture m_texYourWife;
	/// <summary>
	/// Half-width in texture pixels of the square searched around a click; after each picture load
	/// it is clamped to between 0 and the larger texture side.
	/// </summary>
	public int m_nCheckArea;
	/// <summary>
	/// Step between sampled pixels in that square; clamped after load to between 1 and max(1,
	/// m_nCheckArea), so the search loops always advance.
	/// </summary>
	public int m_nCheckPrecision;
	public GameObject m_objTalkParent;
	public AudioSource m_audioPlayer;
	public bool m_bTest;
	public string m_strTestWords;
	private MainInterface m_mainInterface;

	#region Datas of yourwife.
	public enum Type
	{
		Default = 0,
		Greeting,
		Activity,
		Impatient,
	}
	/// <summary>
	/// SeRiFu holds only the line types the server sent with at least one entry, so callers check
	/// ContainsKey before indexing a type.
	/// </summary>
	public struct Profile
	{
		public string ID;
		public string Name;
		public Dictionary<Type, List<LitJson.JsonData>> SeRiFu;
	}
	/// <summary>
	/// Set by Init; the static Volumn and DefaultID setters leave the instance alone while this is
	/// null.
	/// </summary>
	public static PosterGirlController Controller { get; protected set; }
	public static List<Profile> PostGirlInfo { get { return _listKanBanInfo; } }
	static List<Profile> _listKanBanInfo = new List<Profile>();
	static float _fKanBanVolumn = 1f;
	public static float Volumn
	{
		get { return _fKanBanVolumn; }
		// Saves under "KanBanVolumn" and applies to the audio source only while shown; when
		// hidden, the Show setter applies the stored value the next time it turns on.
		set
		{
            if (_fKanBanVolumn == value)
            {
                return;
            }

            PlayerPrefs.SetFloat("KanBanVolumn", _fKanBanVolumn = value);
			if (Controller && Controller.Show)
            {
                Controller.m_audioPlayer.volume = value;
            }
		}
	}
    private static string _strDefaultID = "";
    public static string DefaultID
    {
        // Falls back to the first profile's ID, then to "1", when there is no controller or no
        // current ID.
        get
        {
            if ((!Controller) || string.IsNullOrEmpty(Controller.CurrentID))
            {
                if (_listKanBanInfo.Count>0)
                    return _listKanBanInfo[0].ID;
                else
                    return "1";
            }
            else
            {
                return Controller.CurrentID;
            }
        }

        set
        {
            // Compares against the saved ID, not CurrentID, and saves under a key built from the
            // user's UID.
            if (_strDefaultID == value)
            {
                return;
            }

            PlayerPrefs.SetString(UserData.Instance.Info.UID + "_KanBanID", _strDefaultID = value);

            if (Controller && Controller.CurrentID != value)
            {
                Controller.CurrentID = value;

                // When visible, voice, talk bubble and picture fade out over 0.3 s and m_bShow is
                // cleared directly, bypassing the Show setter.
                if (Controller.Show)
                {
                    Controller.m_bShow = false;

                    // ボイスと立ち絵の表示停止
                    TweenVolume.Begin(Controller.m_audioPlayer.gameObject, 0.3f, 0f).method = UITweener.Method.EaseInOut;
                    TweenAlpha.Begin(Controller.m_objTalkParent, 0.3f, 0f).method = UITweener.Method.EaseInOut;
                    TweenAlpha texWife =TweenAlpha.Begin(Controller.m_texYourWife.gameObject, 0.3f, 0f);

                    // UI
                    Controller.CloseTalk();
                    texWife.method = UITweener.Method.EaseInOut;

                    // A non-empty ID sets Operating, which makes the Show setter and FixedUpdate
                    // stand still; the reload waits for the picture fade to finish.
                    // LoadYourWife(null) does not clear Operating; within this class
                    // PrepareReloadYourWife does.
                    if ((Controller.Operating = !string.IsNullOrEmpty(value)))
                    {
                        Controller.m_mainInterface.SetYourWifeChanged();
                        texWife.onFinished = delegate (UITweener t) {
                            Controller.LoadYourWife(null);
                        };
                    }
                }
                else
                {
                    // When hidden, reloading right away is enough: FixedUpdate shows the picture
                    // once it is loaded.
                    Controller.LoadYourWife(null);
                }
            }
        }
    }

    public string CurrentID { get; protected set; }
    Dictionary<Type, List<LitJson.JsonData>> m_dicCurSeRiFu;
    string m_strServerKanBanID;
    string m_strCurTalk;
    UILabel m_labTalk;
    UnityEngine.Texture2D m_YourWife;
    /// <summary>
    /// Seconds the talk bubble stays open: the clip length, or 0.1 s per character plus 0.6 s
    /// without a clip. Typing subtracts 0.1 s per character.
    /// </summary>
    float m_fCurSeRiFuTime;
    int m_nClickCount;
    float m_fCounter;
    /// <summary>
    /// Idle limit; FixedUpdate rerolls it between 90 and 120 s each time it resets the click count.
    /// </summary>
    float m_fIdelTime = 90;

    bool m_bPanelOpening;
	public bool Operating { get; protected set; } // 換装中。
    public bool PanelOpening
    {
        get { return m_bPanelOpening; }
        // Scales the talk bubble to one or zero over 0.3 s, only when the value actually changes.
        protected set
        {
            if (m_bPanelOpening != value)
            {
                TweenScale.Begin(m_objTalkParent, 0.3f, (m_bPanelOpening = value) ? Vector3.one : Vector3.zero);
            }
        }
    }

    public bool IsTalking { get; protected set; }
    bool m_bLoaded;
    bool m_bGreeting;
    bool m_bShow;
    public bool isSkipGuide = false;
    public bool Show
    {
        get { return m_bShow; }
        protected set
        {
            // Ignored while Operating, so picture changes cannot be interrupted by show or hide
            // requests.
            if (m_bShow == value || Operating)
            {
                return;
            }

            // Assigns value && m_bLoaded, so asking to show before the picture has loaded stores
            // false and runs the turn-off branch.
            if (m_bShow = value && m_bLoaded)
            {
                #region Show
                // A leftover fade-out tween is removed first; otherwise it would keep pulling the
                // volume set below toward zero.
                TweenVolume tween = m_audioPlayer.GetComponent<TweenVolume>();
                if (tween)
                {
                    tween.enabled = false;
                    DestroyImmediate(tween);
                }
                m_audioPlayer.enabled = true;
                m_audioPlayer.volume = Volumn;

                // The bubble starts invisible and fades in over 0.7 s, while the picture appears
                // almost at once (0.05 s).
                m_objTalkParent.GetComponent<UIPanel>().alpha = 0f;
                TweenAlpha.Begin(m_texYourWife.gameObject, 0.05f, 1f).method = UITweener.Method.EaseInOut;
                TweenAlpha.Begin(m_objTalkParent, 0.7f, 1f).method = UITweener.Method.EaseInOut;

                // The greeting plays once per load, 0.1 s later, and never for ID "10".
                // m_bGreeting is cleared even when the profile has no greeting lines.
                if (m_bGreeting && CurrentID != "10")
                {
                    if (m_dicCurSeRiFu.ContainsKey(Type.Greeting))
                    {
                        GameClient.Instance.NextTick(delegate
                        {
                            BeginTalk(Type.Greeting);
                        }, 0.1f);

                    }

                    m_bGreeting = false;
                }
                #endregion Show
            }
            else
            {
                #region Turn off
                TweenVolume.Begin(Controller.m_audioPlayer.gameObject, 0.3f, 0f).method = UITweener.Method.EaseInOut;
                TweenAlpha.Begin(m_texYourWife.gameObject, 0.3f, 0f).method = UITweener.Method.EaseInOut;
                TweenAlpha.Begin(m_objTalkParent, 0.3f, 0f).method = UITweener.Method.EaseInOut;

                CloseTalk();
                #endregion Turn off
            }
        }
    }
    #endregion

    #region Initialization
    /// <summary>
    /// This method initiates data download.
    /// </summary>
    public void Init(MainInterface script)
    {
        Controller = this;
        m_mainInterface = script;
        m_bShow = false;
		// Operating stays true until the server reply has been handled, so FixedUpdate does
		// nothing before then.
		Operating = true;
        m_texYourWife.alpha = 0f;
        m_audioPlayer.volume = 0f;

        _fKanBanVolumn = PlayerPrefs.GetFloat("KanBanVolumn", 1f); // 音声値。
        m_fIdelTime = Random.Range(90f, 120f);
        _strDefaultID = PlayerPrefs.GetString(UserData.Instance.Info.UID + "_KanBanID", "");

        m_labTalk = m_objTalkParent.GetComponentInChildren<UILabel>();

        // OnGetPosterData receives the reply; everything else in setup happens there.
        GameServer.Instance.RequestNoFilter("kanban.php?do=Default", null, OnGetPosterData);
    }

    void OnGetPosterData(GameServer.Response res)
    {
        // レスタの初期化。
        if (!res.Success)
        {
            // On failure the list is left as it was and Operating stays true.
            return;
        }

        // The server's default ID is kept as the second choice in LoadYourWife's fallback chain.
        m_strServerKanBanID = res.Data["Bid"].ToString();

        JsonData kbList = res.Data["List"];
        int ctKanBan = kbList.Count;
        // An empty list leaves the previous static list untouched and Operating set.
        if(ctKanBan < 1)
        {
            return;
        }

        // The list is static, so it is cleared and rebuilt here rather than appended to.
        _listKanBanInfo.Clear();
        Profile profile;
        JsonData list;
		for(int i = 0; i < ctKanBan; ++i)
        {
            #region Initialization of basic info
            // 基本情報初期化
            profile = new Profile();
            profile.ID = kbList[i]["Bid"].ToString();
            if (kbList[i].Contains("Name") && kbList[i]["Name"] != null)
                profile.Name = kbList[i]["Name"].ToString();
            else
                profile.Name = "Name";
            profile.SeRiFu = new Dictionary<Type, List<LitJson.JsonData>>();
            // Profile is a struct, but SeRiFu is a shared dictionary reference, so lines added
            // below still reach the copy stored in the list.
            _listKanBanInfo.Add(profile);
            
            // セリフタイプ毎にセットする代わりに、セリフセットをタイプ毎に分けて管理することにした。鯖側に。

            // デフォルトセリフ 配列
            // 仮にデフォルトセリフが無いと Null になるはず
            int ct = 0;
            // Each of the four line types is stored only when its key is present, non-null and
            // non-empty.
            if (kbList[i].Contains("default") && kbList[i]["default"] != null)
            {
                ct = kbList[i]["default"].Count;
                if (ct > 0)
                {
                    profile.SeRiFu[Type.Default] = new List<JsonData>(ct);
                    for (int k = 0; k < ct; k++)
                    {
                        profile.SeRiFu[Type.Default].Add(kbList[i]["default"][k]);
                    }
                }
            }

            // 挨拶セリフ 配列
            if (kbList[i].Contains("greeting") && kbList[i]["greeting"] != null)
            {
                ct = kbList[i]["greeting"].Count;
                if (ct > 0)
                {
                    profile.SeRiFu[Type.Greeting] = new List<JsonData>(ct);
                    for (int k = 0; k < ct; k++)
                    {
                        profile.SeRiFu[Type.Greeting].Add(kbList[i]["greeting"][k]);
                    }
                }
            }

            // 活動セリフ 配列
            if (kbList[i].Contains("activity") && kbList[i]["activity"] != null)
            {
                ct = kbList[i]["activity"].Count;
                if (ct > 0)
                {
                    profile.SeRiFu[Type.Activity] = new List<JsonData>(ct);
                    for (int k = 0; k < ct; k++)
                    {
                        profile.SeRiFu[Type.Activity].Add(kbList[i]["activity"][k]);
                    }
                }
            }

            // 焦らせるセリフ 配列
            if (kbList[i].Contains("impatient") && kbList[i]["impatient"] != null)
            {
                ct = kbList[i]["impatient"].Count;
                if (ct > 0)
                {
                    profile.SeRiFu[Type.Impatient] = new List<JsonData>(ct);
                    for (int k = 0; k < ct; k++)
                    {
                        profile.SeRiFu[Type.Impatient].Add(kbList[i]["impatient"][k]);
                    }
                }
            }
            #endregion
        }

        // A saved ID takes precedence over the server default.
        CurrentID = string.IsNullOrEmpty(_strDefaultID) ? m_strServerKanBanID : _strDefaultID;
        m_bGreeting = true;
        LoadYourWife(delegate (bool success)
        {
            Show = success;
            // Clearing Operating after the load lets FixedUpdate take over visibility.
            Operating = false;
        });
    }

    public void PrepareReloadYourWife()
    {
        // Re-arms the greeting and clears Operating so FixedUpdate shows the new picture once it
        // has loaded.
        m_bGreeting = true;
        Operating = false;
    }


	/// <summary>
	/// Gets local SeRifu of the current ID.
	/// </summary>
	/// <returns><c>true</c>, if SeRifu was gotten, <c>false</c> otherwise.</returns>
	private bool GetCurKanBanSeRifu()
	{
		// Linear search; with duplicate IDs the first profile wins.
		int ctKanBan = _listKanBanInfo.Count;
		for(int i = 0; i < ctKanBan; ++i)
		{
			if(_listKanBanInfo[i].ID == CurrentID)
            {
                m_dicCurSeRiFu = _listKanBanInfo[i].SeRiFu;
                return true;
            }
		}

		return false;
	}
    #endregion

    #region Management of yourwife.
    void LoadYourWife(System.Action<bool> callback)
    {
        // Clearing this stops FixedUpdate from showing anything until the new picture arrives.
        m_bLoaded = false;

        if (_listKanBanInfo.Count < 1)
        {
            if (callback != null)
            {
                callback(false);
            }

            return;
        }
		// Tries the current ID, then the server default, then the first profile. If all three
		// fail, CurrentID is emptied and the callback gets false.
		if (!Controller.GetCurKanBanSeRifu()) {
			// 現在のＩＤが存在しない場合、鯖の初期設定を使用、尚存在しない場合一番目を使用。
			CurrentID = Controller.m_strServerKanBanID;
			if (!Controller.GetCurKanBanSeRifu()) {
				CurrentID = _listKanBanInfo [0].ID;
				if(!Controller.GetCurKanBanSeRifu()){
					DebugLog.LogError ("看板娘ちゃんのセリフはロード失敗しました。");
					CurrentID = "";

					if (callback != null)
						callback (false);
					
					return;
				}
			}
        }

		// Stops any typing coroutine from the previous profile.
		base.StopAllCoroutines();
        MainInterface.Instace.KanbanAmi(CurrentID);
        ResourceSystem.LoadAsync("PosterGirl/" + CurrentID + "/Picture", delegate (UnityEngine.Object tex) {
            // A missing texture leaves m_bLoaded false and never calls the callback.
            if (!(m_bLoaded = tex != null))
            {
                return;
            }

            m_texYourWife.mainTexture = tex as UnityEngine.Texture;
            m_YourWife = tex as UnityEngine.Texture2D;
            // Example: a 512×1024 texture with an area of 2000 clamps it to 1024; a precision of 0
            // then becomes 1.
            m_nCheckArea = Mathf.Clamp(m_nCheckArea, 0, Mathf.Max(m_YourWife.width, m_YourWife.height));
            m_nCheckPrecision = Mathf.Clamp(m_nCheckPrecision, 1, Mathf.Max(1, m_nCheckArea));

            if (callback != null)
            {
                callback(m_bLoaded);
            }
        });
    }

    public bool ClickedPosterGirl(Vector3 mousePos)
    {
        if (!m_YourWife)
        {
            return false;
        }

        // The screen point goes to UI world space, then into the picture parent's local space,
        // offset by the picture's local position, and is then used directly as pixel coordinates.
        mousePos = UISystem.Instance.uiCamera.cachedCamera.ScreenToWorldPoint(mousePos);
        mousePos = m_texYourWife.transform.parent.InverseTransformPoint(mousePos) + m_texYourWife.transform.localPosition;
        // Example: area 4 and precision 2 sample x and y at -4, -2, 0, 2 and 4, which gives 25
        // pixels; the first one with alpha above 0.3 counts as a hit.
        for (int y = -m_nCheckArea; y <= m_nCheckArea; y += m_nCheckPrecision)
        {
            for (int x = -m_nCheckArea; x <= m_nCheckArea; x += m_nCheckPrecision)
            {
                // For IDs "9" and "11" the first pass always returns a hit; the area is at least 0
                // after load, so the loop body runs.
                if(CurrentID == "9" || CurrentID == "11")
                {
                    OnClickYourWife();
                    return true;
                }
                if (m_YourWife.GetPixel((int)mousePos.x + x, (int)mousePos.y + y).a > 0.3f)
                {
					
                    OnClickYourWife();
                    return true;
                }
            }
        }

        return false;
    }
    
    public void OnClickYourWife()
    {
        StopAllCoroutines();

        // A click during typing reveals the whole line at once and starts the closing wait.
        if (IsTalking)
        {
            m_labTalk.text = m_strCurTalk;
            StartCoroutine(YourWifeTalkOver());
        }
        else
        {
            Type type = Type.Default;
            // The counter is incremented first, so the eleventh click in an idle window is the
            // first one that can pick Impatient lines.
            if ((++m_nClickCount) > 10 && m_dicCurSeRiFu.ContainsKey(Type.Impatient))
            {
                type = Type.Impatient;
            }
            else if (ActivitiesEntrance.HaveAnyActivity && m_dicCurSeRiFu.ContainsKey(Type.Activity))
            {
                // With an activity running, Default and Activity are picked about evenly; Activity
                // is used when the profile has no Default lines.
                type = (Random.Range(0f, 10f) > 5 && m_dicCurSeRiFu.ContainsKey(Type.Default)) ? Type.Default : Type.Activity;
            }
            else if (!m_dicCurSeRiFu.ContainsKey(type))
            {
                // Without Default lines, and with no other type chosen, the click does nothing.
                return;
            }

            BeginTalk(type);
        }
    }
    /// <summary>
	/// Begins talking.
	/// </summary>
	/// <param name="type">Type.</param>
	void BeginTalk(Type type)
    {
        m_fCounter = 0f;
        // Random.Range with ints excludes the upper bound, so any line in the list can be picked.
        JsonData temp = m_dicCurSeRiFu[type][Random.Range(0, m_dicCurSeRiFu[type].Count)];
        m_strCurTalk = m_bTest ? m_strTestWords : temp["Message"].ToString();

        {
            var t = m_labTalk.transform.localPosition;
            // Lines longer than 22 characters move the label up to 43.5 so the wrapped text still
            // fits.
            t.y = (m_strCurTalk.Length > 22 ? 43.5f : 33f);
            m_labTalk.transform.localPosition = t;
        }
        // Example: ID "3", line id "5", Greeting gives "PosterGirl/3/3_5_1".
        AudioClip clip = ResourceSystem.Load<AudioClip>("PosterGirl/" + CurrentID + "/" + CurrentID + "_" + temp["id"].ToString() + "_" + ((int)type).ToString());
        m_audioPlayer.clip = clip;
        // Without a clip a 20-character line gets 0.1 × 20 + 0.6 = 2.6 s.
        m_fCurSeRiFuTime = clip ? clip.length : 0.1f * m_strCurTalk.Length + 0.6f;

        m_audioPlayer.Play();
        // An empty message still plays the clip but opens no bubble.
        if (m_strCurTalk.Length > 0)
        {
            StartCoroutine(YourWifeTalk());
        }
    }

    //首页看板娘音乐
    public void live2DMusic(AudioClip clip)
    {
        m_audioPlayer.clip = clip;
        m_audioPlayer.Play();
    }
    //添加live2D看板娘说话
    public void Live2DTalk(string words)
    {
        // Ignored while typing. m_fCurSeRiFuTime is not reset here, so the closing delay is
        // whatever earlier talk left over.
        if (IsTalking)
            return;

        m_strCurTalk = words;

        {
            var t = m_labTalk.transform.localPosition;
            t.y = (m_strCurTalk.Length > 22 ? 43.5f : 33f);
            m_labTalk.transform.localPosition = t;
        }
        if (m_strCurTalk.Length > 0)
        {
            StartCoroutine(YourWifeTalk());
        }
    }

    IEnumerator YourWifeTalk()
    {
        m_labTalk.text = "";
        PanelOpening = IsTalking = true;
        int length = m_strCurTalk.Length;
        // Example: 20 characters with a 2.6 s clip take 2.0 s to type, leaving 0.6 s for
        // YourWifeTalkOver to wait.
        for (int i = 0; i < length; i++)
        {
            m_labTalk.text += m_strCurTalk[i];
            yield return new WaitForSeconds(0.1f);
            m_fCurSeRiFuTime -= 0.1f;
        }

        StartCoroutine(YourWifeTalkOver());
    }

    IEnumerator YourWifeTalkOver()
    {
        // Cleared before the wait, so a click during the pause starts a new line instead of
        // revealing text.
        IsTalking = false;

        if (m_fCurSeRiFuTime > 0f)
        {
            yield return new WaitForSeconds(m_fCurSeRiFuTime);
        }

        m_fCurSeRiFuTime = 0f;
        PanelOpening = false;
    }

    void FixedUpdate()
    {
        // The idle reset only happens when there have been clicks; BeginTalk also zeroes the
        // counter, so the window runs from the last talk.
        if ((m_fCounter += Time.fixedDeltaTime) > m_fIdelTime && m_nClickCount > 0)
        {
            m_fCounter = m_nClickCount = 0;
            m_fIdelTime = Random.Range(90f, 120f);
        }

        if (Operating || !m_bLoaded)
        {
            return;
        }

        // During a guide the kanban objects are hidden, and the picture is hidden unless
        // isSkipGuide, which forces it shown.
        if (Singleton<GuideSystem>.Instance.InAnyGuide)
        {
            MainInterface.Instace.m_objKanbanObj.SetActive(false);
            MainInterface.Instace.m_pobjLive2D.SetActive(false);
            if (Show && !isSkipGuide)
            {
                Show = false;
            }
            if(isSkipGuide)
            {
                Show = true;
            }
        }
        else if (!Show)
        {
            // Outside a guide a hidden picture is shown again, and for IDs "9" and "10" the kanban
            // object is turned back on.
            if(CurrentID == "9" || CurrentID == "10")
            {
                MainInterface.Instace.m_objKanbanObj.SetActive(true);
            }
            Show = true;
        }

        if (!Singleton<GuideSystem>.Instance.InAnyGuide)
        {
            // Runs every physics step outside a guide, not only when visibility changes.
            MainInterface.Instace.KanbanAmi(CurrentID);
        }
    }
    #endregion

    #region UI Management.
    public void ResetClickCount()
    {
        // Resets the click count so Impatient lines need more than ten new clicks.
        m_nClickCount = 0;
    }
    public void CloseTalk()
    {
        PanelOpening = IsTalking = false;
    }
    #endregion
}
