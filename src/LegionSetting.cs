/*
 * Holds the legion settings JSON object. The constructor restores it from PlayerPrefs, and Refresh
 * replaces it with the server's copy, saving it back on success. Each accessor parses its field as
 * an int on every call. m_objData is null before the first load and while a refresh is pending, so
 * IsLoaded tells whether the accessors can be used.
 */
using LitJson;
using System;
using UnityEngine;

public class LegionSetting : Singleton<LegionSetting>
{
	private bool m_bLoaded;

	public JsonData m_objData;

	private Action<GameServer.Response> m_pfunOnUpdated;

	public bool IsLoaded => m_bLoaded;

	public LegionSetting()
	{
		if (PlayerPrefs.HasKey("LegionSetting"))
		{
			m_objData = JsonMapper.ToObject(PlayerPrefs.GetString("LegionSetting"));
			m_bLoaded = true;
		}
	}

	/// <summary>
	/// Each accessor converts its JSON value to text and int.Parse throws if that text is not an
	/// integer.
	/// </summary>
	public int create_level_limit()
	{
		return int.Parse(m_objData["create_level_limit"].ToString());
	}

	public int join_legion_level()
	{
		return int.Parse(m_objData["join_legion_level"].ToString());
	}

	/// <summary>
	/// Reads the "create_legion_cash" field.
	/// </summary>
	public int Gem_Limit()
	{
		return int.Parse(m_objData["create_legion_cash"].ToString());
	}

	public int conis_contribute_limit()
	{
		return int.Parse(m_objData["conis_contribute_limit"].ToString());
	}

	public int contribute_scale_coins()
	{
		return int.Parse(m_objData["contribute_scale_coins"].ToString());
	}

	public int contribute_scale_cash()
	{
		return int.Parse(m_objData["contribute_scale_cash"].ToString());
	}

	public int honor_scale_coins()
	{
		return int.Parse(m_objData["honor_scale_coins"].ToString());
	}

	public int honor_scale_cash()
	{
		return int.Parse(m_objData["honor_scale_cash"].ToString());
	}

	public int shop_clear_user_cd_time()
	{
		return int.Parse(m_objData["shop_clear_user_cd_time"].ToString());
	}

	public int shop_clear_user_cd_cash()
	{
		return int.Parse(m_objData["shop_clear_user_cd_cash"].ToString());
	}

	public int shop_clear_user_cd_add()
	{
		return int.Parse(m_objData["shop_clear_user_cd_add"].ToString());
	}

	/// <summary>
	/// Clears the data before sending the request, so IsLoaded is false until the reply. Callbacks
	/// from repeated calls are combined and all receive that one reply.
	/// </summary>
	public void Refresh(Action<GameServer.Response> callback)
	{
		m_pfunOnUpdated = (Action<GameServer.Response>)Delegate.Combine(m_pfunOnUpdated, callback);
		m_bLoaded = false;
		m_objData = null;
		GameServer.Instance.Request("legion.php?do=GetSetting", null, OnAckGetLegionSetting);
	}

	private void OnAckGetLegionSetting(GameServer.Response ret)
	{
		// On failure m_objData stays null even though PlayerPrefs still holds the older copy,
		// which is read again only when a new instance is constructed.
		if (ret.Success)
		{
			m_objData = ret.Data;
			PlayerPrefs.SetString("LegionSetting", m_objData.ToJson());
			PlayerPrefs.Save();
			m_bLoaded = true;
			DebugLog.Log("LegionSetting update finish!");
		}
		// The callbacks run on both success and failure, and are cleared first so each pending
		// caller is notified once.
		if (m_pfunOnUpdated != null)
		{
			Action<GameServer.Response> pfunOnUpdated = m_pfunOnUpdated;
			m_pfunOnUpdated = null;
			pfunOnUpdated(ret);
		}
	}
}
