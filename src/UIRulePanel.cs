/*
 * Message box that shows the arena king rule fields; SetData and Init fill the same labels the
 * same way. Rune ids are split on underscores and joined as names with commas, skipping names the
 * database lacks but keeping their commas. OnCloseBtn only hides the box, while OnCancelButton
 * destroys it and then passes 0 to m_pfunCallback when one is set.
 */
using UnityEngine;

public class UIRulePanel : UIMessageBox
{
	public StringIDLabel m_labelOrder;
	public StringIDLabel m_labelLevel;
	public StringIDLabel m_labelCard;
	public StringIDLabel m_labelCost;
	public StringIDLabel m_labelRune;

	public void SetData(LitJson.JsonData data)
	{
        m_labelOrder.text = data["Rule"]["Order"].ToString();
        m_labelLevel.text = data["Rule"]["Level"].ToString();
        m_labelCard.text = data["Rule"]["Card"].ToString();
        m_labelCost.text = data["Rule"]["Cost"].ToString();
        setRules(data["Rule"]["Rune"].ToString(), data["usableRuneIds"].ToString());
    }

    public void Init(LitJson.JsonData data)
	{
		m_labelOrder.text = data["Rule"]["Order"].ToString();
		m_labelLevel.text = data["Rule"]["Level"].ToString();
		m_labelCard.text = data["Rule"]["Card"].ToString();
		m_labelCost.text = data["Rule"]["Cost"].ToString();
        setRules(data["Rule"]["Rune"].ToString(), data["usableRuneIds"].ToString());
	}

	void setRules(string tex, string ids)
	{
		string runeNmae = "";
		string[] rues = ids.Split('_');
		for (int i = 0 ; i < rues.Length; i ++)
		{
			if (i != 0)
				runeNmae += ",";

			RuneData data =Singleton<RuneDataBase>.Instance.GetRuneForID(rues[i]);
			if (data != null) 
				runeNmae += data.RuneName;
		}

		m_labelRune.text = tex + runeNmae;
	}

	protected void OnCloseBtn()
	{
		gameObject.SetActive(false);
	}

	protected void OnCancelButton()
	{
		UISystem.Instance.DestroyMessageBox(gameObject, null);

		// The box is destroyed before the callback runs.
		if (m_pfunCallback != null)
		{
			m_pfunCallback(0);
		}
	}
}
