/*
 * Edits the legion slogan. Init copies the current slogan into an editable label and keeps the
 * MyLegionInterface to update. Confirming rejects an empty text or one the sensitive-word filter
 * flags; otherwise it sends the text to the server. On success the parent's slogan label is
 * updated and this window is destroyed.
 */
using UnityEngine;


public class ChangeSloganInterface : MonoBehaviour 
{
	public GameObject m_objSlogan;
	private GameObject m_objMyLegionInterface;

	public void Init( string Slogan, GameObject myLegionInterface )
	{
		m_objMyLegionInterface = myLegionInterface;
		m_objSlogan.GetComponent<UILabel>().text = Slogan;
	}
	
	void OnClickCancel()
	{
		Destroy( this.gameObject );
	}

	void OnClickSure()
	{
		UILabel tempLabel = m_objSlogan.GetComponent<UILabel>();
		if( string.IsNullOrEmpty( tempLabel.text ) )
			return;
		// Any non-empty result from the filter blocks the request and shows a notice instead.
		if( !string.IsNullOrEmpty ( LanguageSystem.Instance.Sensitive.GetSensitiveString(tempLabel.text) ) )
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (delegate(UIMessageBox layer) {
				AlphaBox script = layer.GetComponent<AlphaBox>();		
				script.Init("sensitiveLegion_filter", "dialog_sclose" );
			}));
			return;
		}
		WWWForm form = new WWWForm();
		form.AddField("Slogan", tempLabel.text );
		GameServer.Instance.Request( "legion.php?do=Slogan", form, OnAckChangeSlogan );
	}

	void OnAckChangeSlogan(GameServer.Response res)
	{
		// 错误讯息
		if( res.NetError || !res.Success )
			return;

		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (delegate(UIMessageBox layer) {
			AlphaBox script = layer.GetComponent<AlphaBox>();
			script.Init("LegionSloganUpdated", "dialog_sclose" );
		}));
		
		// The label still holds the submitted text, so that is what the parent shows.
		UILabel tempLabel = m_objSlogan.GetComponent<UILabel>();
		m_objMyLegionInterface.GetComponent<MyLegionInterface>().ChangeSlogan( tempLabel.text );
		
		Destroy( this.gameObject );
	}
}
