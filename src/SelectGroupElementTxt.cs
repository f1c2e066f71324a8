/*
 * A text child of a SelectGroupElement that forwards input to that element. A click sends the
 * element's ID upward only when the grandparent UICenterOnChild has the element centred. A press
 * enables self reset on the element's SelectGroup. Awake requires the element on the direct
 * parent.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent( typeof( StringIDLabel ) )]
public class SelectGroupElementTxt : MonoBehaviour
{
	private StringIDLabel m_uilabTxt;

	private SelectGroupElement m_SelectGroupElement;

    private int m_n32ID;

	public int ID { get { return m_n32ID; } }
	public SelectGroup m_SelectGroup = null;

    void Awake()
    {
        m_SelectGroupElement = transform.parent.GetComponent<SelectGroupElement>();
		m_uilabTxt = gameObject.GetComponent<StringIDLabel>();
    }

    void OnClick()
    {
        UICenterOnChild coc = transform.parent.parent.GetComponent<UICenterOnChild>();

        if( null != coc && coc.centeredObject == transform.parent.gameObject )
        {
            SendMessageUpwards( "OnSelectGroupClickElement", m_SelectGroupElement.ID );
        }
    }

    void OnPress( bool pressed )
    {
        if( pressed )
        {
            m_SelectGroupElement.m_SelectGroup.EnableSelfReset();
        }
    }
}
