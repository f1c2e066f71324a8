/*
 * Collects a coin amount in a label, raised in steps of 1000 or set to the most allowed, and sends
 * it once it passes the coin and limit checks. Tech id 0 posts a Resources request; other ids post
 * a Donate request with Type 3 and TechType. On success the handler adds to the legion resource
 * label or refreshes the parent LegionTechnologyInterface, then subtracts the sent amount from
 * local Coins. Init must run first.
 */
using UnityEngine;
using System;

public class DonateCoinWindow : MonoBehaviour {
	public GameObject m_objLabel;
	private GameObject m_objTabControl;
	private string m_strAddResource;
	private int m_n32TechID;
	private bool m_bChange;
	public void Init(GameObject control, int id)
	{
		m_objTabControl = control;
		m_n32TechID = id;
	}

	private void OnClickAdd()
	{
		UILabel label = m_objLabel.GetComponent<UILabel>();
		// An empty label counts as 0, so the first press shows 1000, and "2500" becomes "3500".
		if(label.text == "" || label.text == null)
		{
			label.text = "0";
		}
		label.text = (Int32.Parse(label.text) + 1000).ToString();
	}

	private void OnCancelButton() 
	{
		if(m_bChange)
		{
			UserData.Instance.RequestLegionList();
			UISystem.Instance.StartLoading(m_objTabControl);
		}
		Destroy(gameObject);
	}

	void OnClickMax()
	{
		UILabel label = m_objLabel.GetComponent<UILabel>();
		// Picks the smaller of the player's coins and the contribution limit; 800 coins with a
		// limit of 5000 gives 800.
		if(UserData.Instance.Info.Coins >= LegionSetting.Instance.conis_contribute_limit())
		{
			label.text = LegionSetting.Instance.conis_contribute_limit().ToString();
		}
		else
		{
			label.text = UserData.Instance.Info.Coins.ToString();	
		}
	}
	
	private void OnSureButton()
	{
        UILabel label = m_objLabel.GetComponent<UILabel>();
        if (label.text == "")
        {
            return;
        }
		// Int32.Parse throws on text that is not an integer. The coin check runs first, so an
		// amount over both bounds reports MoreThanCurrentCoins.
		if(Int32.Parse(label.text) > UserData.Instance.Info.Coins)
		{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox layer) {
			AlphaBox script = layer.GetComponent<AlphaBox>();
				script.Init("MoreThanCurrentCoins","dialog_sclose");
			});
			return;
		}
		if(Int32.Parse(label.text) > LegionSetting.Instance.conis_contribute_limit())
		{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox layer) {
			AlphaBox script = layer.GetComponent<AlphaBox>();
				script.Init("InputOverflow","dialog_sclose");
			});
			return;
		}
		if(m_n32TechID == 0)
		{
			WWWForm param = new WWWForm();
        	param.AddField("Coins", label.text);
			GameServer.Instance.Request("legion.php?do=Resources", param,OnAckAdd);
		}
		else
		{
			WWWForm param = new WWWForm();
			param.AddField("TechType", m_n32TechID.ToString());
			param.AddField("Type", "3");
			param.AddField("Coins", label.text);
			GameServer.Instance.Request("legion.php?do=Donate", param, OnAckAdd);
		}
		UISystem.Instance.StartLoading(m_objTabControl);
		// Kept for OnAckAdd, which adds and deducts this value rather than whatever the label
		// holds when the response arrives.
		m_strAddResource = label.text;
	}
	void OnAckAdd(GameServer.Response res) {
		if (res.NetError || !res.Success) {
			UISystem.Instance.OnLoadOK(m_objTabControl);
			// Cleared on failure so nothing is deducted, and the window stays open.
			m_strAddResource = null;
			return;
		}
		LegionTechnologyInterface script = gameObject.transform.parent.GetComponent<LegionTechnologyInterface>();
		if(m_n32TechID == 0)
		{
			// Only the Resources path clears loading here; the Donate path leaves it to the
			// GetTech response that Refresh starts.
			UISystem.Instance.OnLoadOK(m_objTabControl);
			script.ChangeLegionResource(m_strAddResource);
		}
		else
		{
			m_bChange = true;
			script.Refresh();
		}
		if(m_n32TechID == 0)
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",delegate(UIMessageBox layer) {
				AlphaBox box = layer.GetComponent<AlphaBox>();
				box.Init("DonateAssetDone","dialog_sclose");
			});
		}
		else
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",delegate(UIMessageBox layer) {
				AlphaBox box = layer.GetComponent<AlphaBox>();
				box.Init("Donated","dialog_sclose");
			});
		}
		UserData.Instance.Info.Coins -= Int32.Parse(m_strAddResource);
	}
}
