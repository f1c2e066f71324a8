/*
 * Shows the player's active experience-boost entries from the server. Init sends the request, and
 * UserAddExpInfo fills one row per entry with its title, icon and remaining time, then picks a
 * multiplier image from the entry values. Times formats each row's countdown.
 */
using System;
using LitJson;
using UnityEngine;

public class ExpStatesDetails : UIMessageBox {
	public UITexture m_texMultiple;
	public UITexture[] m_texIcon;
	public UILabel[] m_labName;
	public UILabel[] m_labTimes;
	public TimeCountdown[] m_Timelimit;
	public GameObject[] m_pobjPropItem;
	public void Init(){
		GameServer.Instance.Request("prop.php?do=GetUserAddExpInfo",null,UserAddExpInfo);
	}
	private void UserAddExpInfo(GameServer.Response res){
		if(!res.Success)
			return;
		// With several entries, each row is filled and its Value summed, so entries of 2 and 3
		// load the multiplier image named "5". A single entry uses its own Value directly.
		if(res.Data.Count>1){
			int totalValue=0;
			for(int i=0;i<res.Data.Count;i++){
				m_labName[i].text=res.Data[i]["Title"].ToString();
				int time = int.Parse(res.Data[i]["LeftTime"].ToString());
				m_pobjPropItem[i].SetActive(true);
				Times(time,i);
				int v;
				if(res.Data[i]["Type"].ToString()=="1"){
					string spriteName="Imgs/props/ICON10000";
					// The icon path is the prefix plus Value minus one, so Value 3 loads
					// "Imgs/props/ICON100002".
					v=int.Parse(res.Data[i]["Value"].ToString())-1;
					// A per-iteration copy is needed because the lambda runs later, and capturing
					// i itself would see the loop's final value.
					int index=i;
               		ResourceSystem.LoadAsync(spriteName+v.ToString(),(asset)=>{
						m_texIcon[index].mainTexture=asset as Texture;
					});
				}
				totalValue+=int.Parse(res.Data[i]["Value"].ToString());
			}
			ResourceSystem.LoadAsync("UIAtlas/mainInterface/ExpMultiple/"+totalValue.ToString(),(asset)=>{
				m_texMultiple.mainTexture=asset as Texture;
			});
			return;
        }
		m_labName[0].text=res.Data[0]["Title"].ToString();
		int Time = int.Parse(res.Data[0]["LeftTime"].ToString());
		Times(Time,0);	
		if(res.Data[0]["Type"].ToString()=="1"){
			string spriteName="Imgs/props/ICON10000";
			int v=int.Parse(res.Data[0]["Value"].ToString())-1;
			ResourceSystem.LoadAsync(spriteName+v.ToString(),(asset)=>{
				m_texIcon[0].mainTexture=asset as Texture;
			});
		}
		ResourceSystem.LoadAsync("UIAtlas/mainInterface/ExpMultiple/"+res.Data[0]["Value"].ToString(),(asset)=>{
			m_texMultiple.mainTexture=asset as Texture;
		});
	}
	private void Times(int time,int index){
		//换算时间
		int day=time/(24*3600);
		float hours = time/3600;
		float minutes=time/60;
		Debug.LogWarning("hours"+hours.ToString());
		Debug.LogWarning("minutes"+minutes.ToString());
		if(day>=1){
			m_Timelimit[index].setlimitTime(time);
			m_labTimes[index].text=day.ToString()+LanguageSystem.Instance.IDTable.GetUIString("day");
		}else{
			m_labTimes[index].gameObject.SetActive(false);
			m_Timelimit[index].gameObject.transform.localPosition=new Vector3(-50,-80,-2);
			m_Timelimit[index].setlimitTime(time);
		}
	}
	#region 按钮
	void OnClickClose(){
		this.Cancel();
	}
	#endregion
}
