/*
 * Four-tab season window. Each tab click goes through ChangeIndex, which hides every tab marker
 * and panel and then shows and initializes the selected one. OnLoad sets the reward tip and opens
 * tab 1, and OnRefresh re-runs init on the current tab without hiding the others.
 */
using UnityEngine;

public class CompettionSeason : UIWindow
{
	protected override void OnLoad(UISystem.Navigation op)
	{
		// NoReceive is compared with the exact string "True", so any other value, including
		// "true", hides the tip.
		if (MainInterface.Instace.NoReceive == "True")
		{
			this.m_sprSeasonReawardTip.gameObject.SetActive(true);
		}
		else
		{
			this.m_sprSeasonReawardTip.gameObject.SetActive(false);
		}
		this.ChangeIndex(1);
	}

	public void OnClickSeasonChallenge()
	{
		this.ChangeIndex(1);
	}

	public void OnClickCooperationPower()
	{
		this.ChangeIndex(2);
	}

	public void OnClickThePinnacle()
	{
		this.ChangeIndex(3);
	}

	public void OnClickSeasonAwards()
	{
		this.ChangeIndex(4);
	}

	public void OnClickClose()
	{
		UISystem.Instance.Backward(base.gameObject, null);
	}

	/// <summary>
	/// Choosing the current tab again returns early without re-running init. idx starts at 0, so
	/// the first ChangeIndex(1) from OnLoad passes the check. Values outside 1 to 4 leave every tab
	/// hidden.
	/// </summary>
	public void ChangeIndex(int _idx)
	{
		if (this.idx == _idx)
		{
			return;
		}
		this.idx = _idx;
		this.m_objTab1.SetActive(false);
		this.m_objTab2.SetActive(false);
		this.m_objTab3.SetActive(false);
		this.m_objTab4.SetActive(false);
		this.m_objSeasonChallenge.gameObject.SetActive(false);
		this.m_objCooperationPower.gameObject.SetActive(false);
		this.m_objThePinnacle.gameObject.SetActive(false);
		this.m_objSeasonAwards.gameObject.SetActive(false);
		if (this.idx == 1)
		{
			this.m_objTab1.SetActive(true);
			this.m_objSeasonChallenge.gameObject.SetActive(true);
			this.m_objSeasonChallenge.init();
		}
		else if (this.idx == 2)
		{
			this.m_objTab2.SetActive(true);
			this.m_objCooperationPower.gameObject.SetActive(true);
			this.m_objCooperationPower.init();
		}
		else if (this.idx == 3)
		{
			this.m_objTab3.SetActive(true);
			this.m_objThePinnacle.gameObject.SetActive(true);
			this.m_objThePinnacle.init();
		}
		else if (this.idx == 4)
		{
			this.m_objTab4.SetActive(true);
			this.m_objSeasonAwards.gameObject.SetActive(true);
			this.m_objSeasonAwards.init();
		}
	}

	private void OnEnchantOver()
	{
		int tab = this.idx;
	}

	/// <summary>
	/// Unlike ChangeIndex, this hides no other tab and has no early return, so the current panel's
	/// init runs again; with idx 0 nothing happens.
	/// </summary>
	protected override void OnRefresh(UISystem.Navigation op)
	{
		if (this.idx == 1)
		{
			this.m_objTab1.SetActive(true);
			this.m_objSeasonChallenge.gameObject.SetActive(true);
			this.m_objSeasonChallenge.init();
		}
		else if (this.idx == 2)
		{
			this.m_objTab2.SetActive(true);
			this.m_objCooperationPower.gameObject.SetActive(true);
			this.m_objCooperationPower.init();
		}
		else if (this.idx == 3)
		{
			this.m_objTab3.SetActive(true);
			this.m_objThePinnacle.gameObject.SetActive(true);
			this.m_objThePinnacle.init();
		}
		else if (this.idx == 4)
		{
			this.m_objTab4.SetActive(true);
			this.m_objSeasonAwards.gameObject.SetActive(true);
			this.m_objSeasonAwards.init();
		}
	}

	public GameObject m_objTab1;

	public GameObject m_objTab2;

	public GameObject m_objTab3;

	public GameObject m_objTab4;

	public UISprite m_sprSeasonReawardTip;

	public SeasonChallenge m_objSeasonChallenge;

	public CooperationPower m_objCooperationPower;

	public ThePinnacle m_objThePinnacle;

	public SeasonAwards m_objSeasonAwards;

	/// <summary>
	/// Current tab, 1 to 4 once set; 0 before the first ChangeIndex.
	/// </summary>
	private int idx;
}
