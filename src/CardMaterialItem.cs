/*
 * One material slot in the exchange panel, showing either a card (head texture and stars) or a
 * prop image, with have/need labels and a fill bar set to their ratio. v_Init fills a card slot,
 * InitByItem a prop slot, and m_Init a card slot from JSON with HavedCount and TotalCount. In
 * MoreOption mode the slot shows a selected or unselected marker, and a preselected slot reports
 * its id to cardExchangeSet.OnChangeMateria, which calls UpdataState back on every slot. Clicks
 * open card or prop details, and OnClickExChange posts a legion buy for this card id after
 * confirmation.
 */
using LitJson;
using UnityEngine;

public class CardMaterialItem : MonoBehaviour
{
	public GameObject           yiXuanZhong;                    //选中
	public GameObject           huanChengTa;                    //未选中
	public CardExchangeSet      cardExchangeSet;
	public Transform			locatorCardObject;				//保存模型节点

    public UILabel              m_labelCount;                   //显示数量

    public UITexture            m_headFace;                     //卡片头像

    public UISprite             m_foreGround;                   //兑换进度

    public UILabel              m_nowHave;                      //现在拥有的
    public UILabel              m_totalNeed;                    //需要的

	public StarNumManager		stars;							//星星的数量
	public string               m_n32ID;                        //卡片ID

	private JsonData            m_JsData;                       //服务器数据
    private AwardContent        m_scripts;                      //父级脚本
	private CardData			m_cardInfo;						//卡牌信息
	private CardObject			cardObject;						//卡牌模型

	/// <summary>
	/// Set only by InitByItem and not cleared by the other init methods; it switches OnClickCard to
	/// the prop detail box.
	/// </summary>
	private bool 				isProp;

	public GameObject m_cardObj;
	public GameObject m_propObj;
	public UITexture m_prop;

	public bool isMoreOperation;
	/// <summary>
	/// m_n32ID is stored even when the card id is unknown, but then the labels, stars and texture
	/// are left as they were.
	/// </summary>
	public void m_Init(string id,JsonData d)
    {
		m_cardObj.SetActive (true);
		m_propObj.SetActive (false);
        m_JsData = d;
        CardData cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(id);
        m_n32ID = id;

        if (cardInfo == null)
        {
            return;
        }

        stars.setStarNum(cardInfo.Star);
        m_nowHave.text =  m_JsData["HavedCount"].ToString();
        m_totalNeed.text = m_JsData["TotalCount"].ToString();
        // The float cast avoids integer division: 3 of 5 gives 0.6 rather than 0.
        m_foreGround.fillAmount = int.Parse(m_JsData["HavedCount"].ToString()) / (float)int.Parse(m_JsData["TotalCount"].ToString());
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(cardInfo.CardId), (Object asset) =>
        {
			m_headFace.mainTexture = asset as Texture;
		});
    }
	
	/// <summary>
	/// Card slot entry: an unknown id returns before labels, markers and selection are touched.
	/// </summary>
	public void v_Init(string id,int totalCount, int currentCount, bool _isMoreOperation = false, bool Select = false)
	{
		m_cardObj.SetActive (true);
		m_propObj.SetActive (false);
		isMoreOperation = _isMoreOperation;
		CardData cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(id);
		m_n32ID = id;

		if (cardInfo == null)
		{
			return;
		}

		stars.setStarNum(cardInfo.Star);
		m_totalNeed.text = totalCount.ToString() == null ? "" : totalCount.ToString();
		m_nowHave.text = currentCount.ToString() == null ? "" : currentCount.ToString();
		// The division is in float, so a totalCount of 0 does not throw.
		m_foreGround.fillAmount = currentCount / (float)totalCount;
		ResourceSystem.LoadAsync(Common.GetCardHeadPath(cardInfo.CardId), (Object asset) =>
		                         {
			m_headFace.mainTexture = asset as Texture;
		});
		// Only MoreOption mode shows a marker; otherwise both markers are hidden, guarded by the
		// yiXuanZhong null check.
		if (isMoreOperation == true)
		{
			if (Select == true)
			{
				yiXuanZhong.SetActive(true);
				huanChengTa.SetActive(false);
				// Reporting the preselection lets the parent set m_Status and the button state
				// before the player clicks anything.
				OnHuanChengTaClicked();
			}
			else
			{
				yiXuanZhong.SetActive(false);
				huanChengTa.SetActive(true);
			}
		}
		else
		{
			if (yiXuanZhong != null)
			{
				yiXuanZhong.SetActive(false);
				huanChengTa.SetActive(false);
			}
		}
	}

	public void InitByItem(string id,int totalCount, int currentCount, bool _isMoreOperation = false, bool Select = false)
	{
		// Prop slot entry: no card lookup, so the labels and fill are always set, and the image
		// comes from Common.LoadPropImg.
		isProp = true;
		m_cardObj.SetActive (false);
		m_propObj.SetActive (true);
		isMoreOperation = _isMoreOperation;
		m_n32ID = id;
		m_totalNeed.text = totalCount.ToString() == null ? "" : totalCount.ToString();
		m_nowHave.text = currentCount.ToString() == null ? "" : currentCount.ToString();
		m_foreGround.fillAmount = currentCount / (float)totalCount;
		//设置道具图片
		Common.LoadPropImg (m_n32ID, m_prop);
		if (isMoreOperation == true)
		{
			if (Select == true)
			{
				yiXuanZhong.SetActive(true);
				huanChengTa.SetActive(false);
				OnHuanChengTaClicked();
			}
			else
			{
				yiXuanZhong.SetActive(false);
				huanChengTa.SetActive(true);
			}
		}
		else
		{
			if (yiXuanZhong != null)
			{
				yiXuanZhong.SetActive(false);
				huanChengTa.SetActive(false);
			}
		}
	}


    //点击兑换
    private void OnClickExChange()
    {
        // The confirm box result goes to OnExchange.
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelRechargeBoxPrefab",
            (UIMessageBox layer) =>
            {
                AgreeCancelRechargeBox agreeBox= layer.GetComponent<AgreeCancelRechargeBox>();
                agreeBox.Init("buyCardLegionShopTip");
                agreeBox.SetCallback(OnExchange);
            }
        );
    }
    //是否兑换
    private void OnExchange(int ret)
    {
        // 0 cancels and 1 posts the buy; any other value does nothing.
        if (ret == 0)
        {
            return;
        }
        if (ret == 1)
        {
            WWWForm frm = new WWWForm();
            frm.AddField("CardId", m_n32ID);
            GameServer.Instance.Request("legion.php?do=Buy", frm, OnAckExchange);
            UISystem.Instance.StartLoading(null);
        }
    }

	//兑换回包协议
	private void OnAckExchange(GameServer.Response res)
	{
		// Only closes the loading opened in OnExchange; the reply is not read.
		UISystem.Instance.OnLoadOK(null);
	}

	//点击卡牌头像
    private void OnClickCard()
    {
		// For a prop whose id is not in PropDataBase no box is shown.
		if(!isProp){
      		CardRuneDetailsWindow.ShowBaseCard(m_n32ID, 0, "", "", 0, 0); 
		}else{
			//道具界面
			JsonData data = Singleton<PropDataBase>.Instance.GetPropForID(m_n32ID);
			if (data == null)
			{
				return;
			}
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropDetailBoxPrefab",
			                                   (UIMessageBox box) =>
			                                   {
				box.GetComponent<PropDetailBox>().init(data);
			}
			);
		}
    }

	//点击换，选中该卡牌
	private void OnHuanChengTaClicked()
	{
		// Does nothing when cardExchangeSet is unset, so the slot then never reports its
		// selection.
		if (cardExchangeSet != null)
		{
			cardExchangeSet.OnChangeMateria(m_n32ID);
		}
	}

	//设置本身状态
	public void UpdataState(bool select)
	{
		// Exactly one of the two markers is visible after each call.
		if (select)
		{
			yiXuanZhong.SetActive(true);
			huanChengTa.SetActive(false);
		}
		else
		{
			yiXuanZhong.SetActive(false);
			huanChengTa.SetActive(true);
		}
	}
}
