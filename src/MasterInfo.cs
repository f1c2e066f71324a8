/*
 * Holds the user's login JSON and the selected game server's JSON, and returns each field as text
 * when it is read. updateServer overwrites the six server fields in place, and the change reaches
 * PlayerPrefs only when saveMaster is called afterwards. saveMaster writes both objects as JSON
 * under "Master_User" and "Master_Server" only when the user data has uin and the server data has
 * GS_IP; otherwise it writes nothing and returns false.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;
using System;
using UnityEngine;

public class MasterInfo
{
	private JsonData m_pobjUserData;

	private JsonData m_pobjServerData;

	public string access_token => m_pobjUserData["access_token"].ToString();

	public string uin => m_pobjUserData["uin"].ToString();

	public string nick => m_pobjUserData["nick"].ToString();

	public string MUid => m_pobjUserData["MUid"].ToString();

	public string time => m_pobjUserData["time"].ToString();

	public string sign => m_pobjUserData["sign"].ToString();

	public string ppsign => m_pobjUserData["ppsign"].ToString();

	public string GS_ID => m_pobjServerData["GS_ID"].ToString();

	public string GS_STATUS => m_pobjServerData["GS_STATUS"].ToString();

	public string GS_CHAT_IP => m_pobjServerData["GS_CHAT_IP"].ToString();

	public string GS_CHAT_PORT => m_pobjServerData["GS_CHAT_PORT"].ToString();

	public string GS_NAME => m_pobjServerData["GS_NAME"].ToString();

	public string GS_IP => m_pobjServerData["GS_IP"].ToString();

	public MasterInfo(JsonData user, JsonData server)
	{
		m_pobjUserData = user;
		m_pobjServerData = server;
	}

	public bool saveMaster()
	{
		if (m_pobjUserData.Contains("uin") && m_pobjServerData.Contains("GS_IP"))
		{
			PlayerPrefs.SetString("Master_User", m_pobjUserData.ToJson());
			PlayerPrefs.SetString("Master_Server", m_pobjServerData.ToJson());
			PlayerPrefs.Save();
			return true;
		}
		return false;
	}

	public void updateServer(string gsid, string name, string gsip, string chatip, string chatport, string status)
	{
		// Assigning a key adds it if it is absent, so updateServer can fill a server object that
		// lacked these fields.
		m_pobjServerData["GS_ID"] = gsid;
		m_pobjServerData["GS_STATUS"] = status;
		m_pobjServerData["GS_CHAT_IP"] = chatip;
		m_pobjServerData["GS_CHAT_PORT"] = chatport;
		m_pobjServerData["GS_NAME"] = name;
		m_pobjServerData["GS_IP"] = gsip;
	}
}
