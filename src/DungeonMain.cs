/*
 * Drives the dungeon main window. It fetches the player's dungeon state with GetUserDungeon, shows
 * the current and next floor, places the player marker and sets the sprites of a row of progress
 * slots. A sweep runs through OnClickSweep and OnGetSweep, which store the response, swap the
 * floor view for an animation and lock the three buttons. AniOver then shows the stored result and
 * fetches the state again, so OnUserDungeon restores the view.
 */
using System;
using UnityEngine;
using LitJson;
using DG.Tweening;

public class DungeonMain : UIWindow {
	public UIButton m_objBtnSweep;
	public UIButton m_objBtnBattle;
	public UIButton m_objBtnHistory;
	public UILabel m_labelCurFloor;
	public StringIDLabel m_strlabel1;
	public StringIDLabel m_strlabel2;
	public UITexture m_uiTexBK;
	public UISprite m_spritePerson;
	public GameObject m_PersonParent1;
	public GameObject m_PersonParent2;
	public GameObject m_AniFloorPrefab;
	public GameObject m_objFloorInfo;
	public UITexture m_texFloor;
	public UISprite[] m_objFloors = new UISprite[16];

	public GameObject m_objShowSweepRusultPrefab;
	private GameObject m_AniFloor;
	private JsonData m_JsSweep;
	/// <summary>
	/// Floor text handed to the today-rank window. Each branch of OnUserDungeon sets it.
	/// </summary>
	private string m_strFloor;

	/// <summary>
	/// The navigation's startLoading raises the loading state here, while OnRefresh starts it by
	/// hand; OnUserDungeon ends it in both cases.
	/// </summary>
	protected override void OnLoad (UISystem.Navigation op) {
		op.startLoading = true;
		GameServer.Instance.Request ("dungeon.php?do=GetUserDungeon", null, OnUserDungeon);
	}
	protected override void OnRefresh(UISystem.Navigation op) {
		UISystem.Instance.StartLoading (gameObject);
		GameServer.Instance.Request ("dungeon.php?do=GetUserDungeon", null, OnUserDungeon);
	}

	private void OnUserDungeon(GameServer.Response res){
		UISystem.Instance.OnLoadOK (gameObject);
		if (res.NetError || !res.Success) {
			UISystem.Instance.Backward (gameObject, null);
			return;
		}
		// Drops a sweep animation object still referenced from OnGetSweep before the view is
		// rebuilt.
		if (m_AniFloor != null) {
			UnityEngine.Object.Destroy (m_AniFloor);
			m_AniFloor = null;
		}
		m_objFloorInfo.SetActive (true);
		m_texFloor.gameObject.SetActive (true);
		m_objBtnBattle.GetComponent<BoxCollider> ().enabled = true;
		m_objBtnHistory.GetComponent<BoxCollider> ().enabled = true;
		m_objBtnSweep.GetComponent<BoxCollider> ().enabled = true;
		// Sweep replaces Battle only when RaidsLayer is above zero and RaidsStatus is the text 0;
		// otherwise Battle is shown.
		if (int.Parse (res.Data ["UserDungeon"] ["RaidsLayer"].ToString ()) > 0 && res.Data["UserDungeon"]["RaidsStatus"].ToString () == "0") {
			m_objBtnSweep.gameObject.SetActive (true);
			m_objBtnBattle.gameObject.SetActive (false);
		} else {
			m_objBtnSweep.gameObject.SetActive (false);
			m_objBtnBattle.gameObject.SetActive (true);
		}
		int maxLayer = 120;
		if (res.Data.Contains ("MaxLayer")) {
			maxLayer = int.Parse (res.Data ["MaxLayer"].ToJson ());
		}
		int maxCurr = maxLayer - 1;
		int _curLayer = int.Parse (res.Data ["UserDungeon"] ["CurrentLayer"].ToString ());
		// On the top floor there is no next floor, so the current-floor and second labels are
		// hidden and the marker moves under the second parent.
		if (_curLayer == maxLayer) {
			m_labelCurFloor.transform.parent.gameObject.SetActive (false);
			m_strlabel1.Format (maxLayer.ToString ());
			m_strlabel2.transform.parent.gameObject.SetActive (false);
			m_spritePerson.transform.parent = m_PersonParent2.transform;
			m_spritePerson.transform.localPosition = new Vector3(0,0,-2);
			m_strFloor = maxLayer.ToString ();

		}else if (_curLayer == maxCurr) {
			_curLayer++;
			m_labelCurFloor.text = _curLayer.ToString ();
			m_strlabel1.Format (m_labelCurFloor.text);
			m_strlabel2.transform.parent.gameObject.SetActive (false);
			m_spritePerson.transform.parent = m_PersonParent1.transform;
			m_spritePerson.transform.localPosition = new Vector3(0,0,-2);
			 _curLayer-- ;
			m_strFloor = maxCurr.ToString();
		} else {
			m_strFloor = _curLayer.ToString ();
			_curLayer++;
			m_labelCurFloor.text = _curLayer.ToString ();
			m_strlabel1.Format (m_labelCurFloor.text);
			m_strlabel2.Format ((_curLayer + 1).ToString ());
			m_spritePerson.transform.parent = m_PersonParent1.transform;
			m_spritePerson.transform.localPosition = new Vector3(0,0,-2);
		}
		// The tens digit of _curLayer picks the progress slot. With 58, _iLayer is 5, so slots 0
		// to 4 get one sprite, slot 5 another and slots 6 to 10 a third.
		int _iLayer = _curLayer / 10;
		for (int n = 0; n < _iLayer; n++) {
			m_objFloors [n].spriteName = "002";
		}
		if (_iLayer != m_objFloors.Length) {
			m_objFloors [_iLayer].spriteName = "003";
		}
		for (int n = _iLayer + 1; n < 11; n++) {
			m_objFloors [n].spriteName = "004";
		}
	}
	
	private void OnClickBattle(){
		UISystem.Instance.CreateWindow ("GUI/Arena/Dungeon/BattleMain");
	}

	private void OnClickSweep(){
		GameServer.Instance.Request("dungeon.php?do=Sweep", null, OnGetSweep);
		UISystem.Instance.StartLoading (gameObject);
	}

	private void OnGetSweep(GameServer.Response res){
		UISystem.Instance.OnLoadOK (gameObject);
		if (res.NetError || !res.Success) {
			return;
		}
		m_JsSweep = res.Data;
		m_objFloorInfo.SetActive (false);
		m_texFloor.gameObject.SetActive (false);
		m_AniFloor = Instantiate (m_AniFloorPrefab);
		m_AniFloor.transform.parent = m_texFloor.transform.parent;
		m_AniFloor.transform.localScale = Vector3.one;
		m_AniFloor.transform.localPosition = new Vector3 (0, 0, 0);

		// Locks all three buttons while the animation plays; the next OnUserDungeon unlocks them.
		m_objBtnBattle.GetComponent<BoxCollider> ().enabled = false;
		m_objBtnHistory.GetComponent<BoxCollider> ().enabled = false;
		m_objBtnSweep.GetComponent<BoxCollider> ().enabled = false;
	}

	/// <summary>
	/// Ends the sweep animation. It shows the floor view again, opens the result popup in front at
	/// z -100 with the stored sweep data, and reloads the dungeon state.
	/// </summary>
	public void AniOver(){
		if (m_AniFloor != null) {
			m_AniFloor = null;
		}
		m_objFloorInfo.SetActive (true);
		m_texFloor.gameObject.SetActive (true);

		GameObject obj = Instantiate (m_objShowSweepRusultPrefab);
		obj.transform.parent = gameObject.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = new Vector3 (0,0,-100);
		obj.GetComponent<ShowSweepResult> ().Init (m_JsSweep);
		GameServer.Instance.Request ("dungeon.php?do=GetUserDungeon", null, OnUserDungeon);
		UISystem.Instance.StartLoading (gameObject);
	}
	
	private void OnClickReturn(){
		UISystem.Instance.Backward (gameObject, null);
	}
	/// <summary>
	/// Hands the current m_strFloor to the rank window once that window has been created.
	/// </summary>
	private void OnClickRank(){
		UISystem.Instance.CreateWindow ("GUI/Arena/Dungeon/TodayRank",(UIWindow layer) => {
			layer.GetComponent<DungeonTodayRank>().SetFloor(m_strFloor);
		});
	}
}
