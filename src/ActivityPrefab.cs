/*
 * Represents one banner row, holding its banner texture, click target and link URL; the height it
 * reports depends on whether the sprite is active, and a click opens the URL in a browser when one
 * is set.
 */
using UnityEngine;


public class ActivityPrefab : MonoBehaviour
{
	public UITexture m_objUITexture;										
	public GameObject m_objButton;											
	public UISprite m_objUISprite;										
	public UITexture m_objBanner;											
	private string m_strUrl = "";											
	
	public float Height
	{
		get
		{
			// When the sprite is hidden, the texture's vertical scale serves as the row height.
			if( !m_objUISprite.gameObject.activeSelf )
			{
				return m_objUITexture.transform.localScale.y;
			}

			return m_objUISprite.transform.localScale.y;
		}
	}
	
	public void Init( Texture2D tex, UIWidget strechContainer )
	{
		if( tex != null )
		{
			m_objBanner.mainTexture = tex;
		}
		
		m_objUITexture.GetComponent<UIStretch>().widgetContainer = strechContainer;
	}
	
	public void SetUrl( string url )
	{
		// The row works on its own copy of the banner material rather than the shared one.
		Material tMaterial = Instantiate( m_objBanner.material );
		m_objBanner.material = tMaterial;
		
		// A null url keeps the earlier value, which starts empty, so a click then does nothing.
		if( url != null )
		{
			m_strUrl = url;
		}
	}
	
	public void SetButton( bool flag )
	{
		m_objUITexture.GetComponent<UIButtonMessage>().enabled = flag;
	}
	
	private void OnClickDetail()
	{
		if( string.IsNullOrEmpty( m_strUrl ) )
		{
			return;
		}
		
		WebPlugin.OpenWebBrowser( m_strUrl );
	}
}
