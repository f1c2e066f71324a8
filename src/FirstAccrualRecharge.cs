/*
 * Drives a tiered recharge-reward window. init requests the player's total and the gift tiers, and
 * OnRechargeGiftInfos fills each tier's label, progress bar and claim hint before selecting the
 * first tier. Gear stores the selected tier's day list in AwardByDay and its AccountId, then
 * rebuilds each day's reward items and status. The claim buttons read those two fields, so they
 * send the selected tier together with the chosen day. A successful claim shows a message, calls
 * init again and reloads user info.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;


public class FirstAccrualRecharge : UIWindow
{
   
	public UILabel 		m_labCurrentRecharge;//当前充值
	public UILabel[]	m_labRechargeCash;//充多少金钻
	public UILabel[]	m_labDays;//第几天几天是红色
	public UILabel[]    m_labBtnTextStatus;//领取状态文本显示
	public UITexture[]	m_texReceived;//已经领取
	public UISprite[]	m_sprAvailable;//可领取
	public UISprite[]	m_sprNotCollectable;//不可领取
	public UISprite[]	m_sprSelectBtn;//选中状态
	public UISprite[]	m_sprTips;//领取提示图片
	public UISprite[]	m_sprAwardBtnBG;//领取按钮颜色 未激活或者已激活
	public UISprite[]  	m_sprAwardBG;//根据天数奖励改变背景颜色
	public SimpleProcessBar[]	mProcessBar;
	public GameObject	m_pobjRechargeAwards;
	public UIGrid[]		uiGrids;
	/// <summary>
	/// Holds each tier's full JSON keyed by tier index, rebuilt on every refresh and read by
	/// OnAwardsTips.
	/// </summary>
	private Dictionary<int,JsonData>AwardTips=new Dictionary<int, JsonData>();
	/// <summary>
	/// Set by Gear to the selected tier's per-day list. InterfaceShowStatus and the claim buttons
	/// index into it by day.
	/// </summary>
	private JsonData AwardByDay;
	private JsonData giftInfo;
	private int curCash=0;//充值
	private int AccountId;//购买档总ID
	protected override void OnLoad(UISystem.Navigation op){
	}

	public void init(){
		GameServer.Instance.Request("rechargeGiftByStone.php?do=GetUserRechargeGiftInfos",null,OnRechargeGiftInfos);
	}

	private void OnRechargeGiftInfos(GameServer.Response res){
		if(!res.Success){
			UISystem.Instance.Backward(gameObject);
			return;
		}
		// Cleared first because init runs again after every claim, and Dictionary.Add throws on a
		// duplicate key.
		AwardTips.Clear();
		//当前充值信息
		m_labCurrentRecharge.text=res.Data["payAmount"].ToString();//当前金钻
		curCash=int.Parse(res.Data["payAmount"].ToString());
		
		giftInfo=res.Data["giftInfo"];
		for (int i=0;i<res.Data["giftInfo"].Count;i++)
		{
			//返钻数
			m_labRechargeCash[i].text=res.Data["giftInfo"][i]["Name"].ToString();
			//返钻天数
			AwardByDay=res.Data["giftInfo"][i]["AwardByDay"][i];
			//提示
			AwardTips.Add(i,res.Data["giftInfo"][i]);
			//进度条处理
			RechargeProgress(i);

		}
		OnAwardsTips();
		OnClickFirstGear();
	}
	//处理领取提示图，颜色变化
	private void OnAwardsTips(){

		// For each tier, this walks its days. Status 3 or 4 marks the button background as
		// activated, and the first day with status 3 shows the red-dot hint and stops the walk. A
		// status 4 while the last two days are also 4 shows the completed hint. Any other day only
		// sets the hint sprite name without showing it.
		foreach (KeyValuePair<int, JsonData> item in AwardTips) {
			for(int a=0;a<item.Value["AwardByDay"].Count;a++){
				//处理已激活的档次背景颜色
				if(item.Value["AwardByDay"][a]["dayStatus"].ToString()=="3" ||item.Value["AwardByDay"][a]["dayStatus"].ToString()=="4"){
					m_sprAwardBtnBG[item.Key].spriteName="yijihuo_anniu";
					}
				if(item.Value["AwardByDay"][a]["dayStatus"].ToString()=="3"){

					m_sprTips[item.Key].spriteName="hongdian";
					m_sprAwardBtnBG[item.Key].spriteName="yijihuo_anniu";
					m_sprTips[item.Key].gameObject.SetActive(true);
					break;
				}else if(item.Value["AwardByDay"][a]["dayStatus"].ToString()=="4"&& item.Value["AwardByDay"][item.Value["AwardByDay"].Count-2]["dayStatus"].ToString()=="4"&&item.Value["AwardByDay"][item.Value["AwardByDay"].Count-1]["dayStatus"].ToString()=="4"){
					m_sprTips[item.Key].spriteName="yiwancheng";
					m_sprAwardBtnBG[item.Key].spriteName="yilingqu_anniu";//设置背景颜色
					m_sprTips[item.Key].gameObject.SetActive(true);
				}else{
					m_sprTips[item.Key].spriteName="chakan_icon";
				}
			}
		}
	}

	//进度条显示
	private void RechargeProgress(int index){
		
		// Below this tier's threshold the bar shows curCash over the threshold, so 300 of 1000
		// gives 0.3. The bar stays hidden when the previous tier is also unreached, so only the
		// first unreached tier shows one.
		if(curCash<int.Parse(giftInfo[index]["InoriStoneNum"].ToString())){
			//计算参数
			float Progress= curCash / (float)int.Parse(giftInfo[index]["InoriStoneNum"].ToString());
			//进度条
			mProcessBar[index].SetProcess(Progress);
			if(0!=index && curCash<int.Parse(giftInfo[index-1]["InoriStoneNum"].ToString()))
			{
				mProcessBar[index].gameObject.SetActive(false);
			}else{
				mProcessBar[index].gameObject.SetActive(true);
			}
		}
		else
		{
			// A reached tier is full. For a non-last tier the next bar gets the remaining share,
			// so 1000 reached against 3000 gives (3000-1000)/3000, about 0.67. The loop's next
			// pass sets that bar again when curCash is below its threshold.
			mProcessBar[index].SetProcess(1);
			if(index==giftInfo.Count-1)
			{
				mProcessBar[index].SetProcess(1);
			}else{
				float progress= (int.Parse(giftInfo[index + 1]["InoriStoneNum"].ToString()) - curCash) / (float)int.Parse(giftInfo[index+1]["InoriStoneNum"].ToString());
				Debug.LogWarning("process"+progress.ToString());
				mProcessBar[index+1].SetProcess(progress);
			}
			
		}
		
	}
	//显示
	private void  Gear(int gear){
		AwardByDay=giftInfo[gear]["AwardByDay"];
		AccountId=int.Parse(giftInfo[gear]["AccountId"].ToString());
		// Only this tier's highlight is turned on here; the click handlers turn the other two off.
		m_sprSelectBtn[gear].gameObject.SetActive(true);//选中高亮
		for(int a=0;a<AwardByDay.Count;a++)
		{
			InterfaceShowStatus(a);
			//消除数据之前的显示
			while(uiGrids[a].transform.childCount>0)
			{
				Transform go=uiGrids[a].transform.GetChild(0);
				go.parent=null;
				UnityEngine.Object.Destroy(go.gameObject);
			}
			for(int i=0;i<AwardByDay[a]["Award"].Count;i++)
			{
				GameObject item= GameObject.Instantiate(m_pobjRechargeAwards);
				item.transform.parent=uiGrids[a].transform;
				item.transform.localScale=Vector3.one;
				// With more than two awards, the first sits at the origin and the second and third
				// sit side by side 115 units below. Otherwise items stack downward, with the
				// second at y -115.
				if (AwardByDay[a]["Award"].Count>2){
					if(i==1){
						item.transform.localPosition=new Vector3(-60,-115,0);
					}else if(i==2){
						item.transform.localPosition=new Vector3(60,-115,0);
					}else{
						item.transform.localPosition=new Vector3(0,0,0);
					}

				}else{
					item.transform.localPosition=new Vector3(0,i*(-115),0);
				}
				item.name=i.ToString();//名字排序
				JsonData dataclude=AwardByDay[a]["Award"][i];
				item.GetComponent<SeasonRewardsType>().Init(dataclude);			
			}
		}
	}
	private void InterfaceShowStatus(int day){
		//menue天数
		m_labDays[day].text=Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("FirstAccrualRecharge_Days"),AwardByDay[day]["Days"].ToString());
		m_sprAwardBG[day].spriteName="diban"+AwardByDay[day]["DayColor"].ToString();
		// Statuses 1 and 2 both show the not-collectable art and differ only in text. Status 4
		// hides the text and shows the received mark, and unknown statuses leave the row
		// unchanged.
		switch(AwardByDay[day]["dayStatus"].ToString()){
		case "1":
			m_labBtnTextStatus[day].text=LanguageSystem.Instance.IDTable.GetUIString("FirstAccrualRecharge_Available1");
			m_texReceived[day].gameObject.SetActive(false);
			m_sprNotCollectable[day].gameObject.SetActive(true);
			m_sprAvailable[day].gameObject.SetActive(false);
			m_labBtnTextStatus[day].gameObject.SetActive(true);
			break;
		case "2":
			m_labBtnTextStatus[day].text=LanguageSystem.Instance.IDTable.GetUIString("FirstAccrualRecharge_Available2");
			m_texReceived[day].gameObject.SetActive(false);
			m_sprNotCollectable[day].gameObject.SetActive(true);
			m_sprAvailable[day].gameObject.SetActive(false);
			m_labBtnTextStatus[day].gameObject.SetActive(true);
			break;
		case "3":
			//3可领取 4已经领过的
			m_labBtnTextStatus[day].text=LanguageSystem.Instance.IDTable.GetUIString("firewar_getprice");
			m_texReceived[day].gameObject.SetActive(false);
			m_sprNotCollectable[day].gameObject.SetActive(false);
			m_sprAvailable[day].gameObject.SetActive(true);
			m_labBtnTextStatus[day].gameObject.SetActive(true);
			break;
		case "4":
			
			m_texReceived[day].gameObject.SetActive(true);
			m_sprNotCollectable[day].gameObject.SetActive(false);
			m_sprAvailable[day].gameObject.SetActive(false);
			m_labBtnTextStatus[day].gameObject.SetActive(false);
			break;
		default:
			break;
		}
	}


	#region 按钮
	/// <summary>
	/// Each tier button selects its tier and hides the other two highlights; these handlers cover
	/// indices 0 to 2 only.
	/// </summary>
	void OnClickFirstGear(){
		Gear(0);
		m_sprSelectBtn[1].gameObject.SetActive(false);
		m_sprSelectBtn[2].gameObject.SetActive(false);
	}
	
	void OnClickSecondGear(){
		Gear(1);
		m_sprSelectBtn[0].gameObject.SetActive(false);
		m_sprSelectBtn[2].gameObject.SetActive(false);
	}
	
	void OnClickThirdGear(){
		Gear(2);
		m_sprSelectBtn[0].gameObject.SetActive(false);
		m_sprSelectBtn[1].gameObject.SetActive(false);
	}

	void OnGoRecharge(){
		UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew",(layer)=>{
			layer.GetComponent<UIStoreNew>().OnClickJinnzhuan();
		});
		UISystem.Instance.Backward(gameObject);
	}
	
	void OnClickClose(){
		UISystem.Instance.Backward(gameObject);
	}
	
	/// <summary>
	/// Each claim button sends the selected tier's AccountId and the Days value of the matching day
	/// row.
	/// </summary>
	void OnClickRecieveFirst(){
		OnRecieve(AccountId,int.Parse(AwardByDay[0]["Days"].ToString()));
	}
	
	void OnClickRecieveSecond(){
		OnRecieve(AccountId,int.Parse(AwardByDay[1]["Days"].ToString()));
	}
	
	void OnClickRecieveThird(){
		OnRecieve(AccountId,int.Parse(AwardByDay[2]["Days"].ToString()));
	}

	private void OnRecieve(int accountId,int days){
		var form=new WWWForm();
		form.AddField("AccountId",accountId);
		form.AddField("Days",days);
		GameServer.Instance.Request("rechargeGiftByStone.php?do=AwardByGift",form,AwardByGift);
	}
	
	private void AwardByGift(GameServer.Response res){
		if(!res.Success)
		{
			return;
		}
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",UILayer.ZOrder.Layer_MessageBox_Medium,(box)=>{
			box.GetComponent<AlphaBox>().Init("award_success","dialog_sclose");
		});
		// Requesting again rebuilds the window, so the claimed day shows its new status and
		// progress is recalculated.
		init();
		UserData.Instance.RequestUserInfo();
	}
	#endregion
}
