/*
 * Runs the chat panel as a lazily created singleton under the UI camera. Open slides it in and, on
 * the first call only, shows the channel tabs the mode allows and reselects the remembered
 * channel. Each frame Update asks ChatServer for chats after the last counter seen, drops widgets
 * older than the server's oldest chat, and builds widgets for the current channel, keeping the
 * view at the bottom if the last one was visible. OnSubmit escapes and links the input and sends
 * it by channel. Channel, whisper target and name cache are static, so they outlive the panel
 * until Clear.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChatUI : MonoBehaviour {

    public float m_fInputHeight = 500;

    public GameObject m_objAnimRoot;
    public Collider m_colClose;
    public Transform m_pobjGrid;
    public UIGrid objChannelGrid;
    public UIDraggablePanel m_pobjPanel;
    public UISprite m_pobjBackground;
    public UISprite[] m_pobjButtons;
    public Transform m_pobjBottonLine;
    public UIInput m_pobjInput;
    public UILabel m_pobjPrefix;
    public Color m_colorCommon;
    public Color m_colorSystem;
    public Color m_colorLegion;
    public Color m_colorWisper;
    public Color m_colorFaction_1;
    public Color m_colorFaction_2;

    private Transform m_pobjContent;
    /// <summary>
    /// Widgets in display order, oldest first; Update prunes from the front and CreateMessage
    /// appends and stacks each below the last.
    /// </summary>
    private List<ChatMessage> m_listMessages;
    /// <summary>
    /// Counter of the newest chat Update has gone through, shown or filtered out; OnSwitchChannel
    /// sets it back to 0 when it clears the widgets.
    /// </summary>
    private int m_n32LastChatCounter;
    /// <summary>
    /// Lets the first Update return early, since m_listMessages exists only once Open has run.
    /// </summary>
    private bool m_bFirstBlood = true;
    /// <summary>
    /// Static, so the chosen channel survives Shutdown and is restored by the next Open.
    /// </summary>
    private static string m_strChannel;
    private static string m_strWisperTargetUID;
    private bool m_bInited;
    protected ChatServer.Chat m_pobjChat;

    /// <summary>
    /// Whisper target names by UID; an entry is written only if absent, so the first name given for
    /// a UID stays.
    /// </summary>
    private static Dictionary<string, string> m_dictTempUserNames = new Dictionary<string, string>();

    /// <summary>
    /// Set by Open; the is* properties below test its prefix, and the "" passed by Open(z) matches
    /// none of them.
    /// </summary>
    public string mode { get; protected set; }

    public bool isFaction
    {
        get { return mode.StartsWith("Faction"); }
    }

    public bool isCrossServerBattle
    {
        get { return mode.StartsWith("CrossServer"); }
    }

    public bool isCoopMaze
    {
        get { return mode.StartsWith("CoopMaze"); }
    }

	private static ChatUI _instance;
	/// <summary>
	/// Builds the panel from its prefab on first access, or after Shutdown has destroyed it and
	/// nulled _instance, parents it to the UI camera with zero position and unit scale, and sets
	/// the input's placeholder from the language table.
	/// </summary>
	public static ChatUI Instance {
		get {
			if(_instance == null) {
				GameObject obj = Instantiate(ResourceSystem.Load<GameObject>("GUI/MainInterface/ChatUI"));
                obj.transform.parent = UISystem.Instance.uiCamera.transform;
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;
				_instance = obj.GetComponent<ChatUI>();
                _instance.m_pobjInput.defaultText = LanguageSystem.Instance.IDTable.GetUIString("ui_chat_defaultText");
                _instance.m_pobjInput.useLabelTextAtStart = false;
			}
			return _instance;
		}
	}

    public void Open(float z) {
        Open(z, "");
    }

    /// <summary>
    /// Every call resets z and replays the 0.5 second slide-in from one background width to the
    /// left; the rest runs once per instance, since m_bInited is never cleared.
    /// </summary>
    public void Open(float z, string mode)
    {
        this.mode = mode;
        transform.localPosition = new Vector3(0, 0, z);
        m_objAnimRoot.transform.localPosition = new Vector3(-m_pobjBackground.transform.localScale.x, 0, 0);
        TweenPosition t = TweenPosition.Begin(m_objAnimRoot, 0.5f, Vector3.zero);
        t.method = UITweener.Method.EaseInOut;

        if (m_bInited)
            return;
        m_bInited = true;

        m_listMessages = new List<ChatMessage>();
        m_pobjContent = transform.GetChild(0);

        // Tabs 4 to 6 (faction, FactionAll, coopParty) start hidden; faction and cross-server
        // modes show the first two, coop maze the last.
        EnableChannel(4, false);
        EnableChannel(5, false);
        EnableChannel(6, false);
        if (isFaction || isCrossServerBattle)
        {
            EnableChannel(4, true);
            EnableChannel(5, true);
        }
        else if (isCoopMaze)
        {
            EnableChannel(6, true);
        }
        // Repacks the grid so hidden tabs leave no gaps.
        objChannelGrid.Reposition();

        // Falls back to "all" when nothing was stored or the stored tab is hidden in this mode.
        if (string.IsNullOrEmpty(m_strChannel) || !isChannelEnable(m_strChannel))
            OnSwitchChannel("all");
        else
        {
            string s = m_strChannel;
            // Clearing first is needed because OnSwitchChannel returns at once when the name is
            // unchanged, which would skip the tab highlighting and list reset.
            m_strChannel = "";
            OnSwitchChannel(s);
        }
    }

    /// <summary>
    /// Out-of-range indexes are ignored; the tab's parent object is what gets shown or hidden,
    /// which is also what isChannelEnable reads.
    /// </summary>
    private void EnableChannel(int index, bool enable)
    {
        if (index < 0 || index >= m_pobjButtons.Length)
            return;
        m_pobjButtons[index].transform.parent.gameObject.SetActive(enable);
    }

    private bool isChannelEnable(string channel)
    {
        return m_pobjButtons[ChannelNameToIndex(channel)].transform.parent.gameObject.activeSelf;
    }

    /// <summary>
    /// Unknown names map to 0, the "all" tab.
    /// </summary>
    private int ChannelNameToIndex(string channel)
    {
        switch (channel)
        {
            case "all":
                return 0;
            case "world":
                return 1;
            case "legion":
                return 2;
            case "wisper":
                return 3;
            case "faction":
                return 4;
            case "FactionAll":
                return 5;
            case "coopParty":
                return 6;
        }
        return 0;
    }

    /// <summary>
    /// Returns "" for UIDs not in the whisper name cache.
    /// </summary>
    public string GetUserName(string uid)
    {
        string ret;
        if (m_dictTempUserNames.TryGetValue(uid, out ret))
            return ret;
        return "";
    }
    
    private void Update()
    {
        if (m_bFirstBlood)
        {
            m_bFirstBlood = false;
            return;
        }
        // chatIndex is a position in ChatServer.Instance.Chats; a value equal to Count means
        // nothing new.
        int chatIndex = ChatServer.Instance.GetNewChatIndex(m_n32LastChatCounter);
        if (ChatServer.Instance.Dirty || chatIndex < ChatServer.Instance.Chats.Count)
        {
            bool newMsgVisible = true;
            // Widgets whose counter is below the oldest chat the server still holds are destroyed,
            // so the list keeps to the server's window.
            while (m_listMessages.Count > 0)
            {
                if (m_listMessages[0].Counter < ChatServer.Instance.Chats[0].counter)
                {
                    Destroy(m_listMessages[0].gameObject);
                    m_listMessages.RemoveAt(0);
                }
                else
                    break;
            }
            // If the bottom of the last widget, its position minus CheckHeight, lies below the
            // bottom line, the reader is away from the end and the view is not snapped back.
            if(m_listMessages.Count > 0)
            {
                ChatMessage lastOne = m_listMessages[m_listMessages.Count - 1];
                Vector3 pos = lastOne.transform.TransformPoint(new Vector3(0, -lastOne.CheckHeight, 0));
                if(transform.InverseTransformPoint(pos).y < m_pobjBottonLine.transform.localPosition.y)
                {
                    newMsgVisible = false;
                }
            }

            while(chatIndex < ChatServer.Instance.Chats.Count)
            {
                // The counter advances for every chat, even ones the channel filter skips.
                m_n32LastChatCounter = ChatServer.Instance.Chats[chatIndex].counter;
                // "all" shows every channel; otherwise the chat's channelName must match exactly.
                if (m_strChannel == "all" || m_strChannel == ChatServer.Instance.Chats[chatIndex].channelName)
                    CreateMessage(ChatServer.Instance.Chats[chatIndex]);
                ++chatIndex;
            }

            // Clearing Dirty here is also what lets ChatHintsAnimation stop blinking.
            ChatServer.Instance.Dirty = false;

            if (newMsgVisible)
            {
                // Deferred one tick so the reset happens after this frame's changes.
                GameClient.Instance.NextTick(() => { m_pobjPanel.ResetPosition(); });
            }
            m_pobjPanel.RestrictWithinBounds(true);
        }
    }

    void ShutdownSelf()
    {
        Shutdown();
    }

    /// <summary>
    /// Does nothing if no panel exists. Disables the close collider so it cannot fire again during
    /// the 0.5 second slide-out, then destroys the panel and nulls _instance when the tween ends,
    /// so the next Instance access builds a new one.
    /// </summary>
    public static void Shutdown()
    {
        if (!_instance)
            return;
        _instance.m_colClose.enabled = false;
        Vector3 hidePos = new Vector3(-_instance.m_pobjBackground.transform.localScale.x, 0, 0);
        TweenPosition t = TweenPosition.Begin(_instance.m_objAnimRoot, 0.5f, hidePos);
        t.method = UITweener.Method.EaseInOut;
        t.onFinished = (UITweener tweener) => { Destroy(_instance.gameObject); _instance = null; };
    }

    /// <summary>
    /// Resets the static state that otherwise outlives the panel; afterwards Open selects "all" and
    /// whisper has no target.
    /// </summary>
    public static void Clear()
    {
        m_strChannel = "";
        m_strWisperTargetUID = "";
        m_dictTempUserNames.Clear();
    }

    /// <summary>
    /// Returns at once when the channel is already selected; this check is also what ends the call
    /// back from WisperToTarget.
    /// </summary>
    private void OnSwitchChannel(string channelName)
    {
        if (m_strChannel == channelName)
            return;

        m_strChannel = channelName;

        // Label colors for unselected and selected tabs.
        Color colorNotaive = new Color(0.68235296f, 0.7529412f, 0.7921569f, 1.0f);
        Color colorIsNaive = new Color(0.88235295f, 0.9098039f, 0.9254902f, 1.0f);

        // Tabs hidden in this mode are skipped; every visible one is drawn unselected at depth 1
        // before the chosen one is raised to depth 3.
        foreach (UISprite s in m_pobjButtons)
        {
            if (s.gameObject.activeInHierarchy)
            {
                s.spriteName = "button_huodong2";
                s.transform.parent.GetComponentInChildren<UILabel>().color = colorNotaive;
                s.depth = 1;
            }
        }

        switch (m_strChannel)
        {
            case "all":
                m_pobjButtons[0].spriteName = "button_huodong1";
                m_pobjButtons[0].depth = 3;
                m_pobjButtons[0].transform.parent.GetComponentInChildren<UILabel>().color = colorIsNaive;
                m_pobjInput.activeColor = m_colorCommon;
                break;
            case "world":
                m_pobjButtons[1].spriteName = "button_huodong1";
                m_pobjButtons[1].depth = 3;
                m_pobjButtons[1].transform.parent.GetComponentInChildren<UILabel>().color = colorIsNaive;
                m_pobjInput.activeColor = m_colorCommon;
                break;
            case "legion":
                m_pobjButtons[2].spriteName = "button_huodong1";
                m_pobjButtons[2].depth = 3;
                m_pobjButtons[2].transform.parent.GetComponentInChildren<UILabel>().color = colorIsNaive;
                m_pobjInput.activeColor = m_colorLegion;
                break;
            case "wisper":
                m_pobjButtons[3].spriteName = "button_huodong1";
                m_pobjButtons[3].depth = 3;
                m_pobjButtons[3].transform.parent.GetComponentInChildren<UILabel>().color = colorIsNaive;
                m_pobjInput.activeColor = m_colorWisper;
                break;
            case "faction":
                m_pobjButtons[4].spriteName = "button_huodong1";
                m_pobjButtons[4].depth = 3;
                m_pobjButtons[4].transform.parent.GetComponentInChildren<UILabel>().color = colorIsNaive;
                {
                    // Faction "1" gets m_colorFaction_1 and any other value m_colorFaction_2; in
                    // cross-server battle the cross-server faction decides instead.
                    Color col = (UserData.Instance.MyFaction == "1") ? m_colorFaction_1 : m_colorFaction_2;
                    if (isCrossServerBattle)
                        col = (UserData.Instance.MyCrossServerFaction == "1") ? m_colorFaction_1 : m_colorFaction_2;
                    m_pobjInput.activeColor = col;
                }
                break;
            case "FactionAll":
                m_pobjButtons[5].spriteName = "button_huodong1";
                m_pobjButtons[5].depth = 3;
                m_pobjButtons[5].transform.parent.GetComponentInChildren<UILabel>().color = colorIsNaive;
                {
                    Color col = (UserData.Instance.MyFaction == "1") ? m_colorFaction_1 : m_colorFaction_2;
                    if (isCrossServerBattle)
                        col = (UserData.Instance.MyCrossServerFaction == "1") ? m_colorFaction_1 : m_colorFaction_2;
                    m_pobjInput.activeColor = col;
                }
                break;
            case "coopParty":
                m_pobjButtons[6].spriteName = "button_huodong1";
                m_pobjButtons[6].depth = 3;
                m_pobjButtons[6].transform.parent.GetComponentInChildren<UILabel>().color = colorIsNaive;
                m_pobjInput.activeColor = m_colorLegion;
                break;
        }

        // Resets the counter and removes all widgets, so the next Update builds the list for the
        // new channel.
        m_n32LastChatCounter = 0;

        foreach (ChatMessage cm in m_listMessages)
            Destroy(cm.gameObject);
        m_listMessages.Clear();

        m_pobjInput.text = "";
        m_pobjPrefix.color = m_pobjInput.activeColor;

        // Whisper with a known target restores the target prompt; the name is read straight from
        // the cache, which WisperToTarget fills before it sets a target.
        if (m_strChannel == "wisper" && !string.IsNullOrEmpty(m_strWisperTargetUID))
            WisperToTarget(m_strWisperTargetUID, m_dictTempUserNames[m_strWisperTargetUID]);
        else
        {
            // Any other channel drops the prompt and its scale.
            m_pobjPrefix.text = "";
            m_pobjPrefix.transform.localScale = Vector3.one;
        }
    }

    private void OnChannelAll()
    {
        OnSwitchChannel("all");
    }

    private void OnChannelWorld()
    {
        OnSwitchChannel("world");
    }

    private void OnChannelLegion()
    {
        OnSwitchChannel("legion");
    }

    private void OnChannelWisper()
    {
        OnSwitchChannel("wisper");
    }

    private void OnChannelFaction()
    {
        OnSwitchChannel("faction");
    }

    private void OnChannelAllFaction()
    {
        OnSwitchChannel("FactionAll");
    }

    private void OnChannelCoopParty()
    {
        OnSwitchChannel("coopParty");
    }

    /// <summary>
    /// Slides the panel out like Shutdown, but opens the window at the given path before destroying
    /// the panel.
    /// </summary>
    private void OnClickscreenShield()
    {
        if (!_instance)
            return;
        _instance.m_colClose.enabled = false;
        Vector3 hidePos = new Vector3(-_instance.m_pobjBackground.transform.localScale.x, 0, 0);
        TweenPosition t = TweenPosition.Begin(_instance.m_objAnimRoot, 0.5f, hidePos);
        t.method = UITweener.Method.EaseInOut;
        t.onFinished = tweener =>
        {
            UISystem.Instance.CreateWindow("GUI/Society/black/BalckListInterface");
            Destroy(_instance.gameObject); _instance = null;
        };
    }

    /// <summary>
    /// Loads the message prefab asynchronously, so the widget is added when the load completes
    /// rather than on return. Width is the background width less 70, and each widget goes 10 units
    /// below the previous one's bottom: with the last at y -120 and Height 40 the new one sits at
    /// -170.
    /// </summary>
    private void CreateMessage(ChatServer.Chat pobjChat)
    {
        ResourceSystem.LoadAsync("GUI/MainInterface/Message", (prefab) =>
        {
            GameObject objMessage = Instantiate(prefab) as GameObject;
            objMessage.transform.parent = m_pobjGrid;
            objMessage.transform.localScale = Vector3.one;
            ChatMessage message = objMessage.GetComponent<ChatMessage>();

            message.SetWidth((int)m_pobjBackground.transform.localScale.x - 70);
            message.Init(this, pobjChat);
            if (m_listMessages.Count == 0)
                message.transform.localPosition = Vector3.zero;
            else
            {
                ChatMessage lastMessage = m_listMessages[m_listMessages.Count - 1];
                message.transform.localPosition = lastMessage.transform.localPosition + new Vector3(0, -lastMessage.Height - 10f, 0);
            }
            // The collider is sized a tick later: it spans MaxWidth, gains 10 in height, and has
            // its center at half the width, so it starts at the widget's left edge.
            GameClient.Instance.NextTick(() =>
            {
                NGUITools.AddWidgetCollider(objMessage);
                BoxCollider col = objMessage.GetComponent<Collider>() as BoxCollider;
                col.size = new Vector3(message.MaxWidth, col.size.y + 10, 1);
                col.center = new Vector3(col.size.x / 2, col.center.y, 0);
            });
            
            // Appended only after positioning, so the next widget stacks below this one.
            m_listMessages.Add(message);
        });
    }

    private void OnSubmit()
    {
        // The sensitive word request goes out on every submit, before the empty check.
        UserData.Instance.RequestSensitive();

        if (string.IsNullOrEmpty(m_pobjInput.text))
            return;

        // While isRequestSuccess is set, a notice box is shown and the text is kept unsent in the
        // input.
        if (UserData.Instance.isRequestSuccess)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                (layer) => { layer.GetComponent<AlphaBox>().Init("SensitiveTips", "dialog_sclose"); });
            return;
        }


        // With Russian language below level 15 the text is discarded and a notice shown.
        if (GameClient.Instance.m_strLanguage == "ru" && UserData.Instance.Info.Level < 15)
        {
            m_pobjInput.text = "";
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                (layer) => { layer.GetComponent<AlphaBox>().Init("chat_level_5", "dialog_sclose"); });
            return;
        }

        string strMessage = m_pobjInput.text;
        m_pobjInput.text = "";

        // Angle brackets are escaped so typed text cannot add markup to the HTML-like message,
        // then ProcessLink turns bracketed card and rune names into links.
        strMessage = strMessage.Replace("<", "&lt;");
        strMessage = strMessage.Replace(">", "&gt;");

        strMessage = ProcessLink(strMessage);

        // "all" also sends to the world channel. The sender goes as a user_ link holding
        // UID##NickName, after the title when AppellationName is not "0".
        if (m_strChannel == "all" || m_strChannel == "world")
        {
            if (UserData.Instance.Info.AppellationName != "0")
            {
                // A bracketed AppellationColor becomes a hex color: "[ff8800]" turns into
                // "#ff8800".
                string cl = UserData.Instance.Info.AppellationColor.Replace('[', '#');
                cl = cl.Replace("]", "");
                ChatServer.Instance.SendToWorldChannel("<font color='" + cl + "'>" + UserData.Instance.Info.AppellationName + "</font>" +
                                                        "<a href=\"event:user_" + UserData.Instance.Info.UID + "##" + UserData.Instance.Info.NickName + "\"><u>" + UserData.Instance.Info.NickName + "</u></a>" + " : " + strMessage);
            }
            else
            {
                ChatServer.Instance.SendToWorldChannel("<a href=\"event:user_" + UserData.Instance.Info.UID + "##" + UserData.Instance.Info.NickName + "\"><u>" + UserData.Instance.Info.NickName + "</u></a>" + " : " + strMessage);
            }
        }
        else if (m_strChannel == "legion")
        {
            if (UserData.Instance.Info.AppellationName != "0")
            {
                string cl = UserData.Instance.Info.AppellationColor.Replace('[', '#');
                cl = cl.Replace("]", "");
                ChatServer.Instance.SendToLegion("<font color='" + cl + "'>" + UserData.Instance.Info.AppellationName + "</font>" +
                                                        "<a href=\"event:user_" + UserData.Instance.Info.UID + "##" + UserData.Instance.Info.NickName + "\"><u>" + UserData.Instance.Info.NickName + "</u></a>" + " : " + strMessage);
            }
            else
            {
                ChatServer.Instance.SendToLegion("<a href=\"event:user_" + UserData.Instance.Info.UID + "##" + UserData.Instance.Info.NickName + "\"><u>" + UserData.Instance.Info.NickName + "</u></a>" + " : " + strMessage);
            }
        }
        else if (m_strChannel == "wisper")
        {
            // Nothing is sent without a target; cross-server battle uses the CrossServer sender,
            // and WisperToTarget runs again afterwards to restore the prompt.
            if (!string.IsNullOrEmpty(m_strWisperTargetUID))
            {
                if (isCrossServerBattle)
                    ChatServer.CrossServer.SendToTarget(m_strWisperTargetUID, strMessage);
                else
                    ChatServer.Instance.SendToTarget(m_strWisperTargetUID, strMessage);
                WisperToTarget(m_strWisperTargetUID, m_dictTempUserNames[m_strWisperTargetUID]);
            }
        }

        else if (m_strChannel == "faction")
        {
            // Outside faction and cross-server modes a faction message is dropped.
            if (isFaction)
            {
                ChatServer.Instance.SendToFaction(UserData.Instance.MyFaction, strMessage);
            }
            else if (isCrossServerBattle)
            {
                ChatServer.CrossServer.SendToFaction(UserData.Instance.MyCrossServerFaction, strMessage);
            }
        }

        else if (m_strChannel == "FactionAll")
        {
            if (isFaction)
            {
                // FactionAll appends "|" and the sender's faction to the text.
                string str = "|" + UserData.Instance.MyFaction;
                ChatServer.Instance.SendToAllFaction(strMessage + str);
            }
            else if (isCrossServerBattle)
            {
                string str = "|" + UserData.Instance.MyCrossServerFaction;
                ChatServer.CrossServer.SendToAllFaction(strMessage + str);
            }
        }
        // coop maze
        else if (m_strChannel == "coopParty")
        {
            CoopMazeMessageParser.SpeakInRoom(strMessage);
        }
    }

    /// <summary>
    /// Caches the sensitive word data in PlayerPrefs as JSON text. The first response stores type,
    /// md5 and words; after that WordDataType keeps its first value and md5 and words are replaced
    /// only when Type is "2". Failed responses change nothing.
    /// </summary>
    public void OnSensitive(GameServer.Response ret)
    {
        if (ret.Success)
        {
            Debug.LogWarning("Success -- " + ret.Data.ToString());
            if (PlayerPrefs.HasKey("WordDataType"))
            {
                Debug.LogWarning("have");
                if (ret.Data["Type"].ToString() == "2")
                {
                    PlayerPrefs.SetString("WordDataMD5", ret.Data["WordInfo"]["md5"].ToJson());
                    PlayerPrefs.SetString("WordData", ret.Data["WordInfo"]["words"].ToJson());
                    Debug.LogWarning("WordDataMD5" + PlayerPrefs.GetString("WordDataMD5"));
                }
            }
            else
            {
                Debug.LogWarning("nothing");
                PlayerPrefs.SetString("WordDataType", ret.Data["Type"].ToJson());
                PlayerPrefs.SetString("WordDataMD5", ret.Data["WordInfo"]["md5"].ToJson());
                PlayerPrefs.SetString("WordData", ret.Data["WordInfo"]["words"].ToJson());
                Debug.LogWarning("words" + ret.Data["WordInfo"]["words"].ToJson());
            }
        }
    }

    /// <summary>
    /// Copies text, turning each [name] into [link] when name matches a card, or failing that a
    /// rune; the brackets stay in the output. Unknown or empty names are copied unchanged, and
    /// scanning stops at a '[' that is last or has no ']' after it, with the rest copied as is. For
    /// "a[Fire]b" with a card named Fire the result is a[&lt;a
    /// href="event:card_ID"&gt;&lt;u&gt;Fire&lt;/u&gt;&lt;/a&gt;]b.
    /// </summary>
    public static string ProcessLink(string text)
    {
        if (string.IsNullOrEmpty(text))
            return text;
        string newText = "";
        int start = 0;
        while (start < text.Length)
        {
            int pos = text.IndexOf('[', start);
            if (pos < 0 || pos + 1 >= text.Length)
                break;

            int end = text.IndexOf(']', pos + 1);
            if (end < 0)
                break;

            newText += text.Substring(start, pos - start + 1);
            start = end + 1;

            // With several '[' before the ']', text up to the last one is copied as is and only
            // the innermost pair forms a tag: in "[x[Fire]" the tag is Fire and "[x[" is copied.
            int preStart = pos;
            while (preStart >= 0 && preStart < end)
            {
                if (preStart > pos)
                {
                    newText += text.Substring(pos + 1, preStart - pos);
                    pos = preStart;
                }
                preStart = text.IndexOf('[', pos + 1);
            }

            string tag = text.Substring(pos + 1, end - pos - 1);
            // An empty tag adds just the ']'.
            if (string.IsNullOrEmpty(tag))
                newText += text.Substring(pos + 1, end - pos);
            else
            {
                CardData cd = Singleton<CardDataBase>.Instance.GetCardForName(tag);
                if (cd != null)
                    newText += "<a href=\"event:card_" + cd.CardId + "\"><u>" + tag + "</u></a>]";
                else
                {
                    RuneData rd = Singleton<RuneDataBase>.Instance.GetRuneForName(tag);
                    if (rd != null)
                        newText += "<a href=\"event:rune_" + rd.RuneId + "\"><u>" + tag + "</u></a>]";
                    else
                        newText += text.Substring(pos + 1, end - pos);
                }
            }
        }
        if (start < text.Length)
            newText += text.Substring(start, text.Length - start);

        return newText;
    }

    /// <summary>
    /// Sets the whisper target, shows the localized prompt with name passed through
    /// Common.FillString, and switches to whisper. If already on whisper, OnSwitchChannel returns
    /// at once; otherwise it clears the input and calls back here, and that second call stops at
    /// the same check.
    /// </summary>
    public void WisperToTarget(string uid, string name)
    {
        if (!m_dictTempUserNames.ContainsKey(uid))
            m_dictTempUserNames[uid] = name;

        m_strWisperTargetUID = uid;
        m_pobjInput.text = "";
        string str = LanguageSystem.Instance.IDTable.GetUIString("Chat_pri_input");
        str = Common.FillString(str,name);
        m_pobjPrefix.text = str;
        m_pobjPrefix.transform.localScale = new Vector3(25, 25, 1);
        m_pobjInput.label.color = m_colorWisper;
        OnSwitchChannel("wisper");
    }

    public void OnWisperToFriend(string uid)
    {
        // Takes the name from the friend list.
        Friend friend = UserData.Instance.Friends.GetFriend(uid);
        WisperToTarget(uid, friend.Name);
    }
}
