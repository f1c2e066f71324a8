/*
 * One selectable equipment cell. Init draws the rarity frame, forge bonus, picture and the markers
 * for a SelectEquip.SelectType, and the select methods toggle highlight sprites. Clicking an
 * unselected cell highlights it and broadcasts OnSelectEquipItemCkick through UISystem, passing
 * the cell itself. isSelect blocks further clicks until UnSelectEquip clears it, and multSelect
 * keeps the frame lit in roulian mode.
 */
using UnityEngine;

public class SelectEquipItem : MonoBehaviour {
    
	public UISprite m_sprFrame;
	public UISprite m_sprLevel;
	public UITexture m_sprDraft;
	public UITexture m_texPicture;
	public UITexture m_texGou;
	public UITexture m_texLock;
	public UITexture m_texTip;
	public GameObject m_texYizb;
    public UILabel m_labelHPValue;
    public UISprite m_sprframeDark;
    public UISprite m_sprframeLight;
    public UISprite m_sprborderLight;
    public UserEquipInfo data;

	/// <summary>
	/// The mode is set by Init. Select, unselect and click only act for the four modes handled
	/// below.
	/// </summary>
	private SelectEquip.SelectType selectType = SelectEquip.SelectType.putong;
	private bool isSelect = false;
	private bool multSelect = false;
    public void Init(SelectEquip.SelectType _sType, UserEquipInfo _userEquip){
		// Selection state is reset and every overlay hidden, so a reused cell starts unselected.
		isSelect = false;
		multSelect = false;
		selectType = _sType;
		data = _userEquip;
        
        m_sprframeLight.gameObject.SetActive(false);
        m_sprborderLight.gameObject.SetActive(false);
        m_sprDraft.gameObject.SetActive(false);
        m_texGou.gameObject.SetActive(false);
        m_texLock.gameObject.SetActive(false);
        m_texTip.gameObject.SetActive(false);
        m_labelHPValue.text = "+"+_userEquip.ForgeProcess;

       
		// Levels 1 to 3 pick matching icon and frame sprites. Any other level keeps the sprite
		// names already on the cell.
		if(_userEquip.Level ==1){
			m_sprLevel.spriteName = "wuqi1_icon";
			m_sprFrame.spriteName = "daojukuang1";
		}else if(_userEquip.Level ==2){
			m_sprLevel.spriteName = "wuqi2_icon";
			m_sprFrame.spriteName = "daojukuang2";
		}else if(_userEquip.Level ==3){
			m_sprLevel.spriteName = "wuqi3_icon";
			m_sprFrame.spriteName = "daojukuang3";
		}
        ResourceSystem.LoadAsync("Imgs/Equips/Equip_"+_userEquip.EquipId,delegate(UnityEngine.Object asset) {
           m_texPicture.mainTexture = asset as Texture;
        });
		
		// The lock overlay is used only in roulian mode, where it follows the equipment's Lock
		// flag. The shortage tip is used only in zhuzao mode, shown when OriginData "Enought" is
		// "0".
		if(_sType != SelectEquip.SelectType.putong && selectType != SelectEquip.SelectType.duanzao){
			if(_sType == SelectEquip.SelectType.roulian){
				m_texLock.gameObject.SetActive(_userEquip.Lock);
			}else if(_sType == SelectEquip.SelectType.zhuzao){
				if( _userEquip.OriginData["Enought"].ToString() == "0"){
					m_texTip.gameObject.SetActive(true);
				}else{
					m_texTip.gameObject.SetActive(false);
				}
			}
		}
		if(_sType == SelectEquip.SelectType.putong || _sType == SelectEquip.SelectType.duanzao){
			bool yizb = false;
			// Requires a SelectEquip component exactly five parents up. If any entry in its
			// userEquip list has the same UserCardId, the m_texYizb marker is shown.
			SelectEquip se = transform.parent.parent.parent.parent.parent.gameObject.GetComponent<SelectEquip>();
			for(int i = 0;i<se.userEquip.Count;i++){
				if(se.userEquip[i].UserCardId == _userEquip.UserCardId){
					yizb = true;break;
				}
			}
			m_texYizb.gameObject.SetActive(yizb);
		}
	}

    public void OnSelectEquip(){
		if(selectType == SelectEquip.SelectType.putong){
			m_sprframeLight.gameObject.SetActive(true);
			m_sprborderLight.gameObject.SetActive(true);
			isSelect = true;
		}else if(selectType == SelectEquip.SelectType.duanzao){
			m_sprframeLight.gameObject.SetActive(true);
			m_sprborderLight.gameObject.SetActive(true);
			isSelect = true;
		}else if(selectType == SelectEquip.SelectType.roulian){
			m_sprframeLight.gameObject.SetActive(true);
			m_sprborderLight.gameObject.SetActive(true);
			isSelect = true;
		}else if(selectType == SelectEquip.SelectType.zhuzao){
			m_sprframeLight.gameObject.SetActive(true);
			m_sprborderLight.gameObject.SetActive(true);
			isSelect = true;
		}
	}

	public void UnSelectEquip(){
		if(selectType == SelectEquip.SelectType.putong){
			m_sprframeLight.gameObject.SetActive(false);
			m_sprborderLight.gameObject.SetActive(false);
			isSelect = false;
		}else if(selectType == SelectEquip.SelectType.duanzao){
			m_sprframeLight.gameObject.SetActive(false);
			m_sprborderLight.gameObject.SetActive(false);
			isSelect = false;
		}else if(selectType == SelectEquip.SelectType.roulian){
			// In roulian mode, a cell ticked through MultSelect keeps its frame highlight when
			// unselected, and only the border goes off.
			if(!multSelect){
				m_sprframeLight.gameObject.SetActive(false);
			}
			m_sprborderLight.gameObject.SetActive(false);
			isSelect = false;
		}else if(selectType == SelectEquip.SelectType.zhuzao){
			m_sprframeLight.gameObject.SetActive(false);
			m_sprborderLight.gameObject.SetActive(false);
			isSelect = false;
		}
	}

	/// <summary>
	/// Ticks the cell and lights the frame. MultUnSelect removes only the tick, and the frame stays
	/// lit until UnSelectEquip runs without multSelect.
	/// </summary>
	public void MultSelect(){
		multSelect = true;
		m_texGou.gameObject.SetActive(true);
		m_sprframeLight.gameObject.SetActive(true);
	}

	public void MultUnSelect()
	{
		multSelect = false;
		m_texGou.gameObject.SetActive(false);
	}

	public void Lock(){
		m_texLock.gameObject.SetActive(true);
	}

	public void unLock(){
		m_texLock.gameObject.SetActive(false);
	}

	public void OnclickEquip(){
		if(selectType == SelectEquip.SelectType.putong){
			// Clicking a cell that is already selected does nothing, so the broadcast fires once
			// per selection.
			if(isSelect)return;
			OnSelectEquip();
			UISystem.Instance.BroadcastMessage("OnSelectEquipItemCkick",this);
		}else if(selectType == SelectEquip.SelectType.duanzao){
			if(isSelect)return;
			OnSelectEquip();
			UISystem.Instance.BroadcastMessage("OnSelectEquipItemCkick",this);
		}else if(selectType == SelectEquip.SelectType.roulian){
			if(isSelect)return;
			OnSelectEquip();
			UISystem.Instance.BroadcastMessage("OnSelectEquipItemCkick",this);
		}else if(selectType == SelectEquip.SelectType.zhuzao){
			if(isSelect)return;
			OnSelectEquip();
			UISystem.Instance.BroadcastMessage("OnSelectEquipItemCkick",this);
		}
	}

    void Start () {
	
	}
	
	void Update () {
	
	}
}
