/*
 * Forwards a click up the hierarchy as OnClickThieveWar.
 */
using UnityEngine;

public class ThieveNoticeBtnMsg : MonoBehaviour {
	private void OnClick() {
		SendMessageUpwards("OnClickThieveWar");
	}
}
