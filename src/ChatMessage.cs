/*
 * Turns one ChatServer.Chat record into an HTML line shown by the NGUIHTML component on the same
 * game object, and handles clicks on the links inside that line. Init (which also takes the owning
 * ChatUI) or InitMain builds the text in this order: a channel label and font color chosen from
 * the channel name, a whisper-partner link or the sender's title, then the body, which some
 * message types rebuild from a localized template. The text is assigned to the component's html
 * and processed, after which Height, MaxWidth and CheckHeight read the laid-out result.
 * onLinkClicked parses the "event:" hrefs those links carry and opens card, rune, player or co-op
 * maze windows.
 */
using UnityEngine;
using LitJson;
using HTMLEngine;

public class ChatMessage : MonoBehaviour
{
    /// <summary>
    /// Copied from the chat record's counter during Init or InitMain, so it is zero until one of
    /// them runs.
    /// </summary>
    int m_n32Counter;
    protected ChatServer.Chat m_pobjChat;
    protected ChatUI m_pobjParent;
    /// <summary>
    /// Filled lazily by every accessor and initializer with GetComponent, so any member may be
    /// called first; it stays null only if the object has no NGUIHTML.
    /// </summary>
    protected NGUIHTML m_pobjHtml;

    public float Height
    {
        get
        {
            if (m_pobjHtml == null)
            {
                m_pobjHtml = GetComponent<NGUIHTML>();
            }
            // Reflects the last Process call, so it is meaningful only after Init or InitMain has
            // run.
            return m_pobjHtml.Height;
        }
    }
    public float MaxWidth
    {
        get
        {
            if (m_pobjHtml == null)
            {
                m_pobjHtml = GetComponent<NGUIHTML>();
            }
            return m_pobjHtml.maxLineWidth;
        }
    }
    public float CheckHeight
    {
        //最上面当一行的高度一超出其上就需要更新
        get { return Height - HtEngine.DefaultFontSize; }
    }

    public int Counter
    {
        get { return m_n32Counter; }
    }


    static int UnderLineOffset = 4;

    /// <summary>
    /// 初始化字体还有标签等
    /// </summary>
    /// <param name="pobjChat">Pobj chat.</param>
    public void Init(ChatUI parent, ChatServer.Chat pobjChat)
    {
        m_pobjParent = parent;
        m_pobjChat = pobjChat;
        // The counter is copied rather than read live, so Counter keeps this value even if the
        // chat record changes later.
        m_n32Counter = m_pobjChat.counter;

        if (m_pobjHtml == null)
        {
            m_pobjHtml = GetComponent<NGUIHTML>();
        }


        //游戏中UI字符串的名称
        string content = "";
        string channelName = "";

        // Stays "1" for every channel except "faction", where it is replaced by the player's (or
        // cross-server) faction before being compared.
        string faction = "1";

        // Set only on the "FactionAll" channel; when non-empty, its length is cut from the end of
        // the body before display.
        string branchCommand = "";

        string text = "";
        // Picks the localized channel label and the font color for this line; an unlisted channel
        // name leaves the label empty and the color unchanged.
        switch (m_pobjChat.channelName)
        {
            case "sys":
                channelName = LanguageSystem.Instance.IDTable.GetUIString("Chat_sys");
                m_pobjHtml.m_FontColor = m_pobjParent.m_colorSystem;
                break;
            case "world":
                channelName = LanguageSystem.Instance.IDTable.GetUIString("Chat_world");
                m_pobjHtml.m_FontColor = m_pobjParent.m_colorCommon;
                break;
            case "legion":
                channelName = LanguageSystem.Instance.IDTable.GetUIString("Chat_gonghui");
                m_pobjHtml.m_FontColor = m_pobjParent.m_colorLegion;
                break;
            case "wisper":
                channelName = LanguageSystem.Instance.IDTable.GetUIString("Chat_pri");
                m_pobjHtml.m_FontColor = m_pobjParent.m_colorWisper;
                break;
            case "faction":
            {
                faction = UserData.Instance.MyFaction;
                // In a cross-server battle the player's cross-server faction overrides the normal
                // one, so the label matches the side being fought for.
                if (ChatUI.Instance.isCrossServerBattle)
                {
                    faction = UserData.Instance.MyCrossServerFaction;
                }

                if (faction == "1")
                {
                    channelName = LanguageSystem.Instance.IDTable.GetUIString("Chat_faction_1");
                    m_pobjHtml.m_FontColor = m_pobjParent.m_colorFaction_1;
                }
                else
                {
                    channelName = LanguageSystem.Instance.IDTable.GetUIString("Chat_faction_2");
                    m_pobjHtml.m_FontColor = m_pobjParent.m_colorFaction_2;
                }
            }
                break;
            // For "FactionAll" the faction travels as a suffix of the body: the last character
            // picks faction 1 or 2, and the last two characters are later stripped. Content
            // shorter than two characters makes Substring throw.
            case "FactionAll":
            {
                // With body "hello01", last is "1" (faction 1 label and color) and branchCommand
                // is "01", so "hello" is what gets displayed.
                string last = m_pobjChat.content.Substring(m_pobjChat.content.Length - 1);
                branchCommand = m_pobjChat.content.Substring(m_pobjChat.content.Length - 2);
                if (last == "1")
                {
                    channelName = LanguageSystem.Instance.IDTable.GetUIString("Chat_faction_1");
                    m_pobjHtml.m_FontColor = m_pobjParent.m_colorFaction_1;
                }
                else
                {
                    channelName = LanguageSystem.Instance.IDTable.GetUIString("Chat_faction_2");
                    m_pobjHtml.m_FontColor = m_pobjParent.m_colorFaction_2;
                }
            }
                break;
            case "coopParty":
                channelName = LanguageSystem.Instance.IDTable.GetUIString("ui_coopmaze_party");
                m_pobjHtml.m_FontColor = m_pobjParent.m_colorLegion;
                break;
        }

        // A system flag overrides whatever the channel switch chose, forcing the system label and
        // color.
        if (m_pobjChat.bIsSystem)
        {
            channelName = LanguageSystem.Instance.IDTable.GetUIString("Chat_sys");
            m_pobjHtml.m_FontColor = m_pobjParent.m_colorSystem;
        }

        if (m_pobjChat.bNeedChannelName)
        {
            // Russian uses plain square brackets around the label; every other language uses the
            // full-width 【】 brackets.
            if (GameClient.Instance.m_strLanguage == "ru")
            {
                content = string.Format("[{0}]", channelName);
            }
            else
            {
                content = string.Format("【{0}】", channelName);
            }
        }
        else
        {
            content = "";
        }

        // Whispers add a clickable player link: to the recipient when the local player sent it, or
        // to the sender otherwise.
        if (m_pobjChat.channelName == "wisper")
        {
            if (m_pobjChat.bIsMe)
            {
                // The "Chat_pri_tip" template is appended after the channel label and then filled,
                // so its placeholder becomes a link to the recipient.
                content += LanguageSystem.Instance.IDTable.GetUIString("Chat_pri_tip");
                string[] tokens = new string[1];
                string name = m_pobjParent.GetUserName(m_pobjChat.dstName);
                // The href carries the uid and display name joined by "##"; onLinkClicked splits
                // on that separator to recover the uid.
                tokens[0] = "<a href=\"event:user_" + m_pobjChat.dstName + "##" + name + "\"><u>" + name + "</u></a>";
                content = Common.FillString(content, tokens);
            }
            else
            {
                // An incoming whisper without a sender uid drops the channel label too, leaving
                // only the body.
                if (string.IsNullOrEmpty(m_pobjChat.srcUID))
                {
                    content = "";
                }
                else
                {
                    // The sender's title, when present, sits inside the same underlined link,
                    // before the sender's name.
                    content += "<a href=\"event:user_" + m_pobjChat.srcUID + "##" + m_pobjChat.srcName + "\"><u>";

					//称号
					if (! string.IsNullOrEmpty(pobjChat.title)) {
						content += pobjChat.title;
					}

                    content += m_pobjChat.srcName + "</u></a>";
                    content += LanguageSystem.Instance.IDTable.GetUIString("Chat_pri_tip2");
                }
            }
        }
        else
        {
            // Non-whisper, non-system messages append the sender's title, if any, after the
            // channel label; both the local player's and others' messages do this.
            if (!m_pobjChat.bIsSystem)
            {
                if (m_pobjChat.bIsMe)
                {
					//称号
					if (! string.IsNullOrEmpty(pobjChat.title)) {
						content += pobjChat.title;
					}
                }
                else
                {
					//称号
					if (! string.IsNullOrEmpty(pobjChat.title)) {
						content += pobjChat.title;
					}
                }
            }
        }
        //全区公告解析
        if (m_pobjChat.type == Common.ChatMessageType.ChatMessageType_BossComingNotice && m_pobjChat.bBroadCast)
        {
            // The body is '_'-separated; token 0 is left as is and each later token that is a
            // known card id becomes a card link. For "x_101_202" with both ids known, tokens 1 and
            // 2 become links.
            string[] inTokens = m_pobjChat.content.Split('_');

            for (int i = 1; i < inTokens.Length; ++i)
            {
                CardData card = Singleton<CardDataBase>.Instance.GetCardForID(inTokens[i]);
                if (card != null)
                {
                    inTokens[i] = "<a href=\"event:card_" + card.CardId + "\"><u>" + card.CardName + "</u></a>";
                }
            }
            string infoText = LanguageSystem.Instance.IDTable.GetUIString("bossComing");
            // The template result replaces the whole line, so the channel label and title built
            // above are not shown for this type.
            text = Common.FillString(infoText, inTokens);
        }
        else if (m_pobjChat.type == Common.ChatMessageType.ChatMessageType_CheckInLegionBattleEnding)
        {
            // The body must be JSON with AtkName, DefName, Id and Date; a missing key or an Id
            // with no map entry fails here rather than showing partial text.
            JsonData jd = JsonMapper.ToObject(m_pobjChat.content);
            string infoText = LanguageSystem.Instance.IDTable.GetUIString("legionFightBMResult");
            string[] tokens = new string[4];
            tokens[0] = jd["AtkName"].ToString();
            tokens[1] = jd["DefName"].ToString();
            // The map id from the JSON is turned into the map's display name before filling the
            // template.
            tokens[2] = Singleton<MapDataBase>.Instance.GetMapData(jd["Id"].ToString()).Name;
            tokens[3] = jd["Date"].ToString();
            infoText = Common.FillString(infoText, tokens);
            text = content + infoText;
        }
        else if (m_pobjChat.type == Common.ChatMessageType.ChatMessageType_LegionBattleEnd)
        {
            // Same JSON approach as the check-in result, with winner, loser and map id filling
            // three placeholders.
            JsonData jd = JsonMapper.ToObject(m_pobjChat.content);
            string infoText = LanguageSystem.Instance.IDTable.GetUIString("legionFightResult"); // "宗门《{0}》成功攻克了宗门《{1}》的{2}城池！";
            string[] tokens = new string[3];
            tokens[0] = jd["WinLegionName"].ToString();
            tokens[1] = jd["LoseLegionName"].ToString();
            tokens[2] = Singleton<MapDataBase>.Instance.GetMapData(jd["Id"].ToString()).Name;
            infoText = Common.FillString(infoText, tokens);
            text = content + infoText;
        }
        else
        {
            // Ordinary messages show the label prefix followed by the raw body, minus the
            // FactionAll suffix when one was cut off.
            if (string.IsNullOrEmpty(branchCommand))
            {
                text = content + m_pobjChat.content;
            }
            else
            {
                text = content + m_pobjChat.content.Substring(0, m_pobjChat.content.Length - branchCommand.Length);
            }
        }

        // Existing break tags are removed before newlines become <br>, so only real newline
        // characters produce line breaks: "a<br>b\nc" renders as "ab" then "c".
        text = text.Replace("<br>", "");
        text = text.Replace("<br/>", "");
        text = text.Replace("\n", "<br>");

        // These are shared static HtEngine defaults, set before Process so this layout uses them;
        // they also affect every other user of HtEngine and the value CheckHeight subtracts.
        HtEngine.DefaultFontFace = "Font_common";
        HtEngine.DefaultFontSize = 24;
        HtEngine.LinkHoverColor = HtEngine.DefaultLinkColor;

        m_pobjHtml.html = text;
        // Process lays out the html; Height and the link objects clicked later come from this
        // call.
        m_pobjHtml.Process();
    }

    public void SetWidth(int width)
    {
        if (m_pobjHtml == null)
        {
            m_pobjHtml = GetComponent<NGUIHTML>();
        }
        // Changes the wrap width the component uses; it takes effect on the next Process, such as
        // the one at the end of Init.
        m_pobjHtml.maxLineWidth = width;
    }

    /// <summary>
    /// Receives the game object of a clicked link, which must carry both NGUILinkText and UILabel,
    /// otherwise the click is ignored.
    /// </summary>
    internal void onLinkClicked(GameObject senderGo)
    {
        NGUILinkText link = senderGo.GetComponent<NGUILinkText>();
        UILabel label = senderGo.GetComponent<UILabel>();

        if (link != null && label != null)
        {
            Debug.Log("OnClick link text " + label.text + " " + link.linkText);
            string uri = link.linkText;
            
            // Only hrefs starting with "event:" are handled; any other link does nothing.
            if (!uri.StartsWith("event:")){ return;}
            
            uri = uri.Replace("event:", "");

            // Card links carry '_'-separated fields: id, then optional level, advance, awaked flag
            // and evolution step.
            if (uri.StartsWith("card_"))
            {
                string[] param = uri.Replace("card_", "").Split('_');
                // A bare id opens the base card; with more fields a user card with id "0" is built
                // so the window shows that level and state without upgrade buttons.
                if (param.Length == 1)
                {
                    CardRuneDetailsWindow.ShowBaseCard(param[0]);
                }
                else if (param.Length == 2)
                {
                    // An empty level field counts as 0, while a non-numeric one makes int.Parse
                    // throw.
                    int level = string.IsNullOrEmpty(param[1]) ? 0 : int.Parse(param[1]);
                    UserCardInfo userCard = new UserCardInfo("0", param[0], level);
                    CardRuneDetailsWindow.Options options = new CardRuneDetailsWindow.Options();
                    options.btnUp = CardRuneDetailsWindow.ButtonType.None;
                    options.btnDown = CardRuneDetailsWindow.ButtonType.None;
                    options.fromBaseCard = true;
                    CardRuneDetailsWindow.ShowUserCard(userCard, options);
                }
                else
                {
                    int level = string.IsNullOrEmpty(param[1]) ? 0 : int.Parse(param[1]);
                    string advance = param.Length >= 3 ? param[2] : "0";
                    // Only a fourth field equal to "1" marks the card as awakened; a missing or
                    // other value means not awakened.
                    bool awaked = param.Length >= 4 ? (!string.IsNullOrEmpty(param[3]) && (param[3] == "1")) : false;
                    // For "card_101_5_2_1_3" this gives id 101, level 5, advance "2", awakened
                    // true and evolution step 3.
                    int evoStep = param.Length >= 5 ? (string.IsNullOrEmpty(param[4]) ? 0 : int.Parse(param[4])) : 0;

                    UserCardInfo userCard = new UserCardInfo("0", param[0], level, awaked, advance, evoStep);
                    CardRuneDetailsWindow.Options options = new CardRuneDetailsWindow.Options();
                    options.btnUp = CardRuneDetailsWindow.ButtonType.None;
                    options.btnDown = CardRuneDetailsWindow.ButtonType.None;
                    options.fromBaseCard = true;
                    CardRuneDetailsWindow.ShowUserCard(userCard, options);
                }
            }
            else if (uri.StartsWith("rune_"))
            {
                // Rune links are a bare id for the base rune, or id and level, where the level
                // must parse as an integer.
                string[] param = uri.Replace("rune_", "").Split('_');
                if (param.Length == 1)
                {
                    CardRuneDetailsWindow.ShowBaseRune(param[0]);
                }
                else
                {
                    UserRuneInfo userRune = new UserRuneInfo("0", param[0], int.Parse(param[1]));                    
                    CardRuneDetailsWindow.ShowUserRune(userRune, CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
                }
            }
            else if (uri.StartsWith("user_"))
            {
                // Splitting on "##" with empty entries removed yields the uid first and the
                // display name second; only the uid is used to open the profile.
                string[] param = uri.Replace("user_", "").Split(new string[]{"##"},System.StringSplitOptions.RemoveEmptyEntries);
                // The second argument is the negation of the parent's isCoopMaze flag.
                PlayerInfo.ShowOther(param[0], !m_pobjParent.isCoopMaze);
            }
            else if (uri.StartsWith("coopMaze_"))
            {
                // Clicking a co-op invite posted by the local player does nothing.
                if (m_pobjChat.srcUID == UserData.Instance.Info.UID)
                {
                    return;
                }
                string[] param = uri.Replace("coopMaze_", "").Split('_');
                // The invite must hold exactly a hall id and a room id; any other shape is
                // ignored.
                if (param.Length != 2)
                {
                    return;
                }
                int hallId = int.Parse(param[0]);
                int roomId = int.Parse(param[1]);

                // An open hall window joins immediately; otherwise the window is created and joins
                // in its load callback, which captures both ids and the sender uid.
                CoopMazeHall hall = UISystem.Instance.FindWindow<CoopMazeHall>();
                if (hall != null)
                {
                    hall.Join(hallId, roomId, m_pobjChat.srcUID);
                    return;
                }
                else
                {
                    UISystem.Instance.CreateWindow("GUI/CoopMaze/CoopMazeHall", (UIWindow layer)=>
                    {
                        (layer as CoopMazeHall).Join(hallId, roomId, m_pobjChat.srcUID);
                    });
                }
            }
            else if (uri.StartsWith("teammaze_"))
            {
                if (m_pobjChat.srcUID == UserData.Instance.Info.UID)
                {
                    return;
                }
                // The payload is JSON with '@' standing in for double quotes, which are restored
                // before parsing; it must hold tower.id and team.Id.
                JsonData jd = JsonMapper.ToObject(uri.Replace("teammaze_", "").Replace("@", "\""));
                int hallId = int.Parse(jd["tower"]["id"].ToString());
                int roomId = int.Parse(jd["team"]["Id"].ToString());

                // Joining follows the same open-or-create path as the coopMaze_ links, passing the
                // sender uid.
                CoopMazeHall hall = UISystem.Instance.FindWindow<CoopMazeHall>();
                if (hall != null)
                {
                    hall.Join(hallId, roomId, m_pobjChat.srcUID);
                    return;
                }
                else
                {
                    UISystem.Instance.CreateWindow("GUI/CoopMaze/CoopMazeHall", (UIWindow layer)=>
                    {
                        (layer as CoopMazeHall).Join(hallId, roomId, m_pobjChat.srcUID);
                    });
                }
            }
        }
    }

    /// <summary>
    /// 初始化字体还有标签等 电脑
    /// </summary>
    /// <param name="pobjChat">Pobj chat.</param>
    public void InitMain(ChatServer.Chat pobjChat)
    {
        // Builds the same line as Init but takes no parent; colors other than world and the
        // whisper name lookup still read m_pobjParent, so they rely on whatever Init last
        // assigned.
        m_pobjChat = pobjChat;
        m_n32Counter = m_pobjChat.counter;

        if (m_pobjHtml == null)
        {
            m_pobjHtml = GetComponent<NGUIHTML>();
        }


        //游戏中UI字符串的名称
        string content = "";
        string channelName = "";

        string faction = "1";

        string branchCommand = "";

        string text = "";
        switch (m_pobjChat.channelName)
        {
            case "sys":
                channelName = LanguageSystem.Instance.IDTable.GetUIString("Chat_sys");
                m_pobjHtml.m_FontColor = m_pobjParent.m_colorSystem;
                break;
            case "world":
                channelName = LanguageSystem.Instance.IDTable.GetUIString("Chat_world");
                // The one difference from Init's switch: the world channel is drawn in white
                // instead of the parent's common color.
                m_pobjHtml.m_FontColor = Color.white;
                break;
            case "legion":
                channelName = LanguageSystem.Instance.IDTable.GetUIString("Chat_gonghui");
                m_pobjHtml.m_FontColor = m_pobjParent.m_colorLegion;
                break;
            case "wisper":
                channelName = LanguageSystem.Instance.IDTable.GetUIString("Chat_pri");
                m_pobjHtml.m_FontColor = m_pobjParent.m_colorWisper;
                break;
            case "faction":
            {
                faction = UserData.Instance.MyFaction;
                if (ChatUI.Instance.isCrossServerBattle)
                {
                    faction = UserData.Instance.MyCrossServerFaction;
                }
                
                if (faction == "1")
                {
                    channelName = LanguageSystem.Instance.IDTable.GetUIString("Chat_faction_1");
                    m_pobjHtml.m_FontColor = m_pobjParent.m_colorFaction_1;
                }
                else
                {
                    channelName = LanguageSystem.Instance.IDTable.GetUIString("Chat_faction_2");
                    m_pobjHtml.m_FontColor = m_pobjParent.m_colorFaction_2;
                }
            }
                break;
            case "FactionAll":
            {
                string last = m_pobjChat.content.Substring(m_pobjChat.content.Length - 1);
                // The same two-character suffix rule as Init: the last character selects the
                // faction, and two characters are removed from the displayed body.
                branchCommand = m_pobjChat.content.Substring(m_pobjChat.content.Length - 2);
                if (last == "1")
                {
                    channelName = LanguageSystem.Instance.IDTable.GetUIString("Chat_faction_1");
                    m_pobjHtml.m_FontColor = m_pobjParent.m_colorFaction_1;
                }
                else
                {
                    channelName = LanguageSystem.Instance.IDTable.GetUIString("Chat_faction_2");
                    m_pobjHtml.m_FontColor = m_pobjParent.m_colorFaction_2;
                }
            }
                break;
            case "coopParty":
                channelName = LanguageSystem.Instance.IDTable.GetUIString("ui_coopmaze_party");
                m_pobjHtml.m_FontColor = m_pobjParent.m_colorLegion;
                break;
        }

        // As in Init, the system flag overrides the channel's label and color.
        if (m_pobjChat.bIsSystem)
        {
            channelName = LanguageSystem.Instance.IDTable.GetUIString("Chat_sys");
            m_pobjHtml.m_FontColor = m_pobjParent.m_colorSystem;
        }

        if (m_pobjChat.bNeedChannelName)
        {
            if (GameClient.Instance.m_strLanguage == "ru")
            {
                content = string.Format("[{0}]", channelName);
            }
            else
            {
                content = string.Format("【{0}】", channelName);
            }
        }
        else
        {
            content = "";
        }

        if (m_pobjChat.channelName == "wisper")
        {
            if (m_pobjChat.bIsMe)
            {
                content += LanguageSystem.Instance.IDTable.GetUIString("Chat_pri_tip");
                string[] tokens = new string[1];
                // The recipient's display name comes from the parent ChatUI, keyed by the
                // whisper's destination.
                string name = m_pobjParent.GetUserName(m_pobjChat.dstName);
                tokens[0] = "<a href=\"event:user_" + m_pobjChat.dstName + "##" + name + "\"><u>" + name + "</u></a>";
                content = Common.FillString(content, tokens);
            }
            else
            {
                if (string.IsNullOrEmpty(m_pobjChat.srcUID))
                {
                    content = "";
                }
                else
                {
                    content += "<a href=\"event:user_" + m_pobjChat.srcUID + "##" + m_pobjChat.srcName + "\"><u>";
                    
                    //称号
                    if (! string.IsNullOrEmpty(pobjChat.title)) {
                        content += pobjChat.title;
                    }
                    
                    content += m_pobjChat.srcName + "</u></a>";
                    content += LanguageSystem.Instance.IDTable.GetUIString("Chat_pri_tip2");
                }
            }
        }
        else
        {
            if (!m_pobjChat.bIsSystem)
            {
                if (m_pobjChat.bIsMe)
                {
                    //称号
                    if (! string.IsNullOrEmpty(pobjChat.title)) {
                        content += pobjChat.title;
                    }
                }
                else
                {
                    //称号
                    if (! string.IsNullOrEmpty(pobjChat.title)) {
                        content += pobjChat.title;
                    }
                }
            }
        }

        //全区公告解析
        if (m_pobjChat.type == Common.ChatMessageType.ChatMessageType_BossComingNotice && m_pobjChat.bBroadCast)
        {
            string[] inTokens = m_pobjChat.content.Split('_');
            
            for (int i = 1; i < inTokens.Length; ++i)
            {
                CardData card = Singleton<CardDataBase>.Instance.GetCardForID(inTokens[i]);
                if (card != null)
                {
                    inTokens[i] = "<a href=\"event:card_" + card.CardId + "\"><u>" + card.CardName + "</u></a>";
                }
            }
            string infoText = LanguageSystem.Instance.IDTable.GetUIString("bossComing");
            text = Common.FillString(infoText, inTokens);
        }
        else if (m_pobjChat.type == Common.ChatMessageType.ChatMessageType_CheckInLegionBattleEnding)
        {
            JsonData jd = JsonMapper.ToObject(m_pobjChat.content);
            string infoText = LanguageSystem.Instance.IDTable.GetUIString("legionFightBMResult");
            string[] tokens = new string[4];
            tokens[0] = jd["AtkName"].ToString();
            tokens[1] = jd["DefName"].ToString();
            tokens[2] = Singleton<MapDataBase>.Instance.GetMapData(jd["Id"].ToString()).Name;
            tokens[3] = jd["Date"].ToString();
            infoText = Common.FillString(infoText, tokens);
            text = content + infoText;
        }
        else if (m_pobjChat.type == Common.ChatMessageType.ChatMessageType_LegionBattleEnd)
        {
            JsonData jd = JsonMapper.ToObject(m_pobjChat.content);
            string infoText = LanguageSystem.Instance.IDTable.GetUIString("legionFightResult"); // "宗门《{0}》成功攻克了宗门《{1}》的{2}城池！";
            string[] tokens = new string[3];
            tokens[0] = jd["WinLegionName"].ToString();
            tokens[1] = jd["LoseLegionName"].ToString();
            tokens[2] = Singleton<MapDataBase>.Instance.GetMapData(jd["Id"].ToString()).Name;
            infoText = Common.FillString(infoText, tokens);
            text = content + infoText;
        }
        else
        {
            if (string.IsNullOrEmpty(branchCommand))
            {
                text = content + m_pobjChat.content;
            }
            else
            {
                text = content + m_pobjChat.content.Substring(0, m_pobjChat.content.Length - branchCommand.Length);
            }
        }
        
        // Break tags are stripped and newlines converted, so only newline characters break lines
        // in the final html.
        text = text.Replace("<br>", "");
        text = text.Replace("<br/>", "");
        text = text.Replace("\n", "<br>");
        
        // Sets the same shared HtEngine defaults as Init before processing, keeping both
        // initializers' layouts and CheckHeight consistent.
        HtEngine.DefaultFontFace = "Font_common";
        HtEngine.DefaultFontSize = 24;
        HtEngine.LinkHoverColor = HtEngine.DefaultLinkColor;

        m_pobjHtml.html = text;
        m_pobjHtml.Process();
    }
}
