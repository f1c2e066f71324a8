/*
 * Handles one selectable floor cell in a floor list. The two Init overloads fill the cell either
 * from the Content text of a JSON entry or from the fixed condition label, and both share inner
 * for the finish mark and the grayed look. A click reports the floor to the callback and leaves
 * this cell as the only one showing its selection mark, by broadcasting Cancel to its siblings
 * first.
 */
using UnityEngine;
using LitJson;
using DG.Tweening;

public class Floors : MonoBehaviour {
	public delegate void Select(int layer);
	public StringIDLabel m_IDlabelCondition;
	public UILabel m_labelCondition;
	public StringIDLabel m_IDlabelFloor;
	public UISprite m_sprite0;
	public UISprite m_sprite1;
	public UITexture m_texFinish;
	public UISprite m_spriteExtra;
	public GameObject m_spriteSelect;
	private int m_n32Index;
	private bool m_first = true;
	private Select m_select;
	private int configMaxLayer = 121;

	public void Init(JsonData d,int i,bool flag,Select callback,int maxLayer,int _configMaxLayer){
		// Stored one above the passed value, e.g. 120 becomes 121, and inner compares maxLayer
		// against it.
		configMaxLayer = _configMaxLayer+1;
		m_select = callback;
		m_n32Index = i;
		m_IDlabelCondition.gameObject.SetActive (false);
		m_labelCondition.gameObject.SetActive (true);
		m_labelCondition.text = d ["Content"].ToString ();
		m_spriteSelect.gameObject.SetActive (false);
		inner (i,flag, maxLayer);
	}
	public void Init(int i,bool flag,Select callback,int maxLayer,int _configMaxLayer){
		configMaxLayer = _configMaxLayer+1;
		m_select = callback;
		m_n32Index = i;
		m_IDlabelCondition.gameObject.SetActive (true);
		m_labelCondition.gameObject.SetActive (false);
		m_spriteSelect.gameObject.SetActive (false);
		inner (i,flag, maxLayer);
	}

	private void inner(int i,bool flag, int maxLayer){
		m_IDlabelFloor.Format (i.ToString());
		if (flag) {
			m_texFinish.gameObject.SetActive (true);
			m_spriteExtra.gameObject.SetActive (false);
		} else {
			m_texFinish.gameObject.SetActive (false);
			m_spriteExtra.gameObject.SetActive (true);
		}
		Common.setGrayColor (m_sprite0.gameObject,false);
		Common.setGrayColor (m_sprite1.gameObject,false);
		// The floor right after maxLayer is grayed and loses its finish mark; it is also
		// preselected, but only on this component's first such setup. With maxLayer 40 that is
		// floor 41. When maxLayer equals configMaxLayer, no cell is marked.
		if (maxLayer != configMaxLayer) {
			if(m_n32Index == maxLayer+1){
				if(m_first){
					m_first = false;
					m_spriteSelect.gameObject.SetActive (true);
				}
				m_texFinish.gameObject.SetActive (false);
				Common.setGrayColor (m_sprite0.gameObject, true);
				Common.setGrayColor (m_sprite1.gameObject, true);
			}
		}
	}
	
	private void OnClickFloor(){//设置当前选择层
		m_select.Invoke (m_n32Index);
		// Cancel reaches the parent and every child, this cell included, so the mark must be shown
		// after the broadcast.
		gameObject.transform.parent.BroadcastMessage ("Cancel",SendMessageOptions.DontRequireReceiver);
		m_spriteSelect.gameObject.SetActive (true);
	}

	public void Setlayer(){
		gameObject.transform.parent.BroadcastMessage ("Cancel",SendMessageOptions.DontRequireReceiver);
		m_spriteSelect.gameObject.SetActive (true);
	}
	private void Cancel(){
		m_spriteSelect.gameObject.SetActive (false);
	}
}
