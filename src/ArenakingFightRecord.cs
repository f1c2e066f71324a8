/*
 * Lists the arena battle log. On load it hooks each row to an ArenakingFightRecordItem and
 * requests the log, feeding the reply to DynamisObj on success or leaving the window on failure.
 */
using LitJson;
using UnityEngine;

public class ArenakingFightRecord : UIWindow
{
	public DynamisObj m_DynamisObj;

	protected override void OnLoad(UISystem.Navigation op)
	{
		op.startLoading = true;
		// Set before the request so rows built by Init are filled.
		m_DynamisObj.m_CreateObjCallback = AddObjCallBack;
		GameServer.Instance.Request("arenaking.php?do=BattleLog", new WWWForm(), NetRBattleLog);
	}

	private void NetRBattleLog(GameServer.Response ret)
	{
		if (ret.Success)
		{
			UISystem.Instance.OnLoadOK(base.gameObject);
			m_DynamisObj.Init(ret.Data);
		}
		else
		{
			UISystem.Instance.OnWindowLoadFailedAndBackward(this);
		}
	}

	private void AddObjCallBack(GameObject obj, JsonData data)
	{
		obj.GetComponent<ArenakingFightRecordItem>().Init(data);
	}

	private void OnClickBack()
	{
		UISystem.Instance.Backward(base.gameObject);
	}
}
