/*
 * Requests the sign-in award list and rebuilds the award grid with one AwardInfo row per entry. It
 * then shows the last entry's award in the card panel and opens the sign-in award message box with
 * the full list. Init must supply the tab controller first, because a failed request closes the
 * window through it.
 */
using UnityEngine;
using LitJson;
using System;

public class SignAwardInterface : MonoBehaviour
{
	public CardAward m_cardAward;													
	public GameObject m_objAwardInfoPrefab;										
	public UIGrid m_objGrid;														
	private GameObject[] m_objAwardsInfo;											
	private GameObject m_tabController;							

	public void Init( GameObject controller )
	{
		m_tabController = controller;
	}

	public void Enter()
    {
		UISystem.Instance.StartLoading( m_tabController );

		WWWForm tForm = new WWWForm();
		
		GameServer.Instance.Request( "activity.php?do=SigninAwardinfo",
									 tForm,
									 new Action<GameServer.Response>( OnAckGetSignAward ) );
    }

	private void OnAckGetSignAward( GameServer.Response res )
	{
		UISystem.Instance.OnLoadOK( m_tabController );

		if( !res.Success )
		{
			UISystem.Instance.Backward( m_tabController );
			return;
		}

		int tContainCount;

		// Rows from an earlier Enter are destroyed and detached before the new list is built; on
		// the first call the array is still null.
		if( m_objAwardsInfo != null )
		{
			int tCount = m_objAwardsInfo.Length;

			while( --tCount > -1 )
			{
				Destroy( m_objAwardsInfo[ tCount ].gameObject );
			}
			
			m_objGrid.transform.DetachChildren();
			m_objGrid.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
		}

		tContainCount = res.Data.Count;
		m_objAwardsInfo = new GameObject[ res.Data.Count ];
		
		for( int i = 0; i < tContainCount; i ++ )
		{
			m_objAwardsInfo[ i ] = Instantiate( m_objAwardInfoPrefab );
			// "LoginTimes" must parse as an integer and is padded to three digits, e.g. 7 becomes
			// "007", so names sort by login count.
			m_objAwardsInfo[ i ].name = int.Parse( res.Data[ i ] [ "LoginTimes" ].ToString() ).ToString( "000" );
			m_objAwardsInfo[ i ].transform.parent = m_objGrid.transform;
			m_objAwardsInfo[ i ].transform.localPosition = new Vector3( 0, 0, -1 );
			m_objAwardsInfo[ i ].transform.localScale = Vector3.one;
			m_objAwardsInfo[ i ].GetComponent<AwardInfo>().Init( res.Data[ i ], i );
		}
		
		m_objGrid.Reposition();

		m_cardAward.gameObject.SetActive( true );
		// Needs at least one entry: the card panel shows the "AwardValue" of the last one.
		m_cardAward.Init( res.Data[ tContainCount - 1 ][ "AwardValue" ].ToString() );

		//服务器要求客户端用户签到后，自动弹出领奖对话框
		UISystem.Instance.CreateMessageBox( "GUI/CommonWindows/UserSignAwardBox/UserSignAwardBoxPrefab",
			( UIMessageBox layer ) => {layer.GetComponent<UserSignAwardBox>().Init( res.Data, "Activity" );} );
	}
}
