/*
 * Cell for one relic prop. It loads the prop image and name and shows the owned count out of
 * MaxNum. A count at or above the maximum is red, below it cyan, and a prop the user doesn't have
 * shows 0 in green. A click opens the prop detail box for the catalog entry.
 */
using UnityEngine;
using LitJson;

public class ShengwuElement : MonoBehaviour
{

	public UITexture m_texItem;
	public UILabel m_labName, m_labCount, m_labCountMax;

	public JsonData item;
	public JsonData userItem;

	public void Init(JsonData data, JsonData userdata)
	{
        item = data;
		userItem = userdata;
		Common.LoadPropImg(item["PropId"].ToString(), m_texItem);
		m_labName.text = item["Name"].ToString();
		if (userdata != null)
		{
			// MaxNum is read through ToJson with quotes removed, so both 20 and "20" give 20.
			int max = int.Parse(data["MaxNum"].ToJson().Replace("\"", ""));
			// Cnt must parse as an int for the colour check.
			int cur = int.Parse(userdata["Cnt"].ToString());
			m_labCount.text = userdata["Cnt"].ToString();
			m_labCountMax.text = "/"+ data["MaxNum"].ToJson().Replace("\"", "");
			if (cur >= max) m_labCount.color = Color.red;
			else m_labCount.color = Color.cyan;
		}
		else
        {
			m_labCountMax.text = "/" + data["MaxNum"].ToJson().Replace("\"", "");
			m_labCount.text = "0";
			m_labCount.color = Color.green;
		}
	}

	private void OnClickItem()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropDetailBoxPrefab", delegate (UIMessageBox box)
		{
			box.GetComponent<PropDetailBox>().init(item);
		});
	}
}
