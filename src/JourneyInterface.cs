/*
 * Main journey window that requests the player's journey status on load, on navigation refresh and
 * through Refresh, then rebuilds everything in OnAckJourneyStatus. Each reply recreates the boss
 * rows under the grid, selects the first one and fills the rank and point labels. It also shows
 * the next point award by type and opens the rule popup when the reply contains actCards. The
 * selected row id lives in m_strSelectThief, kept in step with the rows through OnClickThieve and
 * the OnCancelSelect broadcast, and is the id the detail window opens.
 */
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;

public class JourneyInterface : UIWindow
{
    public GameObject m_objThieveElement;
    public UIGrid m_Thieveparent;
    public UILabel m_labelCurRank;
    public UILabel m_labelCurPoint;
    public StringIDLabel m_strlabNextPoint;
    public GameObject m_objNext;

    public UITexture m_uitexCardTex;
    public UISprite m_uiHeaderSprite;
    public UILabel m_Value;
    public StarNumManager m_StarNumManager;
    public UITexture m_texBK;
    /// <summary>
    /// Next point award JSON from the last reply, which OnClickCard reads; it is null until the
    /// first successful reply.
    /// </summary>
    JsonData m_JsNextAward;
    string m_strSelectThief;



    /// <summary>
    /// Sets op.startLoading instead of calling StartLoading. The reply handler calls OnLoadOK on
    /// each of its return paths.
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;
        GameServer.Instance.Request("Journey.php?do=GetUserJourneysStatus", null ,OnAckJourneyStatus) ;
    }
    protected override void OnRefresh(UISystem.Navigation op)
    {
        GameServer.Instance.Request("Journey.php?do=GetUserJourneysStatus", null, OnAckJourneyStatus);
        UISystem.Instance.StartLoading(gameObject);
    }

    void OnAckJourneyStatus(GameServer.Response ret)
    {
        // A failed request closes the loading overlay and navigates back instead of keeping the
        // window open.
        if (ret.NetError || !ret.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            UISystem.Instance.Backward(gameObject);
            return;
        }

        // Selection is cleared before rebuilding, so the check in the loop always selects row 0.
        m_strSelectThief = null;

        //层数据发生了变化 删除之前
        for (int i = 0; i < m_Thieveparent.transform.childCount; i++)
        {
            Destroy(m_Thieveparent.transform.GetChild(i).gameObject);
        }
        // Destroy only takes effect at the end of the frame, so the children are also detached
        // now. Without this, Reposition below would still lay out the old rows.
        m_Thieveparent.transform.DetachChildren();

        //生成走休元素
        for(int i=0;i < ret.Data["journeyList"]["journeyList"].Count;i++)
        {
            GameObject g = Instantiate(m_objThieveElement);
            g.transform.parent = m_Thieveparent.transform;
            g.transform.localPosition = new Vector3(0, 0, -1);
            g.transform.localScale = new Vector3(1, 1, 1);
            g.name = "Thieve_" + i.ToString();
            // Rows are named Thieve_0, Thieve_1 and so on in list order, and each gets this window
            // as its owner. Only row 0 is created as selected, and its id is stored.
            JourneyEle ele = g.GetComponent<JourneyEle>();
            if (i == 0 && string.IsNullOrEmpty(m_strSelectThief))
            {
                m_strSelectThief = ret.Data["journeyList"]["journeyList"][i]["UserJourneyId"].ToString();
                ele.setThief(ret.Data["journeyList"]["journeyList"][i], true, gameObject);
            }
            else
            {
                ele.setThief(ret.Data["journeyList"]["journeyList"][i], false, gameObject);
            }
        }

        //当前排名
        m_labelCurRank.text = ret.Data["journeyList"]["userPointRank"].ToString();
        //当前总点数
        m_labelCurPoint.text = ret.Data["journeyList"]["userPoints"].ToString();
        //下个点数奖励点数
        m_strlabNextPoint.Format(ret.Data["journeyList"]["nextPoint"].ToString());
        m_Thieveparent.Reposition();

        // The count label is hidden first and shown again only by the award types that use it: 1,
        // 2, 3 and 10.
        m_Value.gameObject.SetActive(false);
        //下个点数奖励 固定位置
        m_JsNextAward = ret.Data["journeyList"]["nextPointAward"];
        m_objNext.SetActive(true);
        // Types 1 and 2 show a currency sprite scaled to 70 with "X" and the value, and 3 does the
        // same without rescaling. Types 4 and 7 show a card head with its stars, and 7 also shows
        // the background texture. Type 10 shows a prop image, and any other type hides the whole
        // award block.
        if (ret.Data["journeyList"]["nextPointAward"]["type"].ToString() == "1")  // 金币
        {
            m_uiHeaderSprite.spriteName = "icon_coin_1";
            m_Value.text = "X" + ret.Data["journeyList"]["nextPointAward"]["value"].ToString();
            m_Value.gameObject.SetActive(true);
            m_uiHeaderSprite.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
            m_uitexCardTex.gameObject.SetActive(false);
            m_texBK.gameObject.SetActive(false);
            m_uiHeaderSprite.transform.localScale = new Vector3(70,70,0);
        }
        else if (ret.Data["journeyList"]["nextPointAward"]["type"].ToString() == "2")  // 钻石
        {
            m_uiHeaderSprite.spriteName = "icon_dimond_2";
            m_Value.text = "X" + ret.Data["journeyList"]["nextPointAward"]["value"].ToString();
            m_Value.gameObject.SetActive(true);
            m_uiHeaderSprite.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
            m_uitexCardTex.gameObject.SetActive(false);
            m_texBK.gameObject.SetActive(false);
            m_uiHeaderSprite.transform.localScale = new Vector3(70, 70, 0);
        }
        else if (ret.Data["journeyList"]["nextPointAward"]["type"].ToString() == "3")  // 碎片
        {
            m_uiHeaderSprite.spriteName = "icon_piece_1";
            m_Value.text = "X" + ret.Data["journeyList"]["nextPointAward"]["value"].ToString();
            m_Value.gameObject.SetActive(true);
            m_uiHeaderSprite.gameObject.SetActive(true);
            m_StarNumManager.gameObject.SetActive(false);
            m_uitexCardTex.gameObject.SetActive(false);
            m_texBK.gameObject.SetActive(false);
        }
        else if (ret.Data["journeyList"]["nextPointAward"]["type"].ToString() == "4")  // 卡
        {
            var card = Singleton<CardDataBase>.Instance.GetCardForID(ret.Data["journeyList"]["nextPointAward"]["value"].ToString());
            if (card == null)
            {
                // An unknown card id returns early, so the actCards rule popup is skipped; the
                // loading overlay is closed first.
                UISystem.Instance.OnLoadOK(gameObject);
                return;
            }
            ResourceSystem.LoadAsync(Common.GetCardHeadPath(card.CardId), delegate (UnityEngine.Object asset)
            {
                m_uitexCardTex.mainTexture = asset as Texture;
            });
            m_uitexCardTex.gameObject.SetActive(true);
            m_uiHeaderSprite.gameObject.SetActive(false);
            m_Value.gameObject.SetActive(false);
            m_StarNumManager.setStarNum(card.Star);
            m_StarNumManager.gameObject.SetActive(true);
            m_texBK.gameObject.SetActive(false);

        }
        else if (ret.Data["journeyList"]["nextPointAward"]["type"].ToString() == "7")  // 卡
        {
            // Same early return as type 4 when the card id is unknown.
            var card = Singleton<CardDataBase>.Instance.GetCardForID(ret.Data["journeyList"]["nextPointAward"]["value"].ToString());
            if (card == null)
            {
                UISystem.Instance.OnLoadOK(gameObject);
                return;
            }
            ResourceSystem.LoadAsync(Common.GetCardHeadPath(card.CardId), delegate (UnityEngine.Object asset)
            {
                m_uitexCardTex.mainTexture = asset as Texture;
            });
            m_uitexCardTex.gameObject.SetActive(true);
            m_uiHeaderSprite.gameObject.SetActive(false);
            m_Value.gameObject.SetActive(false);
            m_StarNumManager.setStarNum(card.Star);
            m_StarNumManager.gameObject.SetActive(true);
            m_texBK.gameObject.SetActive(true);
        }
        else if (ret.Data["journeyList"]["nextPointAward"]["type"].ToString() == "10")  // 道具
        {
            // For props the value field holds the prop id, so the shown count comes from num
            // instead.
            var item = Singleton<PropDataBase>.Instance.GetPropDataForID(ret.Data["journeyList"]["nextPointAward"]["value"].ToString());
            Common.LoadPropImg(item.PropId, m_uitexCardTex);
            m_uiHeaderSprite.gameObject.SetActive(false);
            m_StarNumManager.gameObject.SetActive(false);
            m_texBK.gameObject.SetActive(false);
            m_uitexCardTex.gameObject.SetActive(true);
            m_Value.gameObject.SetActive(true);
            m_Value.text = "X" + ret.Data["journeyList"]["nextPointAward"]["num"].ToString();
        }
        else
        {
            m_objNext.SetActive(false);
        }

        // The rule popup is created asynchronously under this window at z -150 and receives the
        // whole journeyList object.
        if (ret.Data["journeyList"].Contains("actCards"))
        {
            ResourceSystem.LoadAsync("GUI/Journey/JourneyRule", delegate (UnityEngine.Object prefab)
            {
                var MessageUiGo = Instantiate(prefab) as GameObject;
                MessageUiGo.transform.parent = gameObject.transform;
                MessageUiGo.transform.localScale = Vector3.one;
                MessageUiGo.transform.localPosition = new Vector3(0, 0, -150);
                JourneyRule rule = MessageUiGo.GetComponent<JourneyRule>();
                rule.CreateItem(ret.Data["journeyList"]);
            });

        }
        

        // Reached only when no card lookup failed. Image and popup loads started above may still
        // finish after loading is closed.
        UISystem.Instance.OnLoadOK(gameObject);
    }
    /// <summary>
    /// 从领取界面刷新时 强制刷新
    /// </summary>
    public void Refresh()
    {
        GameServer.Instance.Request("Journey.php?do=GetUserJourneysStatus", null, OnAckJourneyStatus);
        UISystem.Instance.StartLoading(gameObject);
    }

    void OnClickCard()
    {
        // Only type 4 opens the card details, so other types, including 7, do nothing here.
        if (m_JsNextAward["type"].ToString() == "4")
        {
            var card = Singleton<CardDataBase>.Instance.GetCardForID(m_JsNextAward["value"].ToString());
            if (card == null)
            {
                return;
            }
            CardRuneDetailsWindow.ShowBaseCard(card.CardId, 0, "", "", 0, 0);
        }
    }

    /// <summary>
    /// 点击点数奖励领取
    /// </summary>
    void OnClickPointAward()
    {
        ResourceSystem.LoadAsync("GUI/Journey/JourneyPointAward", delegate (UnityEngine.Object prefab)
        {
            var MessageUiGo = Instantiate(prefab) as GameObject;
            MessageUiGo.transform.parent = gameObject.transform;
            MessageUiGo.transform.localScale = Vector3.one;
            MessageUiGo.transform.localPosition = new Vector3(0, 0, -150);
            MessageUiGo.GetComponent<JourneyPointAward>().Init();
        });

    }

    void OnClickDetail()
    {
        if (!string.IsNullOrEmpty(m_strSelectThief))
        {
            UISystem.Instance.CreateWindow("GUI/Journey/JourneyShow", (layer) =>
           {
               layer.GetComponent<JourneyShow>().Init(m_strSelectThief);
           });
        }
    }
    void OnReturn()
    {
        UISystem.Instance.Backward(gameObject);
    }

    void OnClickFriendContribution()
    {
        UISystem.Instance.CreateWindow("GUI/Journey/FriendContribution");
    }

    void OnClickThieve(string id)
    {
        // Clicking the row that is already selected does nothing.
        if (id.Equals(m_strSelectThief))
        {
            return;
        }
        if (!string.IsNullOrEmpty( m_strSelectThief))
        {
            // Every row under this window gets OnCancelSelect with the old id, and only the
            // matching row grays itself. RequireReceiver makes Unity log an error if nothing
            // handles the message.
            transform.BroadcastMessage("OnCancelSelect", m_strSelectThief, SendMessageOptions.RequireReceiver);
        }
        // The clicked row has already ungrayed itself, so only the id is recorded here;
        // OnClickDetail opens this id.
        m_strSelectThief = id;
        
    }
    void OnClickRank()
    {
        UISystem.Instance.CreateWindow("GUI/Journey/JourneyRankInterface");
    }
}
