/*
 * Keeps one shared login-choice box: Show creates it from its prefab or rebinds the live one, and
 * the click handlers pass 1 or 0 to the stored callback.
 */
using System;
using UnityEngine;

// 应用宝 登录提示
public class LoginMsg_YYB : UIMessageBox
{
	private static LoginMsg_YYB Instance;
	private Action<int> m_funcOnLogin;

	public void Init(Action<int> OnLogin)
	{
		m_funcOnLogin = OnLogin;
	}

	void OnClickWeChat() // 微信
	{
		if (m_funcOnLogin != null)
		{
			m_funcOnLogin(1);
		}

	}

	void OnClickQQ() // QQ
	{
		if (m_funcOnLogin != null)
		{
			m_funcOnLogin(0);
		}

	}

	void OnClickTourist() // 游客登录
	{

	}
	public static void Show(Action<int> OnLogin)
	{
		// Unity's bool check on the instance is false once its object is destroyed, so a new box
		// is created.
		if (Instance)
		{
			Instance.Init(OnLogin);
		}
		else
		{
			UISystem.Instance.CreateMessageBox("GUI/LoginRegister/LoginMsg_YYB", (UIMessageBox Box)=>
			{
				(Instance = Box as LoginMsg_YYB).Init(OnLogin);
			});
		}
	}

	public static void DestroyMsg()
	{
		if (Instance)
		{
			Instance.Confirm();
		}
	}
}
