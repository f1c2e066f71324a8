/*
 * Requests the current map's day-by-day award table from the server, then builds one grid cell per
 * day up to the day limit and lists the current day's rewards in a second grid. Each entry in
 * MapAward gives the day up to which it applies, and its "DaysColorAndIcon" value holds a colour
 * key and an icon key separated by an underscore. Day and CurData both scan this table for the
 * first entry whose day bound covers a given day. They write their results into shared fields
 * (color, AwardItemData), and OnMilitaryFunding reads those fields straight after each call.
 */
using UnityEngine;
using System;

public class MilitaryFunding : UIWindow 
{
	public UISprite m_sprBoxType;
	public UILabel m_labPropNum;
	public UILabel m_labGoldNum;
	public UILabel m_labIntegralNum;
	
	public UIGrid m_RewardGrid;
	public UIGrid m_RewardDaysGrid;
	public GameObject m_pobjAwardDaysItem;
	public GameObject m_pobjAwardItem;

	/// <summary>
	/// Keys are the "Days" bound of each award entry. Add throws if two entries share the same
	/// bound.
	/// </summary>
	public System.Collections.Generic.Dictionary<string,LitJson.JsonData>DaysColorAndIcon= new System.Collections.Generic.Dictionary<string, LitJson.JsonData>();
	
	bool isToday;
	bool isReceived;
	string color;
	string curday;
	string totalDays;
	string colorAndDays;
	string[] colorIcon;
	string icon;
	LitJson.JsonData AwardItemData;

	protected override void OnLoad (UISystem.Navigation op)
	{
		m_labGoldNum.text = Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.Tokens.ToString();
		m_labIntegralNum.text=Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.Integral.ToString();
		m_labPropNum.text=Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.PropNum.ToString();
		GameServer.Instance.Request ("evilWave.php?do=GetMapAwardByDay",null,new System.Action<GameServer.Response>(OnMilitaryFunding));
		
	}
	/// <summary>
	/// Takes a zero-based day index, so the strict &lt; here matches the same entry as CurData's
	/// &lt;= with the one-based day. For example, with bounds 3 and 7, index 4 fails 4&lt;3 and
	/// passes 4&lt;7, so the entry with bound 7 is picked. If no entry matches, color and
	/// AwardItemData keep their previous values.
	/// </summary>
	public void  Day(int day){
		foreach (var item in DaysColorAndIcon) {
			if(day<int.Parse(item.Value["Days"].ToString()))
			{
				colorAndDays=item.Value["DaysColorAndIcon"].ToString();
				colorIcon=colorAndDays.Split('_');
				color=colorIcon[0];
				AwardItemData=item.Value;
				break;
			}
		}
	}
	/// <summary>
	/// Also sets the chest sprite from the icon key: "1", "2" and any other value each choose a
	/// different sprite. If no bound covers the day, it returns whatever entry was stored last.
	/// </summary>
	public LitJson.JsonData  CurData(int curday){
		foreach (var item in DaysColorAndIcon) {
			if(curday<=int.Parse(item.Value["Days"].ToString()))
			{
				AwardItemData=item.Value;
				icon=item.Value["DaysColorAndIcon"].ToString().Split('_')[1];
				if(icon=="1")
				{
					m_sprBoxType.spriteName="jinbaoxiang";
				}
				else if(icon=="2")
				{
					m_sprBoxType.spriteName="yinbaoxiang";
				}
				else
				{
					m_sprBoxType.spriteName="mubaoxiang";
				}
				return AwardItemData;
			}
		}
		return AwardItemData;
	}
	
	public void OnMilitaryFunding(GameServer.Response ret)
	{
		if (ret.Success == false) return;
		DaysColorAndIcon.Clear();
        curday = ret.Data["CurDays"].ToString();
		totalDays=ret.Data["DaysLimit"].ToString();
		for(int i=0;i<ret.Data["MapAward"].Count;i++)
		{
			string days=ret.Data["MapAward"][i]["Days"].ToString();
			DaysColorAndIcon.Add(days,ret.Data["MapAward"][i]);

		}	
		for(int i=0;i<int.Parse(totalDays);i++)
		{
			GameObject itemObj = Instantiate(m_pobjAwardDaysItem);
			itemObj.transform.parent = m_RewardDaysGrid.transform;
			itemObj.transform.localScale = Vector3.one;
			itemObj.transform.localPosition = new Vector3(0, 0, 0);
			itemObj.name = i.ToString();	
			isReceived=false;
            Day(i);

            // For example, with CurDays 3, days 1 and 2 are marked received, day 3 is today, and
            // days from 4 onward are neither. For today, isReceived stays false from its reset
            // above.
            if (i + 1 == int.Parse(curday))
            {
                isToday = true;
            }
            else if (i + 1 <= int.Parse(curday))
            {
                isToday = false;
                isReceived = true;
            }
            else
            {
                isToday = false;
                isReceived = false;
            }
			itemObj.GetComponent<MilitaryFundingDay>().Init(isToday, color, isReceived, i+1,CurData(i+1));
		}
		m_RewardDaysGrid.Reposition();
		// CurData runs again on every pass, which also re-sets the chest sprite to the current
		// day's icon.
		for (int i = 0; i <CurData(int.Parse(curday))["DaysAwardInfo"].Count ; i++)
		{
			GameObject itemObj = Instantiate(m_pobjAwardItem);
			itemObj.transform.parent = m_RewardGrid.transform;
			itemObj.transform.localScale = Vector3.one;
			itemObj.transform.localPosition = new Vector3(0, 0, 0);
			itemObj.name = i.ToString();			
			itemObj.GetComponent<SeasonRewardsType>().Init(CurData(int.Parse(curday))["DaysAwardInfo"][i]);
			
		}		
		m_RewardGrid.Reposition();
	}

	public void OnClickClose()
	{
		UISystem.Instance.Backward (gameObject,null);
	}
}
