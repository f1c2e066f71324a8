/*
 * Lets the user pick a new legion emblem from a grid of 50 badges and save it. Init fills the grid
 * and the preview. Each badge click goes through ChangeBadge, which records the chosen badge
 * object and previews its texture. Saving sends that badge's index to the server. The reply
 * updates the MyLegionInterface that opened this screen, and the legion list is then requested
 * again.
 */
using UnityEngine;


public class ChangeBadgeInterface : MonoBehaviour 
{
	public GameObject m_objGrids;
	public GameObject m_objBadgePrefab;
	public GameObject m_objShowPic;
	public GameObject m_objShowFrame;
	public GameObject m_objLabelLegionName;
	public UILabel m_labelSlogan;
	public Transform m_tranSloganBG;

	private GameObject m_objMyLegionInterface;
	private GameObject m_objTabControl;


	private GameObject m_objSelect;
		
	public void Init( GameObject parent,GameObject control, string curEmblem, string frame, string name, string slogan)
	{
		UIGrid grids = m_objGrids.GetComponent<UIGrid>();
		for(int i = 0; i<50;i++)
		{
			GameObject badge = GameObject.Instantiate(m_objBadgePrefab);
			// The object name is zero-padded but the texture name is not: for i = 0 the object is
			// badge0001 and the texture it loads is badge1.
			badge.name = "badge" + (i+1).ToString("0000");
			badge.transform.parent = m_objGrids.transform;
			badge.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
			badge.transform.localScale = Vector3.one;

			UITexture pic = badge.GetComponent<BadgePrefab>().m_objPic.GetComponent<UITexture>();
			
			string temp = "badge" + (i+1).ToString();	
				
			pic.mainTexture = Resources.Load("Imgs/legion/" + temp, typeof(Texture)) as Texture;

			// The index passed runs from 1 to 50 and matches the number in the texture name, so
			// the index sent on save names the same picture.
			badge.GetComponent<BadgePrefab>().Init( this.gameObject, (i+1) );
		}

		grids.Reposition();

		m_objMyLegionInterface = parent;
		m_objTabControl = control;
	
		m_objShowPic.GetComponent<UITexture>().mainTexture = Resources.Load("Imgs/legion/" + curEmblem, typeof(Texture)) as Texture;
		m_objShowFrame.GetComponent<UISprite>().spriteName = frame;
		m_objLabelLegionName.GetComponent<UILabel>().text = name;
		m_labelSlogan.text = slogan;
	}
	
	public void ChangeBadge( string spriteName, GameObject obj )
	{
		m_objSelect = obj;

		m_objShowPic.GetComponent<UITexture>().mainTexture = Resources.Load("Imgs/legion/" + spriteName, typeof(Texture)) as Texture;

	}
	
	void OnClickSave()
	{
		// Nothing is sent until a badge has been clicked.
		if( !m_objSelect )
			return;
		
		BadgePrefab badgePrefab = m_objSelect.GetComponent<BadgePrefab>();
		
		
		WWWForm form = new WWWForm();

		form.AddField("Emblem", badgePrefab.GetIndex().ToString() );

		GameServer.Instance.Request( "legion.php?do=Emblem", form, OnAckEmblem );
		
		UISystem.Instance.StartLoading( m_objTabControl );
	}

	void OnAckEmblem(GameServer.Response res)
	{
		// Loading is ended before the error check, so it is cleared on failure too.
		UISystem.Instance.OnLoadOK( m_objTabControl );
		
		// 錯誤訊息
		if( res.NetError || !res.Success )
			return;
	
		MyLegionInterface myLegion = m_objMyLegionInterface.GetComponent<MyLegionInterface>();
		
		BadgePrefab badgePrefab = m_objSelect.GetComponent<BadgePrefab>();
		
		
		myLegion.ChangeEmblem( badgePrefab.GetSelectPicName() );
		
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (delegate(UIMessageBox layer) {
			AlphaBox script = layer.GetComponent<AlphaBox>();
			script.Init("LegionBadgeModified", "dialog_sclose" );
		}));
		 UserData.Instance.RequestLegionList();


	}
	
	void OnClickBack()
	{
		m_objMyLegionInterface.SetActive( true );
		Destroy( this.gameObject );
	}

	int m_nWidthRecord = 0;
	
	void Update()
	{
		// Recomputes only when the screen width changes. The record starts at 0, so the first
		// frame normally runs.
		if( Screen.width == m_nWidthRecord )
			return;
		m_nWidthRecord = Screen.width;

		GameClient.Instance.NextTick( delegate{
			// 因應畫面動態調整名稱寬度
			m_labelSlogan.lineWidth = (int)m_tranSloganBG.localScale.x - 33;	
		});
	}

}
