/*
 * Social hub window whose buttons open the friend list or the legion tab by resource path, or go
 * back from this window.
 */
using UnityEngine;

public class SocietyMainInterface : UIWindow {
	protected override void OnLoad(UISystem.Navigation op) {
	}
	
	private void OnClickFriendButton()
	{
		UISystem.Instance.CreateWindow("GUI/Society/friend/FriendListInterface");
	}
	
	private void OnClickLegionButton()
	{
		UISystem.Instance.CreateWindow("GUI/Society/legion/LegionTab");		
	}
	
	private void OnBackButton()
	{
		UISystem.Instance.Backward(gameObject);
	}
}
