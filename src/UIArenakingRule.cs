/*
 * Shows the arena king rules and a countdown from the EnterGame data kept in m_Data. OnCreateGroup
 * opens the card draft in non-hall mode with that data. UpdateSchedule sets the static
 * UIArenakingEnterGame flag before stepping back, so that window requests the schedule again.
 */
using UnityEngine;

public class UIArenakingRule : UIWindow
{
	public StringIDLabel m_labelOrder;
	public StringIDLabel m_labelLevel;
	public StringIDLabel m_labelCard;
	public StringIDLabel m_labelCost;
	public StringIDLabel m_labelRune;
	public TimeCountdown m_time;

	public StringIDLabel m_labelHine1;
	public StringIDLabel m_labelHine2;

	LitJson.JsonData m_Data;

	protected override void OnLoad(UISystem.Navigation op)
    {
    }

	public void Init(LitJson.JsonData data)
	{
		SetData(data);
	}

	public void OnCreateGroup()
	{
		UISystem.Instance.CreateWindow("GUI/Arenaking/ArenakingGetCard", (UIWindow layer) =>
		{
            layer.GetComponent<UIArenakingGetCard>().Init(m_Data, false);
		});
	}

	void SetData(LitJson.JsonData data)
	{
		m_Data = data;
		m_labelOrder.text = data["Rule"]["Order"].ToString();
		m_labelLevel.text = data["Rule"]["Level"].ToString();
		m_labelCard.text = data["Rule"]["Card"].ToString();
		m_labelCost.text = data["Rule"]["Cost"].ToString();
		setRules(data["Rule"]["Rune"].ToString(), data["usableRuneIds"].ToString());

		int time = int.Parse(data["RestTime"].ToString());
        m_time.setTime(time);
        m_time.SetCallback(() =>
        {
			m_labelHine1.stringID = "pvpGameNoTimeTitle";
			m_labelHine2.stringID = "pvpGameStartTips";
		});

		// The labels are set now for the current time, and the callback switches them to the
		// started hints when the countdown finishes; a time of zero or less counts as started.
		if (time > 0)
		{
			m_labelHine1.stringID = "pvpTimeTips";
			m_labelHine2.stringID = "pvpGameNotStartTips";
		}
		else
		{
			m_labelHine1.stringID = "pvpGameNoTimeTitle";
			m_labelHine2.stringID = "pvpGameStartTips";
		}
	}

	void setRules(string tex, string ids)
	{
		string runeNmae = "";
		string[] rues = ids.Split('_');
		for (int i = 0; i < rues.Length; i++)
		{
			// Unknown ids still add a comma, so ids a_b with b unknown give the name of a followed
			// by a bare comma.
			if (i != 0)
				runeNmae += ",";

			RuneData data = Singleton<RuneDataBase>.Instance.GetRuneForID(rues[i]);
			if (data != null)
				runeNmae += data.RuneName;
		}

		m_labelRune.text = tex + runeNmae;
	}

	protected void OnGUICancel()
	{
		UISystem.Instance.Backward(gameObject);
	}

	//匹配页面返回更新规则页面刷新显示
	public void UpdateSchedule()
    {
		UIArenakingEnterGame.m_bUpdateSchedule = true;
        UISystem.Instance.Backward(gameObject);
    }
}
