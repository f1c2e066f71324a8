/*
 * Runs a tabbed announcement window that switches between the activity, sign-in award and
 * update-log panels. _Enter gives each panel this object as its controller for loading indicators
 * and closing. Init opens the requested tab, and every tab click goes through SwitchTab. SwitchTab
 * restyles the buttons and hides the previous panel, and only then is the new panel shown and
 * entered.
 */
using UnityEngine;
using LitJson;

public class AnnouncementInterface : MonoBehaviour
{
	/// <summary>
	/// Values other than None index m_tabBtns, so the array must be ordered Activity, SignAward,
	/// Update.
	/// </summary>
	public enum TabType { None = -1, Activity, SignAward, Update }

	public UISprite[] m_tabBtns;                    
	public SignAwardInterface m_signAward;        
	public ActivityInterface m_activity;				
	public UpdateInterface m_update;						
	private GameObject m_objCurInterface;				
	private TabType m_curType = TabType.None;  

	public void _Enter()
	{
		m_signAward.Init( gameObject );
		m_activity.Init( gameObject );
		m_update.Init(gameObject);
    }

	public void Init( TabType type )
	{
		switch( type )
		{
		case TabType.SignAward:
			OnClickSignAward();
			break;
		case TabType.Activity:
			OnClickActivity();
			break;
		case TabType.Update:
			OnClickUpdateLog();
			break;
		// None, or any other value, closes the window.
		default:
			UISystem.Instance.Backward( gameObject );
			break;
		}
	}
	
	private bool SwitchTab( TabType type )
	{
		// Re-clicking the current tab, or a tab whose button is hidden, does nothing, so the
		// caller does not enter the panel again.
		if( m_curType == type || !m_tabBtns[ ( int ) type ].gameObject.activeInHierarchy )
		{
			return false;
		}
		
		// None means no panel has been shown yet, so there is nothing to hide.
		if( m_curType != TabType.None )
		{
			m_tabBtns[ ( int ) m_curType ].spriteName = "dayeqian_weixuanzhong";
			m_tabBtns[ ( int ) m_curType ].depth = 1;
			m_objCurInterface.SetActive( false );
		}
		
		m_tabBtns[ ( int ) ( m_curType = type ) ].spriteName = "dayeqian_xuanzhong";
		m_tabBtns[ ( int ) m_curType ].depth = 3;
		return true;
	}
	
	private void OnClickSignAward()
	{
		if( !SwitchTab( TabType.SignAward ) ) return;
		
		( m_objCurInterface = m_signAward.gameObject ).SetActive( true );
		m_signAward.Enter();
	}
	
	private void OnClickActivity()
	{
		if( !SwitchTab( TabType.Activity ) ) return;
		
		( m_objCurInterface = m_activity.gameObject ).SetActive( true );
		m_activity.Enter();
	}

	private void OnClickUpdateLog()
	{
		if( !SwitchTab( TabType.Update ) ) return;
		
		( m_objCurInterface = m_update.gameObject ).SetActive( true );
		m_update.Enter();
	}
}
