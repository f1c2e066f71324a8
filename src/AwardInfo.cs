/*
 * Fills one row of the sign-in award list from a JSON entry. By "AwardType" it picks a sprite
 * icon, a card or rune head, or a prop image, then formats the award text with a localized string
 * id and fills the login-count label. Card and rune heads are created once per row, then reused
 * and shown or hidden on each Init, so the same row can be re-initialized with a different type.
 * OnClickImg reads the stored entry again to open a card or rune details window for types 4, 5 and
 * 7.
 */
using UnityEngine;
using LitJson;

public class AwardInfo : MonoBehaviour
{
	public UISprite m_objSpriteHeader;                              
	public GameObject m_objNormalFrame;                             
	public Transform m_tranCardRuneParent;                          
	public StringIDLabel m_strDate;                                 
	public StringIDLabel m_strAward;                                
	public UITexture m_texItem;                                     
	private CardObject m_cardObj;                                   
	private RuneObject m_runeObj;                                   
	private JsonData m_JsData;                                      

	public void Init( JsonData data, int i )
	{
		m_JsData = data;

		// Hides heads left from a previous Init; only the branch for the new type turns its head
		// back on.
		if( m_cardObj ) { m_cardObj.gameObject.SetActive( false ); }
		if( m_runeObj ) { m_runeObj.gameObject.SetActive( false ); }
		
		m_objNormalFrame.SetActive( true );
		
		string tType = data[ "AwardType" ].ToString();
		// Slot 0 holds the award value or name; slot 1 holds the amount for the types that show
		// one.
		string[] tContain = new string[ 2 ];

		// Types 1, 2 and 3 show a sprite icon in the normal frame with the raw "AwardValue" as the
		// argument, e.g. type 2 with value "50" formats "activity2" with "50".
		if( tType == "1" )
		{
			m_objSpriteHeader.spriteName = "icon_coin_1";
			m_objSpriteHeader.transform.parent.gameObject.SetActive( true );
			tContain[ 0 ] = data[ "AwardValue" ].ToString();
			m_strAward.stringID = "activity1";
			m_strAward.Format( tContain );
			m_objSpriteHeader.gameObject.SetActive( true );
		}
		else if( tType == "2" )
		{
			m_objSpriteHeader.spriteName = "icon_dimond_2";
			m_objSpriteHeader.transform.parent.gameObject.SetActive( true );
			tContain[ 0 ] = data[ "AwardValue" ].ToString();
			m_strAward.stringID = "activity2";
			m_strAward.Format( tContain );
			m_objSpriteHeader.gameObject.SetActive( true );
		}
		else if( tType == "3" )
		{
			m_objSpriteHeader.spriteName = "icon_piece_1";
			m_objSpriteHeader.transform.parent.gameObject.SetActive( true );
			tContain[ 0 ] = data[ "AwardValue" ].ToString();
			m_strAward.stringID = "activity3";
			m_strAward.Format( tContain );
			m_objSpriteHeader.gameObject.SetActive( true );
		}
		else if( tType == "4" )
		{
			// A card head replaces the normal frame; an unknown card id gives an empty name and
			// passes null to the head's Init.
			m_objNormalFrame.SetActive( false );
			CardData tCardData = Singleton< CardDataBase >.Instance.GetCardForID( data[ "AwardValue" ].ToString() );
			tContain[ 0 ] = tCardData == null ? "" : tCardData.CardName;
			
			if( m_cardObj )
			{
				m_cardObj.gameObject.SetActive( true );
			}
			else
			{
				m_cardObj = CardObject.Create( CardObject.Type.Head, m_tranCardRuneParent );
				m_cardObj.independentPanel = false;
			}
			
			m_cardObj.Init( tCardData, 0 );
			m_strAward.stringID = "activity4";
			m_strAward.Format( tContain );
		}
		else if( tType == "5" )
		{
			// Rune awards follow the card path but use a rune head and the rune name.
			m_objNormalFrame.SetActive( false );
			RuneData tRuneData = Singleton< RuneDataBase >.Instance.GetRuneForID( data[ "AwardValue" ].ToString() );
			tContain[ 0 ] = tRuneData == null ? "" : tRuneData.RuneName;
			
			if( m_runeObj )
			{
				m_runeObj.gameObject.SetActive( true );
			}
			else
			{
				m_runeObj = RuneObject.Create( RuneObject.Type.Head, m_tranCardRuneParent );
				m_runeObj.independentPanel = false;
			}
			
			m_runeObj.Init( tRuneData );
			
			m_strAward.stringID = "activity5";
			m_strAward.Format( tContain );
		}
		else if( tType == "7" )
		{
			m_objNormalFrame.SetActive( false );
			CardData card = Singleton<CardDataBase>.Instance.GetCardForID( data["AwardValue"].ToString() );
			tContain[ 0 ] = card == null ? "":card.CardName;
			
			if( m_cardObj )
			{
				m_cardObj.gameObject.SetActive( true );
			}
			else
			{
				m_cardObj = CardObject.Create( CardObject.Type.Head, m_tranCardRuneParent );
				m_cardObj.independentPanel = false;
			}
			
			m_cardObj.Init( card, 0 );
			// Type 7 reuses the card head but marks it as a fragment; when "AwardAmount" is
			// missing, the amount defaults to "1".
			m_cardObj.isFragment = true;
			m_strAward.stringID = "activity7";

			if( data.Contains( "AwardAmount" ) )
			{
				tContain[ 1 ] = data[ "AwardAmount" ].ToString();
			}
			else
			{
				tContain[ 1 ] = "1";
			}

			m_strAward.Format( tContain );
		}
		else if( tType == "10" )
		{
			// "AwardAmount" is required here; an unknown prop id shows no image and an empty
			// name.
			PropData tProp = Singleton< PropDataBase >.Instance.GetPropDataForID( data[ "AwardValue" ].ToString() );
			if( tProp != null )
			{
				Common.LoadPropImg( tProp.PropId, m_texItem );
				m_texItem.gameObject.SetActive( true );
			}
			tContain[ 0 ] = tProp == null ? "" : tProp.Name;
			tContain[ 1 ] = data[ "AwardAmount" ].ToString();
			
			m_strAward.stringID = "activity10";
			m_strAward.Format( tContain );
		}
		else if( tType == "88" )
		{
			// Type 88 is shown as a prop: its name and amount.
			Common.LoadPropImg( "00", m_texItem );
			m_texItem.gameObject.SetActive( true );
			// The name comes from the localized UI string "Award_88" rather than a prop record,
			// and the text reuses the "activity10" format.
			tContain[ 0 ] = LanguageSystem.Instance.IDTable.GetUIString( "Award_88" );
			tContain[ 1 ] = data[ "AwardAmount" ].ToString();
			
			m_strAward.stringID = "activity10";
			m_strAward.Format( tContain );
		}
		
		// Every type, including unrecognized ones, needs "LoginTimes", which fills the date
		// label's single argument.
		string[] tDateContain = new string[ 1 ];
		tDateContain[ 0 ] = data[ "LoginTimes" ].ToString();
		m_strDate.Format( tDateContain );
	}
	
	/// <summary>
	/// Click handler: the window is awaited so the type 7 window can be marked as a fragment once
	/// it exists. Other types open nothing.
	/// </summary>
	private async void OnClickImg()
	{
		switch( m_JsData[ "AwardType" ].ToString() )
		{
		case "4":
			await CardRuneDetailsWindow.ShowBaseCard( Singleton<CardDataBase>.Instance.GetCardForID( m_JsData[ "AwardValue" ].ToString() ) );
			break;
		case "5":
			await CardRuneDetailsWindow.ShowBaseRune( Singleton<RuneDataBase>.Instance.GetRuneForID( m_JsData[ "AwardValue" ].ToString() ) );
			break;
		case "7":
			CardData card = Singleton<CardDataBase>.Instance.GetCardForID( m_JsData[ "AwardValue" ].ToString() );

			// Type 7 needs the card's id to open the window, so it returns on an unknown id; types
			// 4 and 5 pass the lookup result straight through.
			if( card == null ){ return; }

			CardRuneDetailsWindow cardData=await CardRuneDetailsWindow.ShowBaseCard( card.CardId, 0);

			cardData.isFragment = true;
			break;
		default:
			break;
		}
	}	
}
