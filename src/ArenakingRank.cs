/*
 * Shows the ranking of one war zone. Init sends either the player's own-zone request or the given
 * zone's request for 150 entries, and the Ranks array fills DynamisObj. Each row is initialised
 * with m_iwarzone. A failed rank request sends the window back, and buttons open the reward,
 * all-zone and battle-log windows.
 */
using LitJson;
using UnityEngine;

public class ArenakingRank : UIWindow
{
	public GameObject m_objElement;

	public UIGrid m_gridParent;

	public DynamisObj m_DynamisObj;

	public StringIDLabel m_warZone;

	public UISprite m_sprWarZone;

	private int m_iwarzone = 1;

	private int m_serverWarZone = 1;

	/// <summary>
	/// Only hooks the row callback; nothing is requested until Init.
	/// </summary>
	protected override void OnLoad(UISystem.Navigation op)
	{
		op.startLoading = true;
		m_DynamisObj.m_CreateObjCallback = AddObjCallBack;
	}

	/// <summary>
	/// Title and icon follow the passed zone even when bMyRank is true, e.g. 2 gives "warzone_2"
	/// and sprite "jjc2".
	/// </summary>
	public void Init(int warzone, bool bMyRank)
	{
		m_iwarzone = warzone;
		if (bMyRank)
		{
			NetSMyWarZoneRank();
		}
		else
		{
			NetSWarZoneRank(m_iwarzone);
		}
		m_warZone.stringID = "warzone_" + m_iwarzone.ToString();
		m_sprWarZone.spriteName = "jjc" + m_iwarzone;
	}

	public void NetSMyWarZoneRank()
	{
		UISystem.Instance.StartLoading(base.gameObject);
		WWWForm form = new WWWForm();
		form.AddField("Amount", 150);
		GameServer.Instance.Request("arenaking.php?do=MyWarZoneRank", form, NetRGetRanks);
	}

	/// <summary>
	/// Clears existing rows and asks for ranks starting at 1.
	/// </summary>
	public void NetSWarZoneRank(int warzone)
	{
		UISystem.Instance.StartLoading(base.gameObject);
		m_DynamisObj.Clear();
		WWWForm form = new WWWForm();
		form.AddField("Amount", 150);
		form.AddField("ZoneId", warzone);
		form.AddField("StartRank", 1);
		GameServer.Instance.Request("arenaking.php?do=WarZoneRank", form, NetRGetRanks);
	}

	private void NetSGetRanks()
	{
		UISystem.Instance.StartLoading(base.gameObject);
		NetSWarZoneRank(m_iwarzone);
	}

	private void NetRGetRanks(GameServer.Response ret)
	{
		if (ret.Success)
		{
			UISystem.Instance.OnLoadOK(base.gameObject);
			addElement(ret.Data);
		}
		else
		{
			UISystem.Instance.OnWindowLoadFailedAndBackward(this);
		}
	}

	private void NetSGetMyRanks()
	{
		UISystem.Instance.StartLoading(base.gameObject);
		m_DynamisObj.Clear();
		WWWForm form = new WWWForm();
		form.AddField("Amount", 150);
		GameServer.Instance.Request("arenaking.php?do=GetMyRank", form, NetRGetMyRanks);
	}

	/// <summary>
	/// Unlike NetRGetRanks, a failure here keeps the window open.
	/// </summary>
	private void NetRGetMyRanks(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK(base.gameObject);
		if (ret.Success)
		{
			addElement(ret.Data);
		}
	}

	private void addElement(JsonData data)
	{
		m_DynamisObj.Init(data["Ranks"]);
	}

	private void AddObjCallBack(GameObject obj, JsonData data)
	{
		obj.GetComponent<ArenakingRankItem>().Init(m_iwarzone, data);
	}

	private void OnRankAwards()
	{
		UISystem.Instance.CreateWindow("GUI/Arenaking/ArenakingRankAwards");
	}

	private void OnAllWarZone()
	{
		UISystem.Instance.CreateWindow("GUI/Arenaking/ArenakingAllWarZone", delegate
		{
		});
	}

	private void OnWarLog()
	{
		UISystem.Instance.CreateWindow("GUI/Arenaking/ArenakingFightRecord");
	}

	private void OnReturn()
	{
		UISystem.Instance.Backward(base.gameObject);
	}
}
