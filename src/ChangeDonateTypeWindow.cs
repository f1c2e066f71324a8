/*
 * Offers three ways to donate to one legion tech. Options one and two ask for confirmation and
 * post a Donate request with Coins 0 and Type 1 or 2. On success they subtract a fixed Cash amount
 * locally, refresh the parent LegionTechnologyInterface and set m_bChange. Option three opens a
 * DonateCoinWindow for a coin amount. Init must run first, and closing after a successful donation
 * requests the legion list again.
 */
using UnityEngine;
using System;

public class ChangeDonateTypeWindow : MonoBehaviour {
	public UILabel m_objHints1;
	public UILabel m_objHints2;
	public UILabel m_objHints3;
	public GameObject m_objDonateCoinWindowPrefab;

	/// <summary>
	/// Stays -1 until Init; OnClickType1 and OnClickType2 do nothing while it holds.
	/// </summary>
	private int m_n32TechId = -1;
	private bool m_bChange;
	GameObject m_objControl;
	private int m_n32RequestCnt;
	public void Init(GameObject control, int type)
	{
		// Underscores in the localized hints become line breaks, so "a_b" shows on two lines.
		m_objHints1.text = LanguageSystem.Instance.IDTable.GetUIString("legionContribution1").Replace("_", "\n");
		m_objHints2.text = LanguageSystem.Instance.IDTable.GetUIString("legionContribution2").Replace("_", "\n");
		m_objHints3.text = LanguageSystem.Instance.IDTable.GetUIString("legionContribution3").Replace("_", "\n");
		m_objControl = control;
		m_n32TechId = type;
	}
	private void OnClickType1()
	{
		if(m_n32TechId == -1)
		{
			return;
		}
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate(UIMessageBox layer) {
			AgreeCancelBox box = layer.GetComponent<AgreeCancelBox>();
			box.Init("contribution1");
			box.SetCallback(DonateType1);
		});
	}
	void DonateType1(int ret)
	{
		// Only a result of 1 from the confirmation box sends the request; any other result leaves
		// the window as it is.
		if(ret == 1)
		{
			WWWForm param = new WWWForm();
			param.AddField("Coins", "0");
			param.AddField("TechType", m_n32TechId.ToString());
			param.AddField("Type", "1");
			GameServer.Instance.Request("legion.php?do=Donate", param, OnDonateType1);
			UISystem.Instance.StartLoading(m_objControl);

		}
	}
	void OnDonateType1(GameServer.Response res) {
		if (res.NetError || !res.Success) {
			// A failure only clears the loading indicator, and no Cash is deducted.
			UISystem.Instance.OnLoadOK(m_objControl);
			return;
		}
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",delegate(UIMessageBox layer) {
			AlphaBox box = layer.GetComponent<AlphaBox>();
			box.Init("Donated","dialog_sclose");
		});
		// Deducts 100 locally without reading an amount from the response; the second option
		// deducts 20.
		UserData.Instance.Info.Cash -= 100;
		// Refresh finds the tech interface as this window's parent and starts a GetTech request,
		// whose handler clears the loading indicator started when the request was sent.
		gameObject.transform.parent.GetComponent<LegionTechnologyInterface>().Refresh();
		m_bChange = true;
	}
	
	private void OnClickType2()
	{
		if(m_n32TechId == -1)
		{
			return;
		}
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate(UIMessageBox layer) {
			AgreeCancelBox box = layer.GetComponent<AgreeCancelBox>();
			box.Init("contribution2");
			box.SetCallback(DonateType2);
		});
	}
	void DonateType2(int ret)
	{
		if(ret == 1)
		{
			WWWForm param = new WWWForm();
			param.AddField("Coins", "0");
			param.AddField("TechType", m_n32TechId.ToString());
			param.AddField("Type", "2");
			GameServer.Instance.Request("legion.php?do=Donate", param, OnDonateType2);
			UISystem.Instance.StartLoading(m_objControl);
		}
	}
	void OnDonateType2(GameServer.Response res) {
		if (res.NetError || !res.Success) {
			UISystem.Instance.OnLoadOK(m_objControl);
			return;
		}
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",delegate(UIMessageBox layer) {
			AlphaBox box = layer.GetComponent<AlphaBox>();
			box.Init("Donated","dialog_sclose");
		});
		UserData.Instance.Info.Cash -= 20;
		gameObject.transform.parent.GetComponent<LegionTechnologyInterface>().Refresh();
		m_bChange = true;
	}

	private void OnClickType3()
	{
		GameObject donate = GameObject.Instantiate(m_objDonateCoinWindowPrefab);
		// Parented to the tech interface rather than to this window, because DonateCoinWindow
		// finds LegionTechnologyInterface through its own parent. The z of -35 puts it in front of
		// this window, which sits at -15.
		donate.transform.parent = gameObject.transform.parent.transform;
		donate.transform.localScale = Vector3.one;
		donate.transform.localPosition = new Vector3(0, 0, -35);		
		donate.GetComponent<DonateCoinWindow>().Init(m_objControl, m_n32TechId);
	}
	
	private void OnClickClose() 
	{
		if(m_bChange)
		{
			UserData.Instance.RequestLegionList();
			UISystem.Instance.StartLoading(m_objControl);
		}
		Destroy(gameObject);
	}
}
