/*
 * Recharge-reward panel with two tabs chosen by current_item: 1 lists only the entry the player
 * should act on now, and 2 lists every entry. Init reads UserActivity.Instance.m_payWelfare, whose
 * last element is the amount recharged and whose other elements, keyed "0", "1" and so on, are
 * reward tiers. It sets the progress bar, builds both lists and sets the button state, then
 * showGrid redraws. OnClickExchange claims the current entry, and OnAckReceive queues the bonuses,
 * refreshes the data and broadcasts Enter.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class PaymentInterface : MonoBehaviour {

	public GameObject oneAward;              //单次活动界面
	public GameObject totalAward;            //总奖励活动界面
	public ProcessBarSet m_bar;              //进度条
	public UITexture texture;
	public UIButtonMessage	m_btn;           //转换按钮

	public UILabel reward;                   //活动界面切换Label
	JsonData data;                           //服务器获取的数据
	int current;                             //表示当前充值多少钱
	List<JsonData> List_data;                //总数据集合
	List<JsonData> List_data_Current;                //当前数据集合
	public GameObject ConsumePrefable;

	public GameObject m_list;
	public UIGrid m_grid;
	public GameObject ScrollBar;

	/// <summary>
	/// Set only when the current entry has Get "1", which is the only case in which tab 1 shows the
	/// claim button.
	/// </summary>
	bool show_m_btn;

	/// <summary>
	/// Called after a claim; forces tab 1 so the player sees the new current entry.
	/// </summary>
	public void refresh(){
		Init (1);
	}

	/// <summary>
	/// An item of 0 keeps the current tab, and a positive value switches to that tab.
	/// </summary>
	public void  Init(int item = 0){
		show_m_btn = false;
		JsonData jsonDat = new JsonData();
		//搜索到不为空则为对应的值
		if (item > 0) {
			current_item = item;
		}
		//修改Texture 
		if (current_item == 1) {
			ResourceSystem.LoadAsync("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/text_quanbujiangli", (UnityEngine.Object a) => {
				texture.mainTexture = a as Texture;
			});
		} else {
			ResourceSystem.LoadAsync("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/text_dangqianjiangli", (UnityEngine.Object a) => {
				texture.mainTexture = a as Texture;
			});
		}
		//获取数据
		data=UserActivity.Instance.m_payWelfare;
		// With five elements, for example, the amount is at index 4 and the tiers are keys "0" to
		// "3".
		current=int.Parse(data[data.Count-1].ToString());
		bool first=false;
		//初始化数据
		List_data=new List<JsonData>();
		List_data_Current=new List<JsonData>();
		for(int i=0;i<data.Count-1;i++)
		{
			// Tiers are read by string key, so they must be named "0" up to Count-2.
			JsonData temp=data[i.ToString()];
			int needCash=int.Parse(temp["Cash"].ToString());
			string hasGet=temp["Get"].ToString();

			#region 增加对cash为0的情况处理 
			//进度条设置的处理
			if(needCash==0)
			{
				// A Cash of 0 is rewritten as 1 in the shared data as well, so ReflashBar never
				// divides by zero.
				data[i.ToString()]["Cash"]="1";
				needCash=1;
			}
			#endregion
			// The first tier marked "1", the state in which the claim button is enabled, sets the
			// bar.
			if(hasGet.Equals("1"))
			{
				if(!first)
				{
					m_bar.GetComponent<ProcessBarSet>().ReflashBar(current,needCash);
					first=true;
				}
			}
			else{
				// Otherwise the bar uses the first tier the amount has not reached, so 300
				// recharged against tiers of 100 and 500 draws 300 out of 500.
				if(current<needCash && !first )
				{
					m_bar.GetComponent<ProcessBarSet>().ReflashBar(current,needCash);
					first=true;
				}
				else if(current>needCash&& i==data.Count-2&&!first)//只剩下最后一个未领取时
				{
					m_bar.GetComponent<ProcessBarSet>().ReflashBar(current,needCash);
					first=true;
				}
			}
			List_data.Add(temp);

			// With nothing recharged, the first tier is the current one and cannot be claimed.
			if(current==0)
			{
				if(i==0)
				{
					List_data_Current.Add(temp);
					setBtnEnable(false);
				}
			}
			else
			{
				// Otherwise the current entry is the first tier with Get "0" or "1"; a "2" tier
				// qualifies only when it is the last one, so a fully claimed list still shows its
				// final tier.
				if(hasGet=="0" && List_data_Current.Count<=0)
				{
					List_data_Current.Add(temp);
					setBtnEnable(false);
				}
				if(hasGet=="1" && List_data_Current.Count<=0)
				{
					List_data_Current.Add(temp);
					show_m_btn = true;
					setBtnEnable(true);
				}
				if(hasGet=="2" && List_data_Current.Count<=0)
				{
					int lastIndex=data.Count-2;
					if(i==lastIndex )
					{
						List_data_Current.Add(temp);
						setBtnEnable(false);
					}
				}
			}
		}

		//执行初始化工作
		showGrid ();

	}
	/// <summary>
	/// Tab 1 draws List_data_Current with dragging and the scroll bar off, and shows the button
	/// only if show_m_btn is set. Tab 2 draws List_data with dragging and the scroll bar on, and
	/// hides the button. Both reset the scroll bar to 0.
	/// </summary>
	private void showGrid()
	{
		clearGrid ();
		List<JsonData> activeData;
		if (current_item == 1) {
			activeData = List_data_Current;
			if (GameClient.Instance.m_strLanguage == "en") {
				reward.text = "Current Reward：";
			} else {
				reward.text = "当前奖励：";
			}
			m_list.GetComponent<UIDraggablePanel>().enabled = false;
			
			if (show_m_btn) {
				m_btn.gameObject.SetActive (true);
			} else {
				m_btn.gameObject.SetActive (false);
			}
			ScrollBar.gameObject.SetActive (false);
		} else {
			activeData = List_data;
			if (GameClient.Instance.m_strLanguage == "en") {
				reward.text = "All Reward：";
			} else {
				reward.text = "全部奖励：";
			}
			m_list.GetComponent<UIDraggablePanel>().enabled = true;
			m_btn.gameObject.SetActive (false);
			ScrollBar.gameObject.SetActive (true);
		}
		for (int i = 0; i < activeData.Count; i++) {

			CreateConsumePrefab (activeData [i]);

		}
		m_grid.Reposition ();
		ScrollBar.GetComponent<UIScrollBar> ().scrollValue = 0;
	}
	/// <summary>
	/// 创建活动层
	/// </summary>
	private void CreateConsumePrefab(JsonData data)
	{
		GameObject go=Instantiate<GameObject>(this.ConsumePrefable);
		go.transform.parent=m_grid.transform;
		go.transform.localPosition=Vector3.zero;
		go.transform.localScale = Vector3.one;
		JsonData jd = new JsonData ();
		// The entry is deep-copied through JSON so that the type swaps below leave List_data
		// unchanged.
		jd = JsonMapper.ToObject (data.ToJson ());
		// Swaps award type codes before handing the entry to ChargePrefable: "4" and "1" trade
		// places and "5" becomes "2". An award coded "4" is passed on as "1".
		for (int i = 0; i < jd["Award"].Count; i++) {
			if(jd["Award"][i]["AwardType"].ToString() == "4")
			{
				jd["Award"][i]["AwardType"] = "1";
			}
			else if(jd["Award"][i]["AwardType"].ToString() == "1")
			{
				jd["Award"][i]["AwardType"] = "4";
			}
			else if(jd["Award"][i]["AwardType"].ToString() == "5")
			{
				jd["Award"][i]["AwardType"] = "2";
			}
		}
		go.GetComponent<ChargePrefable>().initConsume(jd);
	
	}
	/// <summary>
	/// 清空活动层
	/// </summary>
	private void clearGrid()
	{
		if(m_grid.transform.childCount==0)
			return;
		for (int i = 0; i < m_grid.transform.childCount; i++) {
			
			// Destroy is deferred, so childCount stays the same during the loop and every child is
			// reached; DetachChildren then empties the grid at once.
			Destroy(m_grid.transform.GetChild(i).gameObject);
		}
		m_grid.transform.DetachChildren ();
		m_grid.Reposition ();
	
	}
	private void setBtnEnable(bool enabled)
	{
		if(m_btn)
			{
				m_btn.gameObject.gameObject.GetComponent<UIButton>().isEnabled=enabled;
				Common.setGrayColor(m_btn.gameObject,!enabled);
				
			}
	}
	/// <summary>
	/// 1 is the current-reward tab and 2 the all-rewards tab; the panel starts on 1.
	/// </summary>
	private int current_item = 1;      //当前的标签状态
	/// <summary>
	/// Switches tab and loads the same texture Init uses for the tab being switched to, then
	/// redraws.
	/// </summary>
	public void OnClickLevelBtn()
	{
		if(current_item == 1){
			ResourceSystem.LoadAsync("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/text_dangqianjiangli", (UnityEngine.Object a) => {
				texture.mainTexture = a as Texture;
			});
			current_item = 2;
		}
		else{
			ResourceSystem.LoadAsync("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/text_quanbujiangli", (UnityEngine.Object a) => {
				texture.mainTexture = a as Texture;
			});
			current_item = 1;
		}
		showGrid ();
	}
	/// <summary>
	/// 按钮点击（领取）
	/// </summary>
	private void OnClickExchange()
	{
		WWWForm form = new WWWForm();
		// Type "1" marks the recharge reward; the id is that of the single entry in
		// List_data_Current.
		form.AddField("type","1");
		form.AddField("id",List_data_Current[0]["Id"].ToString());
		GameServer.Instance.Request("shop.php?do=RecieveAward", form, OnAckReceive);
		UISystem.Instance.StartLoading(gameObject);
	}
	
	/// <summary>
	/// 回调函数
	/// </summary>
	void OnAckReceive(GameServer.Response res)
	{
		// The loading indicator is cleared before success is checked.
		UISystem.Instance.OnLoadOK (gameObject);
		if (!res.Success)
		{
			return;
		}
		// The data is refreshed here with refresh, and again after the bonuses with a callback
		// that broadcasts Enter.
		UserActivity.Instance.OnReflash(this.refresh);
		UserData.Instance.RequestUserInfo();
		
		if (res.Data == null)
		{
			return;
		}

		if (res.Data.Contains("Award"))
		{
			for (int i = 0, c = res.Data["Award"].Count; i < c; i++)
			{
				AddBonus(res.Data["Award"][i]);
			}
		}
		else
		{
			AddBonus(res.Data);
		}
		
		BonusShow.Show(null);
		UserActivity.Instance.OnReflash(() => {
			// BroadcastMessage calls Enter on every component below the grandparent transform that
			// has such a method.
			base.gameObject.transform.parent.parent.BroadcastMessage("Enter");
		});
	}
	
	void AddBonus(LitJson.JsonData data)
	{
		// Same mapping as LevelRewardInterface: AwardType "5" with AwardValue "30" becomes
		// "Cash_30".
		string key = (data.Contains("AwardType")) ? data["AwardType"].ToString() : null;
		key = key == "1" ? "Card" : key == "2" ? "Rune" :
			key == "3" ? "Ticket" : key == "4" ? "Coins" : key == "5" ? "Cash" : null;
		if (key == null) {
			return;
		}
		key += "_" + data["AwardValue"].ToString();
		BonusShow.AddBonus(key);
	}
}
