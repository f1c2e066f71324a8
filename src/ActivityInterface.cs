/*
 * Fetches the activity list from the server and fills a scrolling grid with one banner row per
 * entry, downloading any banner image that is not already cached. Init must supply the tab
 * controller before Enter, because the loading indicator is started and stopped on that object.
 * Enter sends the request, and OnGetActivity passes successful data to InitData. InitData rebuilds
 * the grid and keys each row by its picture name in m_objActivity, so OnAckGetPic can find the row
 * a finished download belongs to and fill it in.
 */
using UnityEngine;
using System;
using LitJson;
using System.Collections.Generic;

public class ActivityInterface : MonoBehaviour
{
	public UIGrid m_objUIGrid;											
	public GameObject m_objActivityPrefab;							
	public UIWidget m_strechContainer;									
	public float y = 5f;													
	private string m_strLaction = "/public/images/activity/";					
	/// <summary>
	/// Maps a picture file name to the row showing it; rebuilt on every InitData and read by
	/// OnAckGetPic.
	/// </summary>
	public Dictionary<string, GameObject> m_objActivity;				
	/// <summary>
	/// Starts at the entry count and is decremented for each row that needs no download.
	/// </summary>
	private int m_n32Cnt;													
	private DateTime m_serverT;												
	private GameObject m_tabController;							
	private int m_nWidthRecord;

	public void Init( GameObject controller )
	{
		m_tabController = controller;
	}

	public void Enter()
    {
		UISystem.Instance.StartLoading( m_tabController );
		GameServer.Instance.Request( "activity.php?do=ActivityInfo",
									 null,
									 new Action<GameServer.Response>( OnGetActivity ) );
    }

	private void OnGetActivity( GameServer.Response ret )
	{
		UISystem.Instance.OnLoadOK( m_tabController );
		
		// On failure the loading indicator is already stopped and the grid keeps its previous
		// rows.
		if( !ret.Success ) return;

		InitData( ret.Data );
	}
	
	public void InitData( JsonData res )
	{
		// Destroy only takes effect at the end of the frame, so DetachChildren is also needed to
		// bring childCount to zero at once.
		int tCount = m_objUIGrid.transform.childCount;

		while( --tCount > -1 )
		{
			Destroy( m_objUIGrid.transform.GetChild( tCount ).gameObject );
		}
		
		m_objUIGrid.transform.DetachChildren();
		m_objUIGrid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
		
		m_objActivity = new Dictionary<string, GameObject>();
		m_n32Cnt = res.Count;

		for( int i = 0; i < res.Count; i ++ )
		{
			GameObject tActivity = Instantiate( m_objActivityPrefab );
			ActivityPrefab tPrefab = tActivity.GetComponent< ActivityPrefab >();

			// Zero-padded names keep response order in name order, e.g. entry 7 becomes "0007",
			// which sorts after "0006" and before "0010".
			tActivity.name = i.ToString( "0000" );

			if( res[ i ].Contains( "Url" ) )
			{
				tPrefab.SetUrl( res[ i ] [ "Url" ].ToString() );
			}
			else
			{
				tPrefab.SetUrl( null );
			}

			if( res[ i ].Contains( "Pic" ) )
			{
				// A cached texture is shown at once with the button enabled. Otherwise the row has
				// no banner, its button is disabled, and the image is requested from the activity
				// image path plus the picture name.
				if( UserData.Instance.m_objTextureData.ContainsKey( res[ i ] [ "Pic" ].ToString() ) )
				{
					m_n32Cnt --;
					tPrefab.Init( UserData.Instance.m_objTextureData[ res[ i ] [ "Pic" ].ToString() ], m_strechContainer );
					tPrefab.SetButton( true );
				}
				else
				{
					tPrefab.Init( null, m_strechContainer );
					WebRequest.GetUrl( m_strLaction + res[ i ] [ "Pic" ].ToString(), OnAckGetPic );
					tPrefab.SetButton( false );
				}

				// Only the first entry with a given picture name is kept; a later duplicate is
				// destroyed and skipped before it is parented, so it never reaches the grid.
				if( !m_objActivity.ContainsKey( res[ i ] [ "Pic" ].ToString() ) )
				{
					m_objActivity.Add( res[ i ] [ "Pic" ].ToString(), tActivity );
				}
				else
				{
					Destroy( tActivity );
					continue;
				}
			}
			else
			{
				m_n32Cnt --;
				tPrefab.Init( null, m_strechContainer );
				tPrefab.SetButton( true );
			}

			
			tActivity.transform.parent = m_objUIGrid.transform;
			tActivity.transform.localPosition = new Vector3( 0, 0, -1 );
			tActivity.transform.localScale = Vector3.one;
		}

		// Waits one tick so the new rows are in place; cell height is the first row's Height plus
		// the spacing y, e.g. 120 + 5 = 125.
		GameClient.Instance.NextTick( ()=>
		{
			if( m_objUIGrid.transform.childCount > 0 )
			{
				m_objUIGrid.cellHeight = m_objUIGrid.GetComponentInChildren< ActivityPrefab >().Height + y;
			}
			
			m_objUIGrid.Reposition();
		});
	}

	private void OnAckGetPic( UnityEngine.Networking.UnityWebRequest www )
	{
		if( !string.IsNullOrEmpty( www.error ) )
		{
			DebugLog.Log( www.error );
			return;
		}
		
		Texture2D tTexture = ( www.downloadHandler as UnityEngine.Networking.DownloadHandlerTexture ).texture;

		if( tTexture != null )
		{
			// The key is the last URL segment split on either slash, e.g. ".../activity/a.png"
			// gives "a.png", which matches the "Pic" key used in InitData.
			string[] tContainFit=www.url.Split('/','\\');
			string tURL = tContainFit[ tContainFit.Length - 1 ];
			UserData.Instance.AddTexture( tURL, tTexture );
			
			// m_objActivity is null only until InitData has run once.
			if( m_objActivity != null )
			{
				if( m_objActivity.ContainsKey( tURL ) )
				{
					ActivityPrefab tPrefab = m_objActivity[ tURL ].GetComponent<ActivityPrefab>();
					tPrefab.Init( tTexture, m_strechContainer );
					tPrefab.SetButton( true );
				}
			}
			else
			{
				DebugLog.Log( "activity interface is destroy" );
			}
		}
	}
}
