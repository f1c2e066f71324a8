/*
 * Fetches the season map ranking from the server and displays it. init sends the Rank request.
 * OnThePinnacle copies the Ranks array into ListRankInfo, rebuilds the list through showGridRank,
 * and fills in the player's own score, rank, name and avatar from UserRank.
 */
using System.Collections.Generic;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;

public class ThePinnacle : MonoBehaviour {

	public GameObject m_prefabList;
	public UIGrid m_gridList;
	public UIDraggablePanel m_drgpanelItems;

	public UILabel m_labRank;
	public UILabel m_labMyRank;
	public UILabel m_labName;
	public UILabel m_labValue;

	public UITexture m_txtHeader;

	public List<JsonData> ListRankInfo = new List<JsonData>( );

	public void init(){
		GameServer.Instance.Request( "seasonmapstage.php?do=Rank" , null , OnThePinnacle );
	}



	public void OnThePinnacle(GameServer.Response res) {
		if(res.Success) {
			JsonData rewardsArr = res.Data[ "Ranks" ];
			ListRankInfo.Clear( );
			for (int i = 0; i < rewardsArr.Count; i++) {
				ListRankInfo.Add(rewardsArr[i]);
			}
			showGridRank( );
			JsonData mpName = res.Data["UserRank"];
			// A null score shows an empty label rather than the text "null".
			if(mpName["Score"] == null){
				m_labValue.text = "";
			}else{
				m_labValue.text = mpName["Score"].ToString();
			}
			// When the player has no rank, a localized not-ranked string is shown in its place.
			if(mpName["Rank"] == null || mpName["Rank"].ToString() == ""){
				m_labRank.text = LanguageSystem.Instance.IDTable.GetUIString("weishangbang");
			}else{
				m_labRank.text = mpName["Rank"].ToString();
			}

			// Missing name or avatar fields fall back to the local player's own data, and a
			// missing sex falls back to "0".
			m_labName.text = mpName["NickName"] !=null?mpName["NickName"].ToString():UserData.Instance.Info.NickName;

			ResourceSystem.LoadAsync(Common.GetCardHeadPath(mpName["Avatar"] != null?mpName["Avatar"].ToString():UserData.Instance.Info.Avatar, mpName["Sex"] != null ? mpName["Sex"].ToString() : "0"), (Object asset) => {
				m_txtHeader.mainTexture = asset as Texture;
			});
		}
	}

	void OnClickSeasonRankAwards() {
		UISystem.Instance.CreateWindow( "GUI/CompettionSeason/SeasonRankAwards" );
	}

	public void showGridRank() {
		Transform parent = m_gridList.transform;
		// Each child is detached before Destroy because Destroy only takes effect at the end of
		// the frame; without detaching, childCount would never drop and this loop would not end.
		while (parent.childCount > 0) {
			Transform child = parent.GetChild( 0 );
			child.parent = null;
			Destroy( child.gameObject );
		}
		
		m_gridList.Reposition( );
		m_drgpanelItems.ResetPosition( );
		m_gridList.transform.localPosition = new Vector3(0, 0, 0);

		for (int i = 0; i < ListRankInfo.Count; i++) {
			GameObject item = Instantiate( m_prefabList );
			item.transform.parent = m_gridList.transform;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = new Vector3(0, 0, 0);
			item.name = i.ToString( );
			// The first row receives the top three entries bundled under One, Two and Three;
			// places that don't exist are set to null, so with two entries Three is null.
			if (i == 0) {
				JsonData showOnebb = new JsonData();
				showOnebb["One"] = ListRankInfo[0];
				if(ListRankInfo.Count >1){
					showOnebb["Two"] = ListRankInfo[1];
				}else{
					showOnebb["Two"] = null;
				}
				if(ListRankInfo.Count >2){
					showOnebb["Three"] = ListRankInfo[2];
				}else{
					showOnebb["Three"] = null;
				}
				item.GetComponent<SeasonRankList_item>( ).Init( showOnebb ,true);
			} else {
				item.GetComponent<SeasonRankList_item>( ).Init( ListRankInfo[i] ,false);
			}

			if(i == 2){
				GameObject items = Instantiate( m_prefabList );
				items.transform.parent = m_gridList.transform;
				items.transform.localScale = Vector3.one;
				items.transform.localPosition = new Vector3(0, 0, 0);
				items.name = i.ToString( );
				items.GetComponent<SeasonRankList_item>( ).Init( ListRankInfo[i] ,false);
			}
		}
		m_gridList.Reposition( );
		m_drgpanelItems.ResetPosition( );

	}

	void OnRole() {
		UISystem.Instance.CreateMessageBox( "GUI/CompettionSeason/CommonRole", ( layer ) => {
			layer.GetComponent<CommonRole>( ).init(3);
		} );
	}
}
