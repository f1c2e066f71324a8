/*
 * A Unity window for a point-exchange activity. On load it asks the game server for the activity
 * status, then fills the name, point and time labels, a head texture, a goods grid, an item grid
 * and a queue of HTML dialog strings that advances one entry per click. Goods and items are built
 * asynchronously from prefabs into arrays indexed by position, and each load callback repositions
 * its grid. The exchange button is enabled when the goods' summed totalPoint is positive. Pressing
 * it sends a reward request whose reply updates the point label, rebuilds the items and dialog,
 * zeroes the goods counts, credits rewards to user data and shows them.
 */
using LitJson;
using System;
using UnityEngine;

public class ChopShopInterface : UIWindow
{
    public UIGrid m_ItemGrid;
    public UIGrid m_GoodGrid;

    public StringIDLabel m_strlabelName;
    public StringIDLabel m_strlabelPointCnt;
    public StringIDLabel m_strlabelStartT;
    public StringIDLabel m_strlabelEndT;

    public NGUIHTML m_htmlDialog;
    public UITexture m_objUITexture;
    public BoxCollider m_DialogBoxCollider;
    public BoxCollider m_buttonExchange;
    public UISprite m_sprExchange;

    /// <summary>
    /// Dialog strings shown one per click by OnClickDialog; fixed slots may stay null and are then
    /// skipped.
    /// </summary>
    private string[] m_strDialog;

    /// <summary>
    /// Set when the window closes or fails to load; OnAckGetPic checks it so a download finishing
    /// late doesn't touch the texture widget.
    /// </summary>
    private bool m_bClose;

    /// <summary>
    /// Length of m_strDialog once it is built, not the number of server entries; OnClickDialog
    /// stops when the cursor reaches it.
    /// </summary>
    private int m_n32DialogCnt;
    /// <summary>
    /// Index of the next dialog slot to show; it only moves forward until a new dialog array is
    /// built.
    /// </summary>
    private int m_n32ClickDialog;

    /// <summary>
    /// Sum of every good's totalPoint from the status reply; it decides whether exchange is enabled
    /// and is added to the shown point count after an exchange.
    /// </summary>
    private int totalPoint;

    /// <summary>
    /// Slot i is filled only when prefab i finishes loading, so slots can be null until their
    /// callbacks run.
    /// </summary>
    private GameObject[] m_objItems;
    private GameObject[] m_objGoods;

    protected override void OnLoad(UISystem.Navigation op)
    {
        // The button starts grayed with its collider off, so it can't be pressed before the status
        // reply has computed totalPoint.
        Common.setGrayColor(m_buttonExchange.gameObject, true);
        m_buttonExchange.enabled = false;
        m_bClose = false;
        // Loading stays up until OnLoadOK; OnAckActStatus calls it on both its failure and success
        // paths.
        op.startLoading = true;
        GameServer.Instance.Request("devoteMazeActivity.php?do=GetActStatus", null, OnAckActStatus);
    }

    private void OnAckActStatus(GameServer.Response res)
    {
        // On failure the window is marked closed and loading is ended before going back, so the
        // loading state doesn't stay up.
        if (res.NetError || !res.Success)
        {
            m_bClose = true;
            UISystem.Instance.OnLoadOK(gameObject);
            UISystem.Instance.Backward(gameObject);
            return;
        }

        CreateDialog(res.Data);
        m_objUITexture.gameObject.SetActive(false);

        // The cache key is the last path segment, split on either slash: "a/b\\c.png" gives
        // "c.png". OnAckGetPic and OnClickExchange use the same key.
        char[] Spit = { '/', '\\' };
        string[] headIcon = res.Data["actStatus"]["headIcon"].ToString().Split(Spit);
        string urlName = headIcon[headIcon.Length - 1];
        if (UserData.Instance.m_objTextureData.ContainsKey(urlName))
        {
            m_objUITexture.mainTexture = UserData.Instance.m_objTextureData[urlName];
            m_objUITexture.MakePixelPerfect();
            m_objUITexture.pivot = UIWidget.Pivot.BottomRight;
            // Bottom-right pivot at (7, 0, -1); OnAckGetPic and OnClickExchange place the texture
            // the same way.
            m_objUITexture.gameObject.transform.localPosition = new Vector3(7, 0, -1);
            m_objUITexture.gameObject.SetActive(true);
        }
        else
        {
            // Not cached yet: OnAckGetPic stores the download under the same key and shows it.
            WebRequest.GetUrl(res.Data["actStatus"]["headIcon"].ToString(), OnAckGetPic);
        }

        m_strlabelName.text = UserData.Instance.Info.NickName;
        // The "<number> Point" format matters: OnClickExchange parses the first space-separated
        // token back into an int.
        m_strlabelPointCnt.text = res.Data["actStatus"]["recordPoint"].ToString() + " Point";
        // Appends to whatever text the label already holds, with a space between.
        m_strlabelStartT.text += " " + res.Data["actStatus"]["time"]["start_time"].ToString();
        m_strlabelEndT.text += " " + res.Data["actStatus"]["time"]["end_time"].ToString();

        // Children are detached before Destroy because Unity destroys objects only at the end of
        // the frame, and Reposition would otherwise still lay out the old goods.
        if (m_objGoods != null)
        {
            m_GoodGrid.gameObject.transform.DetachChildren();
            for (int i = 0; i < m_objGoods.Length; i++)
            {
                Destroy(m_objGoods[i]);
            }
            m_objGoods = null;
        }

        if (res.Data["actStatus"].Contains("goods") && res.Data["actStatus"]["goods"] != null)
        {
            m_objGoods = new GameObject[res.Data["actStatus"]["goods"].Count];
            for (int i = 0; i < res.Data["actStatus"]["goods"].Count; i++)
            {
                // A per-iteration copy, so each delegate captures its own index rather than the
                // shared loop variable.
                int index = i;
                // Summed right away while the prefabs load later: goods with totalPoint 3 and 5
                // give 8, which enables exchange.
                totalPoint += int.Parse(res.Data["actStatus"]["goods"][index]["totalPoint"].ToString());
                ResourceSystem.LoadAsync("GUI/ChopShop/GoodPrefab", delegate (UnityEngine.Object prefab)
                {
                    m_objGoods[index] = Instantiate(prefab) as GameObject;
                    m_objGoods[index].transform.parent = m_GoodGrid.gameObject.transform;
                    // A zero-padded name keeps the children's names in index order, for example 7
                    // becomes "007".
                    m_objGoods[index].name = index.ToString("000");
                    m_objGoods[index].transform.localScale = Vector3.one;
                    m_objGoods[index].transform.localPosition = new Vector3(0, 0, -2);
                    m_objGoods[index].GetComponent<GoodPrefab>().Init(res.Data["actStatus"]["goods"][index]);
                    m_GoodGrid.Reposition();
                });
            }
            // Repositions the children already present; each load callback repositions again as
            // its good arrives.
            m_GoodGrid.Reposition();
        }

        CreateItem(res.Data);
        if (totalPoint > 0)
        {
            m_buttonExchange.enabled = true;
            m_buttonExchange.gameObject.GetComponent<UIButton>().OnHover(true);
            Common.setGrayColor(m_buttonExchange.gameObject, false);
        }
        UISystem.Instance.OnLoadOK(gameObject);
        // Shows the first non-empty dialog entry once loading has finished.
        OnClickDialog();
    }

    /// <summary>
    /// Rebuilds the item grid from exchangeStatus, following the same detach, destroy and
    /// async-instantiate pattern as the goods; it runs on load and again after each exchange.
    /// </summary>
    private void CreateItem(JsonData data)
    {
        if (m_objItems != null)
        {
            m_ItemGrid.gameObject.transform.DetachChildren();
            for (int i = 0; i < m_objItems.Length; i++)
            {
                Destroy(m_objItems[i]);
            }
            m_objItems = null;
        }

        if (data["actStatus"].Contains("exchangeStatus"))
        {
            m_objItems = new GameObject[data["actStatus"]["exchangeStatus"].Count];
            for (int i = 0; i < data["actStatus"]["exchangeStatus"].Count; i++)
            {
                int index = i;
                ResourceSystem.LoadAsync("GUI/ChopShop/ItemInfoPrefab", delegate (UnityEngine.Object prefab)
                {
                    m_objItems[index] = Instantiate(prefab) as GameObject;
                    m_objItems[index].transform.parent = m_ItemGrid.gameObject.transform;
                    m_objItems[index].transform.localScale = Vector3.one;
                    m_objItems[index].transform.localPosition = new Vector3(0, 0, -2);
                    m_objItems[index].name = index.ToString("000");
                    m_objItems[index].GetComponent<ItemPrefab>().Init(data["actStatus"]["exchangeStatus"][index]);
                    m_ItemGrid.Reposition();
                });
            }
            m_ItemGrid.Reposition();
        }
    }

    /// <summary>
    /// Dialog slots are fixed: 0 doing, 1 end, 2 goods, 3 point. The array always holds at least
    /// the four fixed slots, and empty slots are skipped when shown.
    /// </summary>
    private void CreateDialog(JsonData data)
    {
        m_n32DialogCnt = 0;
        m_n32ClickDialog = 0;

        if (data["actStatus"].Contains("actInfo"))
        {
            m_n32DialogCnt += data["actStatus"]["actInfo"].Count;
        }
        if (data["actStatus"].Contains("dialog"))
        {
            m_n32DialogCnt += data["actStatus"]["dialog"].Count;
        }
        
        if (m_n32DialogCnt > 0)
        {
            m_DialogBoxCollider.enabled = true;
        }
        else
        {
            m_DialogBoxCollider.enabled = false;
        }

        // The size is the total entry count, with a floor of 4 so the fixed slots exist: actInfo
        // with 2 keys and dialog with 3 gives 5 slots, and slot 4 stays null. With no entries
        // there are 4 null slots and the collider is off.
        m_strDialog = new string[Math.Max(m_n32DialogCnt, 4)];
        m_n32DialogCnt = m_strDialog.Length;
        if (data["actStatus"].Contains("actInfo"))
        {
            if (data["actStatus"]["actInfo"].Contains("doing"))
            {
                m_strDialog[0] = data["actStatus"]["actInfo"]["doing"].ToString();
            }
            if (data["actStatus"]["actInfo"].Contains("end"))
            {
                m_strDialog[1] = data["actStatus"]["actInfo"]["end"].ToString();
            }
        }

        if (data["actStatus"].Contains("dialog"))
        {
            if (data["actStatus"]["dialog"].Contains("goods"))
            {
                m_strDialog[2] = data["actStatus"]["dialog"]["goods"].ToString();
            }
            if (data["actStatus"]["dialog"].Contains("point"))
            {
                m_strDialog[3] = data["actStatus"]["dialog"]["point"].ToString();
            }
        }
    }

    /// <summary>
    /// Caches the downloaded texture under the last URL segment, so later loads and exchanges find
    /// it in UserData without downloading again.
    /// </summary>
    private void OnAckGetPic(UnityEngine.Networking.UnityWebRequest www)
    {
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogErrorFormat("ChopShopInterface OnAckGetPic {0} error: {1}", www.uri, www.error);
            return;
        }
        var texture = (www.downloadHandler as UnityEngine.Networking.DownloadHandlerTexture).texture;
        if (texture == null)
        {
            Debug.LogErrorFormat("ChopShopInterface OnAckGetPic {0} error: texture is null", www.uri);
            return;
        }

        char[] Spit = { '/', '\\' };
        string[] strUrl = www.url.Split(Spit);
        string urlName = strUrl[strUrl.Length - 1];
        UserData.Instance.AddTexture(urlName, texture);

        // The texture is cached even after close, but only shown while the window is open.
        if (!m_bClose)
        {
            m_objUITexture.mainTexture = texture;
            m_objUITexture.MakePixelPerfect();
            m_objUITexture.pivot = UIWidget.Pivot.BottomRight;
            m_objUITexture.gameObject.transform.localPosition = new Vector3(7, 0, -1);
            m_objUITexture.gameObject.SetActive(true);
        }
    }

    private void OnClose()
    {
        // Set before Backward so a download still in flight won't write to this window.
        m_bClose = true;
        UISystem.Instance.Backward(gameObject);
    }

    /// <summary>
    /// Shows the next non-empty slot and advances the cursor, recursing past null or empty ones.
    /// With slots [null, "x", null, "y"], the first call shows x, the second shows y and the third
    /// turns the click collider off.
    /// </summary>
    private void OnClickDialog()
    {
        if (m_n32ClickDialog >= m_n32DialogCnt)
        {
            m_DialogBoxCollider.enabled = false;
            return;
        }

        if (string.IsNullOrEmpty(m_strDialog[m_n32ClickDialog]))
        {
            m_n32ClickDialog += 1;
            OnClickDialog();
            return;
        }

        // Font defaults are set on the global HTML engine before Process, so they apply to this
        // render.
        HTMLEngine.HtEngine.DefaultFontFace = "Font_common";
        HTMLEngine.HtEngine.DefaultFontSize = 24;
        m_htmlDialog.html = m_strDialog[m_n32ClickDialog];
        m_htmlDialog.Process();
        m_n32ClickDialog += 1;
    }

    private void OnClickExchange()
    {
        UISystem.Instance.StartLoading(this.gameObject);
        // This overload sends the request; the overload that takes a Response handles the reply
        // and calls OnLoadOK on each path.
        GameServer.Instance.Request("devoteMazeActivity.php?do=GetReward", null, OnClickExchange);
    }

    private void OnClickExchange(GameServer.Response res)
    {
        if (res.NetError || !res.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            return;
        }

        char[] Spit = { '/', '\\' };
        string[] headIcon = res.Data["actStatus"]["headIcon"].ToString().Split(Spit);
        string urlName = headIcon[headIcon.Length - 1];
        // The head texture is swapped only when one is already set and its name differs from the
        // new key.
        if (m_objUITexture.mainTexture != null && urlName != m_objUITexture.mainTexture.name)
        {
            if (UserData.Instance.m_objTextureData.ContainsKey(urlName))
            {
                m_objUITexture.mainTexture = UserData.Instance.m_objTextureData[urlName];
                m_objUITexture.MakePixelPerfect();
                m_objUITexture.pivot = UIWidget.Pivot.BottomRight;
                m_objUITexture.gameObject.transform.localPosition = new Vector3(7, 0, -1);
                m_objUITexture.gameObject.SetActive(true);
            }
            else
            {
                WebRequest.GetUrl(res.Data["actStatus"]["headIcon"].ToString(), OnAckGetPic);
            }
        }

        // Adds totalPoint to the number on the label: "120 Point" with totalPoint 8 becomes "128
        // Point".
        m_strlabelPointCnt.text = ((int.Parse(m_strlabelPointCnt.text.Split(' ')[0]) + totalPoint).ToString() + " Point");
        CreateItem(res.Data);

        // Unlike CreateDialog, only the dialog object is counted here; actInfo is ignored.
        m_n32DialogCnt = 0;
        m_n32ClickDialog = 0;

        if (res.Data["actStatus"].Contains("dialog"))
        {
            m_n32DialogCnt += res.Data["actStatus"]["dialog"].Count;
        }

        if (m_n32DialogCnt > 0)
        {
            m_DialogBoxCollider.enabled = true;
        }
        else
        {
            m_DialogBoxCollider.enabled = false;
        }

        // Only dialog entries are read here; slots 2 and 3 hold goods/point, and reward/finsh
        // override them when present.
        m_strDialog = new string[Math.Max(m_n32DialogCnt, 4)];
        m_n32DialogCnt = m_strDialog.Length;
        if (res.Data["actStatus"].Contains("dialog"))
        {
            if (res.Data["actStatus"]["dialog"].Contains("goods"))
            {
                m_strDialog[2] = res.Data["actStatus"]["dialog"]["goods"].ToString();
            }
            if (res.Data["actStatus"]["dialog"].Contains("point"))
            {
                m_strDialog[3] = res.Data["actStatus"]["dialog"]["point"].ToString();
            }
            if (res.Data["actStatus"]["dialog"].Contains("reward"))
            {
                m_strDialog[2] = res.Data["actStatus"]["dialog"]["reward"].ToString();
            }
            if (res.Data["actStatus"]["dialog"].Contains("finsh"))
            {
                m_strDialog[3] = res.Data["actStatus"]["dialog"]["finsh"].ToString();
            }
        }

        DebugLog.Log(res.Data.ToJson());

        // After an exchange every good's count is zeroed and the button's UIButton and collider
        // are disabled.
        if (m_objGoods != null)
        {
            for (int i = 0; i < m_objGoods.Length; i++)
            {
                m_objGoods[i].GetComponent<GoodPrefab>().Clear();
            }

            m_buttonExchange.gameObject.GetComponent<UIButton>().enabled = false;
            m_buttonExchange.enabled = false;
            m_buttonExchange.gameObject.GetComponent<UIButton>().UpdateColor(false, true);
        }

        // Each reward kind is queued with BonusShow. Ticket, Cash, Coins and ContractTicket are
        // also added to user info, and a value of "0" is skipped for those kinds.
        if (res.Data["actStatus"]["reward"].Contains("card") == true)
        {
            for (int i = 0; i < res.Data["actStatus"]["reward"]["card"].Count; i++)
            {
                BonusShow.AddBonus("Card_" + res.Data["actStatus"]["reward"]["card"][i]["CardId"].ToString());
            }
        }
        
        if (res.Data["actStatus"]["reward"].Contains("Ticket") == true && res.Data["actStatus"]["reward"]["Ticket"].ToString() != "0")
        {
            BonusShow.AddBonus("Ticket_" + res.Data["actStatus"]["reward"]["Ticket"].ToString());
            UserData.Instance.Info.Ticket = UserData.Instance.Info.Ticket + int.Parse(res.Data["actStatus"]["reward"]["Ticket"].ToString());
        }

        if (res.Data["actStatus"]["reward"].Contains("Cash") == true && res.Data["actStatus"]["reward"]["Cash"].ToString() != "0")
        {
            BonusShow.AddBonus("Cash_" + res.Data["actStatus"]["reward"]["Cash"].ToString());
            UserData.Instance.Info.Cash = UserData.Instance.Info.Cash + int.Parse(res.Data["actStatus"]["reward"]["Cash"].ToString());
        }

        if (res.Data["actStatus"]["reward"].Contains("Coins") == true && res.Data["actStatus"]["reward"]["Coins"].ToString() != "0")
        {
            BonusShow.AddBonus("Coins_" + res.Data["actStatus"]["reward"]["Coins"].ToString());
            UserData.Instance.Info.Coins = UserData.Instance.Info.Coins + int.Parse(res.Data["actStatus"]["reward"]["Coins"].ToString());
        }

        if (res.Data["actStatus"]["reward"].Contains("cardChips") == true)
        {
            JsonData js = res.Data["actStatus"]["reward"]["cardChips"];
            if (js != null && js.IsArray == true)
            {
                for (int i = 0; i < js.Count; ++i)
                {
                    // Chips are queued as "CardChip_<ChipId>_<Num>"; props use "&" between id and
                    // count.
                    BonusShow.AddBonus("CardChip_" + js[i]["ChipId"] + "_" +
                        js[i]["Num"]);
                }
            }
        }

        if (res.Data["actStatus"]["reward"].Contains("Prop") == true)
        {
            JsonData js = res.Data["actStatus"]["reward"];
            for (int i = 0; i < js["Prop"].Count; ++i)
            {
                BonusShow.AddBonus("Prop_" + js["Prop"][i]["PropId"] + "&" + js["Prop"][i]["Num"]);
            }
        }

        if (res.Data["actStatus"]["reward"].Contains("ContractTicket") == true && res.Data["actStatus"]["reward"]["ContractTicket"].ToString() != "0")
        {
            BonusShow.AddBonus("ConTicket_" + res.Data["actStatus"]["reward"]["ContractTicket"].ToString());
            UserData.Instance.Info.ContractTicket = UserData.Instance.Info.ContractTicket + int.Parse(res.Data["actStatus"]["reward"]["ContractTicket"].ToString());
        }

        UISystem.Instance.OnLoadOK(gameObject);
        // Shows the queued bonuses, then the first non-empty entry of the rebuilt dialog.
        BonusShow.Show(null);
        OnClickDialog();
    }

    private void OnClickRank()
    {
        UISystem.Instance.CreateWindow("GUI/ChopShop/ChopShopRankInterface");
    }
}
