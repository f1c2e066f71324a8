/*
 * Shows the player's own legion and their role in it, read from
 * UserData.Instance.Legions.m_pobjData under MyLegion and MyInfo. It also hosts the actions open
 * to that role. Init fills every label and calls ShowButton, which picks the buttons from the duty
 * number. Exit, promotion and resignation each ask for confirmation where needed, send a
 * legion.php request, and update the cached duty and buttons on success. Badge change, slogan
 * change and badge upgrade open child windows as siblings under the same parent and hand this
 * object over, so those windows can push results back or reactivate it.
 */
using UnityEngine;

public class MyLegionInterface : MonoBehaviour 
{
	public GameObject m_objLegionBG;
	public GameObject m_objLegionName;
	public GameObject m_objLegionCapitalName;
	public GameObject m_objLegionLevel;
	public GameObject m_objMembers;
	public GameObject m_objLegionContribution;
	public GameObject m_objSlogan;

	public GameObject m_objBadgeFrame;
	public GameObject m_objBadge;

	public GameObject m_objName;
	public GameObject m_objDuty;
	public GameObject m_objHeader;
	public GameObject m_objLevel;
	public GameObject m_objHonor;
	public GameObject m_objContribution;

	public GameObject m_objUpgradeBadgeInterfacePrefab;
	public GameObject m_objChangeBadgeInterfacePrefab;
	public GameObject m_objChangeSloganInterfacePrefab;

	public GameObject m_objRevalueButton;
	public GameObject m_objResign;
	public GameObject m_objChangeSloganButton;
	public GameObject m_objChangeEmblemButton;
	private GameObject m_objTabControl;

	/// <summary>
	/// Duty as a string ID such as Duty1. It drives exit, promotion and the duty label, and is kept
	/// in step with the cached duty number.
	/// </summary>
	private string m_strDuty;
	/// <summary>
	/// Current member count: the part of MemberCount before the slash.
	/// </summary>
	private int m_n32Member; 
	private LitJson.JsonData m_JsData;

	public GameObject GetTabControl()
	{
		return m_objTabControl;
	}
	public void Init( GameObject tabControl )
	{
		m_objTabControl = tabControl;
		
		m_objLegionName.GetComponent<UILabel>().text = UserData.Instance.Legions.m_pobjData["MyLegion"]["Name"].ToString();
		m_objLegionCapitalName.GetComponent<UILabel>().text = UserData.Instance.Legions.m_pobjData["MyLegion"]["HeadName"] == null?"":UserData.Instance.Legions.m_pobjData["MyLegion"]["HeadName"].ToString();
		m_objLegionLevel.GetComponent<UILabel>().text = UserData.Instance.Legions.m_pobjData["MyLegion"]["LegionLevel"].ToString();
		
		UILabel tempLabel = m_objMembers.GetComponent<UILabel>();
		tempLabel.text = UserData.Instance.Legions.m_pobjData["MyLegion"]["MemberCount"].ToString();
		// MemberCount may carry a limit after a slash or backslash. Only the first part is parsed,
		// so 12/30 gives 12.
		string[] tempString = tempLabel.text.Split( new char[]{'/', '\\'} );
		m_n32Member = int.Parse(tempString[0]);

		m_objLegionContribution.GetComponent<UILabel>().text = UserData.Instance.Legions.m_pobjData["MyLegion"]["Contribute1"].ToString();
		m_objSlogan.GetComponent<UILabel>().text = UserData.Instance.Legions.m_pobjData["MyLegion"]["Slogan"] == null?"":UserData.Instance.Legions.m_pobjData["MyLegion"]["Slogan"].ToString();
		// Frame sprite names append the emblem level to legion_frame0; for example, level 2 gives
		// legion_frame02.
		m_objBadgeFrame.GetComponent<UISprite>().spriteName = "legion_frame0" + UserData.Instance.Legions.m_pobjData["MyLegion"]["EmblemLevel"].ToString();
		UITexture tempTexture;
		tempTexture = m_objBadge.GetComponent<UITexture>();
		// Emblem holds the badge number, the same index ChangeBadgeInterface sends, so emblem 7
		// loads Imgs/legion/badge7.
		string temp = "badge" + UserData.Instance.Legions.m_pobjData["MyLegion"]["Emblem"].ToString();	
				
		tempTexture.mainTexture = Resources.Load("Imgs/legion/" + temp, typeof(Texture)) as Texture;
		m_objName.GetComponent<UILabel>().text = UserData.Instance.Info.NickName;
		m_objDuty.GetComponent<StringIDLabel>().stringID = "Duty" + UserData.Instance.Legions.m_pobjData["MyInfo"]["Duty"].ToString();
		m_strDuty = "Duty" + UserData.Instance.Legions.m_pobjData["MyInfo"]["Duty"].ToString();

		ShowButton();
		UITexture objTexture = m_objHeader.GetComponent<UITexture>();
		ResourceSystem.LoadAsync( Common.GetCardHeadPath( UserData.Instance.Info.Avatar, UserData.Instance.Info.Sex.ToString()  ), delegate(Object asset) {
			objTexture.mainTexture = asset as Texture;
		} );
		m_objLevel.GetComponent<UILabel>().text = UserData.Instance.Info.Level.ToString();
		m_objHonor.GetComponent<UILabel>().text = UserData.Instance.Legions.m_pobjData["MyInfo"]["Honor"].ToString();
		m_objContribution.GetComponent<UILabel>().text = UserData.Instance.Legions.m_pobjData["MyInfo"]["Contribute"].ToString();
	}

	void ShowButton()
	{
		// Duty 1 can change the slogan and the emblem. Duty 2 can change the slogan, ask for
		// promotion and resign. Duties 3 and 4 can ask for promotion and resign. Duty 5 can only
		// ask for promotion. Any other value leaves the buttons as they were.
		switch( int.Parse( UserData.Instance.Legions.m_pobjData["MyInfo"]["Duty"].ToString() ) )
		{
		case 1:
			m_objChangeSloganButton.SetActive( true );
			m_objChangeEmblemButton.SetActive( true );
			m_objRevalueButton.SetActive( false );
			m_objResign.SetActive( false );
			break;
		case 2:
			m_objChangeSloganButton.SetActive( true );
			m_objChangeEmblemButton.SetActive( false );
			m_objRevalueButton.SetActive( true );
			m_objResign.SetActive( true );
			break;
		case 3:
		case 4:
			m_objChangeSloganButton.SetActive( false );
			m_objChangeEmblemButton.SetActive( false );
			m_objRevalueButton.SetActive( true );
			m_objResign.SetActive( true );
			break;
		case 5:
			m_objChangeSloganButton.SetActive( false );
			m_objChangeEmblemButton.SetActive( false );
			m_objRevalueButton.SetActive( true );
			m_objResign.SetActive( false );
			break;
		}
	}

	public void ChangeEmblem( string spriteName )
	{
		// A null name leaves the current badge untouched.
		if( spriteName == null )
			return;

		m_objBadge.GetComponent<UITexture>().mainTexture = Resources.Load("Imgs/legion/" + spriteName, typeof(Texture)) as Texture;
	}

	public void ChangeSlogan( string slogan )
	{
		if( slogan == null )
			return;
		
		m_objSlogan.GetComponent<UILabel>().text = slogan;
	}

	void OnClickExitLegion()
	{
		// The last remaining member who is Duty1 gets a separate warning, but both paths confirm
		// through ExitLegion.
		if( m_n32Member == 1 &&  m_strDuty == "Duty1"  )
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", (delegate(UIMessageBox layer) {
				AgreeCancelBox script = layer.GetComponent<AgreeCancelBox>();
				script.Init( "LegionHeadExitTip" );				
				script.SetCallback(ExitLegion);
			}));
		}
		else
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", (delegate(UIMessageBox layer) {
				AgreeCancelBox script = layer.GetComponent<AgreeCancelBox>();
				script.Init( "exitLegionTip" );				
				script.SetCallback(ExitLegion);
			}));
		}
	}

	void ExitLegion( int ret )
	{
		// Only the agree result 1 sends the request.
		if( ret == 1 )
		{
			GameServer.Instance.Request( "legion.php?do=Exit", null, OnAckExit );
			
			UISystem.Instance.StartLoading( m_objTabControl );
		}
	}

	void OnAckExit(GameServer.Response res)
	{
		// The loading indicator is cleared before the error check, so failures also end it.
		UISystem.Instance.OnLoadOK( m_objTabControl );
		
		// 錯誤訊息
		if( res.NetError || !res.Success )
			return;
		
		// Expects the parent object to carry LegionTabControl; the child windows are created under
		// that same parent.
		LegionTabControl tabControl = this.gameObject.transform.parent.GetComponent<LegionTabControl>();
		
		// Uses the member count and duty read at Init. A lone Duty1 member who leaves also deletes
		// the legion by its LegionId before the tab switches away.
		if( m_n32Member == 1 &&  m_strDuty == "Duty1"  )
		{
			tabControl.DeleteLegion( UserData.Instance.Legions.m_pobjData["MyLegion"]["LegionId"].ToString());
			
		}
		
		tabControl.ExitLegion();
	}

	void OnClickRevalue()
	{
		// Duty1 is the end of the promotion chain below, so no request is sent.
		if( m_strDuty == "Duty1" )
			return;
		
		UISystem.Instance.StartLoading( m_objTabControl );
		GameServer.Instance.Request( "legion.php?do=ApplyDuty", null, OnAckRevalue );
	}
	
	void OnAckRevalue(GameServer.Response res)
	{
		UISystem.Instance.OnLoadOK( m_objTabControl );
		
		// 錯誤訊息
		if( res.NetError || !res.Success )
			return;
		
		// Each success moves the duty one number down (5 to 4, 4 to 3, 3 to 2, 2 to 1) in the
		// local string and in both cached records. Duty1 or an unknown duty is left unchanged.
		if( m_strDuty == "Duty5" )
		{
			m_strDuty = "Duty4";
			UserData.Instance.Legions.m_pobjData["MyInfo"]["Duty"] = "4";
			
			UserData.Instance.Legion.m_pobjData["Duty"] = "4";
		}
		else if( m_strDuty == "Duty4" )
		{
			m_strDuty = "Duty3";
			UserData.Instance.Legions.m_pobjData["MyInfo"]["Duty"] = "3";
			
			UserData.Instance.Legion.m_pobjData["Duty"] = "3";
		}
		else if( m_strDuty == "Duty3" )
		{
			m_strDuty = "Duty2";
			UserData.Instance.Legions.m_pobjData["MyInfo"]["Duty"] = "2";
			
			UserData.Instance.Legion.m_pobjData["Duty"] = "2";
		}
		else if( m_strDuty == "Duty2" )
		{
			m_strDuty = "Duty1";
			UserData.Instance.Legions.m_pobjData["MyInfo"]["Duty"] = "1";
			
			UserData.Instance.Legion.m_pobjData["Duty"] = "1";
		}
			
		
		
		// The label and buttons are refreshed after the change; for example, Duty3 becoming Duty2
		// reveals the slogan button.
		m_objDuty.GetComponent<StringIDLabel>().stringID = m_strDuty; 
		ShowButton();
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (delegate(UIMessageBox layer) {
			AlphaBox script = layer.GetComponent<AlphaBox>();			
			script.Init("DutyUpDone", "dialog_sclose" );
		}));
	}
	
	void OnClickResign()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", (delegate(UIMessageBox layer) {
			AgreeCancelBox script = layer.GetComponent<AgreeCancelBox>();
			script.Init( "resignTip" );				
			script.SetCallback(Resign);
		}));		
	}
	
	void Resign( int ret )
	{
		if( ret == 1 )
		{
			GameServer.Instance.Request( "legion.php?do=Resign", null, OnAckResign );
			UISystem.Instance.StartLoading( m_objTabControl );
		}
	}
	
	void OnAckResign(GameServer.Response res)
	{
		UISystem.Instance.OnLoadOK( m_objTabControl );
		
		// 錯誤訊息
		if( res.NetError || !res.Success )
			return;
		
		// Resigning always sets duty 5, which leaves only the promotion button visible.
		m_strDuty = "Duty5";
		UserData.Instance.Legions.m_pobjData["MyInfo"]["Duty"] = "5";
		
		UserData.Instance.Legion.m_pobjData["Duty"] = "5";
		
		m_objDuty.GetComponent<StringIDLabel>().stringID = m_strDuty;
		ShowButton();
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (delegate(UIMessageBox layer) {
			AlphaBox script = layer.GetComponent<AlphaBox>();
			script.Init("ResignLegionDone", "dialog_sclose" );
		}));
	}
	
	void OnClickChangeBadge()
	{
		GameObject changeBadgeInterface = GameObject.Instantiate( m_objChangeBadgeInterfacePrefab );
		// Created as a sibling under the same parent, offset to z -25, at unit scale.
		changeBadgeInterface.transform.parent = this.gameObject.transform.parent;
		changeBadgeInterface.transform.localPosition = new Vector3(0.0f, 0.0f, -25.0f);
		changeBadgeInterface.transform.localScale = Vector3.one;
	
		ChangeBadgeInterface script = changeBadgeInterface.GetComponent<ChangeBadgeInterface>();
		
		UITexture tempTexture = m_objBadge.GetComponent<UITexture>();
		UISprite sprite = m_objBadgeFrame.GetComponent<UISprite>();
		UILabel labelSlogan = m_objSlogan.GetComponent<UILabel>();
		// Passes this object so the badge window can update the emblem on save and reactivate this
		// screen on back. The current texture name seeds its preview.
		script.Init( this.gameObject, m_objTabControl, tempTexture.mainTexture.name, sprite.spriteName, UserData.Instance.Legions.m_pobjData["MyLegion"]["Name"].ToString(), labelSlogan.text );
		
		// Hidden while the badge window is open; ChangeBadgeInterface.OnClickBack shows it again.
		this.gameObject.SetActive( false );
	}
	
	void OnClickChangeSlogan()
	{
		GameObject changeSloganInterface = Instantiate( m_objChangeSloganInterfacePrefab );
		changeSloganInterface.transform.parent = this.gameObject.transform.parent;
		changeSloganInterface.transform.localPosition = new Vector3(0.0f, 0.0f, -25.0f);
		changeSloganInterface.transform.localScale = Vector3.one;
		
		ChangeSloganInterface script = changeSloganInterface.GetComponent<ChangeSloganInterface>();
		
		UILabel tempLabel = m_objSlogan.GetComponent<UILabel>();
		// Unlike the badge windows, this screen stays active while the slogan window is open.
		script.Init( tempLabel.text, this.gameObject);
		
	}

	void OnClickBack()
	{
		UISystem.Instance.Backward( m_objTabControl, null );
	}

	void OnClickUpgradeBadge()
	{
		GameObject UpgradeBadgeInterface = GameObject.Instantiate( m_objUpgradeBadgeInterfacePrefab );
		UpgradeBadgeInterface.transform.parent = this.gameObject.transform.parent;
		UpgradeBadgeInterface.transform.localPosition = new Vector3(0.0f, 0.0f, -25.0f);
		UpgradeBadgeInterface.transform.localScale = Vector3.one;
		
		UpgradeBadgeInterface script = UpgradeBadgeInterface.GetComponent<UpgradeBadgeInterface>();
		
		// The badge name is rebuilt from the cached Emblem number rather than from the shown
		// texture.
		script.Init( UserData.Instance.Legions.m_pobjData, this.gameObject, m_objTabControl, "badge"+UserData.Instance.Legions.m_pobjData["MyLegion"]["Emblem"].ToString() );
		
		// UpgradeBadgeInterface.OnClickBack reactivates this screen.
		this.gameObject.SetActive( false );
	}

	int m_nWidthRecord = 0; 
	void Update()
	{
		// Runs only when the screen width differs from the last recorded value.
		if( Screen.width == m_nWidthRecord )
			return;
		m_nWidthRecord = Screen.width;
		
		// Deferred to the next tick. The slogan width is the background's x scale minus 249, so
		// 700 gives 451.
		GameClient.Instance.NextTick( delegate{
			// 因應畫面動態調整名稱寬度
			m_objSlogan.GetComponent<UILabel>().lineWidth = (int)m_objLegionBG.transform.localScale.x - 249;
		});
	}
}
