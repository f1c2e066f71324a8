/*
 * One item in a vertical scrolling select list, restyled by its distance from a centre line. Init
 * turns three world Y values (center, edge, prepare) into distance bands. Update recomputes alpha,
 * background scale, item scale and the selected-background crossfade only when the item's Y has
 * changed. A click reports the item's ID upward only when the parent UICenterOnChild has this item
 * centred. A press asks the owning SelectGroup to enable self reset.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent( typeof( StringIDLabel ) )]
public class SelectGroupElement : MonoBehaviour
{
	private StringIDLabel m_uilabTxt;
    private int m_n32ID;

	public int 			ID				{ get { return m_n32ID; } }
	public SelectGroup	m_SelectGroup	= null;

	public bool ShowLabel
	{
		get { return m_uilabTxt.gameObject.activeSelf; }
		set { m_uilabTxt.gameObject.SetActive( value ); }
	}

    /*
     +
     +    A
     +    |
     +    V prepare
     +    
     +   ------- ^ background flex
     +    
     +   ------- v center
     + 
     +           ^ background flex
     +   -------
     +
     +    ^
     +    | shade
     +    V edge
     + 
     */
    public UISprite m_sprSelBG;
    public UISprite m_sprUnSelBG;
    public Transform m_transBG;
    public AnimationCurve m_shadeCurve;

    private float m_fCenterY;
    private float m_fPreparePos;
    private float m_fShadeLength;
    private float m_fBGFlexLength;
    private float m_fPrepareLength;

    private float m_fPosYRecord;
    private UIPanel m_panel;

    /// <summary>
    /// The background shrinks only in width, to 80%, when the item is far from the centre.
    /// </summary>
    private Vector3 m_vecBGSmallest = new Vector3( 0.8f, 1.0f, 1.0f );
    /// <summary>
    /// The item grows to 120% in X and Y when it is exactly at the centre.
    /// </summary>
    private Vector3 m_vecSelect = new Vector3( 1.2f, 1.2f, 1.0f );


    void Awake()
    {
		m_uilabTxt = gameObject.GetComponentInChildren<StringIDLabel>();
        m_panel = GetComponent<UIPanel>();
    }

    public void Init( float center, float edge, float prepare )
    {
        m_fCenterY = center;
        m_fPreparePos = prepare;
        // Example: center 0, edge 300, prepare 100 gives shade length 300, prepare length 100 and
        // background flex length 200. Update divides by all three.
        m_fShadeLength = Mathf.Abs( edge - center );
        m_fPrepareLength = Mathf.Abs( prepare - center );
        m_fBGFlexLength = Mathf.Abs( edge - prepare );
    }

    public void SetTxt( int id, string txt, Color color )
    {
        m_n32ID = id;
        m_uilabTxt.stringID = txt;
        m_uilabTxt.color = color;
    }

    public void SetTxt( int id, string txt )
    {
        m_n32ID = id;
        m_uilabTxt.stringID = txt;
    }

	/// <summary>
	/// Unlike SetTxt, this clears the string ID and sets literal text, so the label shows the given
	/// name as is.
	/// </summary>
	public void SetNameTxt( int id, string txt, Color color )
	{
		m_n32ID = id;
		m_uilabTxt.stringID = "";
		m_uilabTxt.text = txt;
		m_uilabTxt.color = color;
	}

	public void SetNameTxt( int id, string txt)
	{
		ShowLabel = true;
		m_n32ID = id;
		m_uilabTxt.stringID = "";
		m_uilabTxt.text = txt;
	}

	void OnClickItem()
    {
        UICenterOnChild coc = transform.parent.GetComponent<UICenterOnChild>();

        // A click on an item that is not centred does nothing here.
        if( null != coc && coc.centeredObject == gameObject )
        {
            SendMessageUpwards( "OnSelectGroupClickElement", m_n32ID );
        }
    }


    void OnPress( bool pressed )
    {
        if( pressed )
        {
            m_SelectGroup.EnableSelfReset();
        }
    }

    void Update()
    {
        // If the item has not moved, the previous styling still holds.
        if( m_fPosYRecord == transform.position.y )
        {
            return;
        }

        m_fPosYRecord = transform.position.y;
        float distance = Mathf.Abs( m_fPosYRecord - m_fCenterY );

        // 1. 透明度
        float k = 1.0f - Mathf.Clamp01( distance / m_fShadeLength );
        // k falls from 1 at the centre to 0 at the edge distance; for example, a distance of 150
        // with a shade length of 300 gives k = 0.5, and the curve then maps k to alpha.
        m_panel.alpha = m_shadeCurve.Evaluate( k );

        // 2. BG大小
        k = 1.0f - Mathf.Clamp01( Mathf.Clamp( ( distance - m_fPrepareLength ), 0, float.MaxValue ) / m_fBGFlexLength );
        // Inside the prepare length the background stays at full size. Beyond it, the background
        // shrinks over the flex length: a distance of 200 with prepare 100 and flex 200 gives k =
        // 0.5, so scale x = 0.9.
        m_transBG.localScale = Vector3.Lerp( m_vecBGSmallest, Vector3.one, k );

        // 3. 放大缩小
        k = 1.0f - Mathf.Clamp01( distance / m_fPrepareLength );
        // k is 1 at the centre and 0 at the prepare distance or further. The same k drives both
        // the scale and the crossfade between the selected and unselected backgrounds below.
        transform.localScale = Vector3.Slerp( Vector3.one, m_vecSelect, k );

        // 4. 选中BG
        m_sprSelBG.alpha = k;
        m_sprUnSelBG.alpha = ( 1.0f - k );
    }
}
