/*
 * Toggle button for one equipment type filter. It starts selected, and each click flips its state
 * and broadcasts SelectTypeNameCkick with the type's CardId plus "1" when turned on or "2" when
 * turned off.
 */
using UnityEngine;

public class SelectTypeName : MonoBehaviour {

	public UILabel m_texName;
	public UISprite m_sprbg;
	public UISprite m_sprdisable;
	public UISprite m_sprselect;

	public EquipData data;
	/// <summary>
	/// Starts true, so the first click turns the filter off and sends "2".
	/// </summary>
	private bool Select = true;
	public void Init(EquipData _data)
	{
		data = _data;
		m_texName.text = data.Name;
		Select = true;
		m_sprdisable.gameObject.SetActive(false);
		m_sprselect.gameObject.SetActive(true);
	}
	
	public void OnSelectEquip(){
		m_sprdisable.gameObject.SetActive(false);
		m_sprselect.gameObject.SetActive(true);
		Select = true;
	}
	
	public void UnSelectEquip(){
		m_sprdisable.gameObject.SetActive(true);
		m_sprselect.gameObject.SetActive(false);
		Select = false;
	}

	private void OnBtnClick(){
		string[] param = new string[2];
		param[0] = data.CardId;
		if(Select){
			UnSelectEquip();
			param[1] = "2";
		}else{
			OnSelectEquip();
			param[1] = "1";
		}
		UISystem.Instance.BroadcastMessage("SelectTypeNameCkick",param);
	}
}
