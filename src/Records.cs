/*
 * Lists the recorded battles for one floor. OnLoad only raises the loading state; the request is
 * sent by Init, so Init must be called with the floor for OnGetRecord to end loading. Each entry
 * of the response array becomes a RecordItem under the grid, and the grid is laid out once all
 * entries are added.
 */
using System;
using UnityEngine;
using LitJson;

public class Records : UIWindow {

	public UIGrid m_pobjGrid;
	private GameObject m_pobjButtonPrefab;

	protected override void OnLoad (UISystem.Navigation op) {
		op.startLoading = true;
	}

	public void Init( string layer ) {
		WWWForm form = new WWWForm ();
		form.AddField ("Layer", layer);
		GameServer.Instance.Request ("dungeon.php?do=GetStrategy", form, OnGetRecord);
	}

	private void OnGetRecord( GameServer.Response ret ) {
		UISystem.Instance.OnLoadOK (gameObject);
		if (!ret.Success) {
			UISystem.Instance.Backward (gameObject, null);
			return;
		}
		ResourceSystem.LoadAsync ("GUI/Arena/Dungeon/RecordItem", delegate(UnityEngine.Object prefab) {
			GameObject obj;
			for( int n = 0; n < ret.Data.Count; n++ ) {
				obj = Instantiate(prefab) as GameObject;
				obj.transform.parent = this.m_pobjGrid.transform;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = Vector3.one;
				obj.GetComponent<RecordItem>().Init ( ret.Data[n] );
			}
			m_pobjGrid.Reposition();
		} );
	}

	private void OnReturn() {
		UISystem.Instance.Backward (gameObject, null);
	}

}
