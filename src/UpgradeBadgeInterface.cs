/*
 * Shows the current and next emblem frame with the requirements for the next upgrade, and performs
 * the upgrade. Init reads the emblem level from the legion data and the per-level table in
 * LegionSetting.Instance.m_objData["Emblem"]. After a confirmed, successful server upgrade, change
 * advances both frames by one level and reloads the requirement lines. Back reactivates the
 * MyLegionInterface that opened this window and destroys it.
 */
using UnityEngine;

public class UpgradeBadgeInterface : MonoBehaviour 
{

	private GameObject m_objTabControl;
	private GameObject m_objParent;

	public GameObject m_objButtonUpgrade;
	public GameObject m_objOldFrame;
	public GameObject m_objNewFrame;
	public GameObject m_objLine1;
	public GameObject m_objLine2;
	public GameObject m_objOldEmblem;
	public GameObject m_objNewEmblem;

	public void Init( LitJson.JsonData res, GameObject parent, GameObject tabControl, string pic )
	{
		m_objParent = parent;
		m_objTabControl = tabControl;
		
		// The badge picture does not change with the upgrade, so both previews load the same
		// texture.
		m_objOldEmblem.GetComponent<UITexture>().mainTexture = Resources.Load("Imgs/legion/" + pic, typeof(Texture)) as Texture;
		m_objNewEmblem.GetComponent<UITexture>().mainTexture = Resources.Load("Imgs/legion/" + pic, typeof(Texture)) as Texture;
	
		UISprite oldSprite = m_objOldFrame.GetComponent<UISprite>();
		UISprite newSprite = m_objNewFrame.GetComponent<UISprite>();
			
	
		oldSprite.spriteName = "legion_frame0" + res["MyLegion"]["EmblemLevel"].ToString();

		DebugLog.Log( int.Parse(res["MyLegion"]["EmblemLevel"].ToString()) );
		DebugLog.Log( LegionSetting.Instance.m_objData["Emblem"].Count );
		
		// The top level is the table's entry count plus one. With 4 entries, level 5 hides the
		// upgrade button, shows LegionUpToTop, and gives both frames the same sprite.
		if( int.Parse(res["MyLegion"]["EmblemLevel"].ToString()) == LegionSetting.Instance.m_objData["Emblem"].Count + 1  )
		{
			m_objLine2.GetComponent<StringIDLabel>().stringID = "";
			m_objLine2.GetComponent<StringIDLabel>().text = "";
			m_objLine1.GetComponent<StringIDLabel>().stringID = "LegionUpToTop";
			m_objButtonUpgrade.SetActive( false );
			newSprite.spriteName = oldSprite.spriteName;
			return;
		}
		else
		{
			newSprite = m_objNewFrame.GetComponent<UISprite>();
			// Otherwise the new frame is the next level; for example, level 2 shows
			// legion_frame03.
			newSprite.spriteName = "legion_frame0" + (int.Parse(res["MyLegion"]["EmblemLevel"].ToString()) + 1).ToString();
			string[] temp = new string[1];
			temp[0] = res["MyLegion"]["EmblemLevel"].ToString (); 
			m_objLine1.GetComponent<StringIDLabel>().Format( temp );
			string[] temp2 = new string[4];
			// Requirements come from the table entry keyed by the current level as a string, so
			// level 2 reads entry "2" for Cash, Member, Contribute and Honor.
			temp2[0] = LegionSetting.Instance.m_objData["Emblem"][res["MyLegion"]["EmblemLevel"].ToString()]["Cash"].ToString(); 
			temp2[1] = LegionSetting.Instance.m_objData["Emblem"][res["MyLegion"]["EmblemLevel"].ToString()]["Member"].ToString(); 
			temp2[2] = LegionSetting.Instance.m_objData["Emblem"][res["MyLegion"]["EmblemLevel"].ToString()]["Contribute"].ToString(); 
			temp2[3] = LegionSetting.Instance.m_objData["Emblem"][res["MyLegion"]["EmblemLevel"].ToString()]["Honor"].ToString(); 
			m_objLine2.GetComponent<StringIDLabel>().Format( temp2 );
		}
		
	}	


	void change()
	{
		UISprite newSprite = m_objNewFrame.GetComponent<UISprite>();
		UISprite oldSprite = m_objOldFrame.GetComponent<UISprite>();
		// Moves the previewed next frame into the current frame before recomputing.
		oldSprite.spriteName = newSprite.spriteName;
		// The level is the last character of the sprite name; for example, legion_frame03 gives 3.
		int level = int.Parse( oldSprite.spriteName[ oldSprite.spriteName.Length - 1 ].ToString() );
		
		// Same top-level test as in Init.
		if( level == LegionSetting.Instance.m_objData["Emblem"].Count + 1 )
		{
			m_objLine2.GetComponent<StringIDLabel>().stringID = "";
			m_objLine2.GetComponent<StringIDLabel>().text = "";
			m_objLine1.GetComponent<StringIDLabel>().stringID = "LegionUpToTop";
			m_objButtonUpgrade.SetActive( false );
			return;
		}
		
		newSprite.spriteName = "legion_frame0" + (level+1).ToString();
		string[] temp = new string[1]; 
		temp[0] = level.ToString();
		m_objLine1.GetComponent<StringIDLabel>().Format( temp );
		string[] temp2 = new string[4];
		temp2[0] = LegionSetting.Instance.m_objData["Emblem"][level.ToString()]["Cash"].ToString(); 
		temp2[1] = LegionSetting.Instance.m_objData["Emblem"][level.ToString()]["Member"].ToString(); 
		temp2[2] = LegionSetting.Instance.m_objData["Emblem"][level.ToString()]["Contribute"].ToString(); 
		temp2[3] = LegionSetting.Instance.m_objData["Emblem"][level.ToString()]["Honor"].ToString(); 
		m_objLine2.GetComponent<StringIDLabel>().Format( temp2 );
	}

	private void OnClickBack()
	{
		m_objParent.SetActive(true);
		Destroy(this.gameObject);

	}
	
	private void OnClickUpgrade()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", (delegate(UIMessageBox layer) {
			AgreeCancelBox script = layer.GetComponent<AgreeCancelBox>();
			script.Init( "HD_legion_confirm_updateBadge");				
			// Only the agree result 1 sends the request and starts loading.
			script.SetCallback( (int res) => {
				if( res == 1 )
				{
					GameServer.Instance.Request( "legion.php?do=UpEmblem", null, OnAckUpgrade );
					UISystem.Instance.StartLoading( m_objTabControl );
				}
			});
		}));		
	}

	private void OnAckUpgrade(GameServer.Response res)
	{
		// 错误讯息
		if( res.NetError || !res.Success )
		{
			// Loading is ended here only on failure.
			UISystem.Instance.OnLoadOK( m_objTabControl );
			return;
		}
		
		// Advances the frames without reloading the legion data.
		change();
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (delegate(UIMessageBox layer) {
			AlphaBox script = layer.GetComponent<AlphaBox>();
			script.Init("LegionBadgeUpdated", "dialog_sclose" );
		}));
		
		// The reply's Cash field is subtracted from the local cash, then the legion list is
		// requested again.
		UserData.Instance.Info.Cash -= int.Parse( res.Data["Cash"].ToString() );
		UserData.Instance.RequestLegionList();
	}
}
