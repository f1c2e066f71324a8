/*
 * Shows a large material card for one owned piece of equipment: tier label, picture, HP bonus,
 * name colour, tier icon and frame, looked up by id from UserData. Clicking the card reports its
 * id upward as "OnRemoveCard", then detaches and destroys the card.
 */
using UnityEngine;

//材料大头像
public class EquipMaterial : MonoBehaviour 
{
	public UISprite m_sprFrame;
	
	public UISprite m_sprLevel;
	
	public UILabel m_labelName;
	public UILabel m_labelLevel;
	
	public UILabel m_labelHp;
	
	public UITexture m_texIcon;
	
	private string m_strID; 
	
	string title_level_1 = "[f39760]";
	string title_level_2 = "[ffffff]";
	string title_level_3 = "[ffcb4d]";
	
	//hp分解颜色
	string countHP = "[5BFC5F]";
	
	//技能分解颜色
	string skill_level_1 = "[ffffff]";//白
	
	/// <summary>
	/// Removes any UIPanel on this object, so the card is not drawn as a panel of its own.
	/// </summary>
	void Awake()
	{
		UIPanel panel = transform.GetComponent<UIPanel>();
		if( panel != null )
		{
			Destroy(panel);
		}
	}
	
	/// <summary>
	/// The JSON value's string form is used as the equipment id.
	/// </summary>
	public void Init( LitJson.JsonData id )
	{
		SetCard( id.ToString() );
	}

	public void SetCard(string id)
	{
		UserEquipInfo userEquip = UserData.Instance.Equips.GetUserEquipInfo(id);

		// An unknown id leaves the card and m_strID unchanged.
		if(userEquip !=null)
		{
			m_strID = id;
			
			if(userEquip.Level == 1)
			{
				m_labelLevel.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_yijie");
			}
			else if(userEquip.Level == 2)
			{
				m_labelLevel.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_erjie");
			}
			else if(userEquip.Level == 3)
			{
				m_labelLevel.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_sanjie");
			}
			
			ResourceSystem.LoadAsync("Imgs/Equips/Equip_" + userEquip.EquipId, delegate (Object asset) {
				m_texIcon.mainTexture = asset as Texture;
			});
			
			// A ForgeProcess of "0" uses the white tag. Any other value uses the countHP tag.
			if(userEquip.ForgeProcess == "0")
			{
				m_labelHp.text = skill_level_1+"+"+userEquip.ForgeProcess;
			}
			else
			{
				m_labelHp.text = countHP+"+"+userEquip.ForgeProcess;
			}
	
			
			int level = userEquip.Level;
			switch(level)
			{
			case 1:
				m_labelName.text = title_level_1+userEquip.Name;
				m_sprLevel.spriteName = "wuqi1_icon";
				m_sprFrame.spriteName = "daojukuang1";
				break;
			case 2:
				m_labelName.text = title_level_2+userEquip.Name;
				m_sprLevel.spriteName = "wuqi2_icon";
				m_sprFrame.spriteName = "daojukuang2";
				break;
			case 3:
				m_labelName.text = title_level_3+userEquip.Name;
				m_sprLevel.spriteName = "wuqi3_icon";
				m_sprFrame.spriteName = "daojukuang3";
				break;
			}
		}
	}

	void OnClick()
	{
		// RequireReceiver makes Unity log an error if no parent handles OnRemoveCard. m_strID is
		// still null if SetCard never found the equipment.
		gameObject.SendMessageUpwards("OnRemoveCard", m_strID, SendMessageOptions.RequireReceiver);
		// remove from parent
		transform.parent = null;

		// detroy self
		Destroy(gameObject);
	}
}
