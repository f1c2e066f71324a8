using UnityEngine;

/// <summary>
/// Playground window of the main interface's game button: opens the playground page at the
/// configured address (GameClient's PlayGroundUrl).
/// </summary>
public class PlayGroundInterface : UIWindow
{
	protected override void OnLoad(UISystem.Navigation op)
	{
		WebPlugin.OpenWebBrowser(GameClient.Instance.m_strPleasureGroundURL);
	}

	private void OnBackButton()
	{
		UISystem.Instance.Backward(gameObject);
	}
}
