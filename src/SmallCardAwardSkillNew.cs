/*
 * Works like the plain card award widget, but the contract frame image is fixed and the wash count
 * comes from m_superWashtime instead of an Init argument. Init records the card and contract skill
 * that OnClickCard later passes to the details window. InitRunes fills the same slots for a rune.
 * skillId and m_superWashtime must be assigned before Init or before the click for them to take
 * effect.
 */
using UnityEngine;
using LitJson;

public class SmallCardAwardSkillNew : MonoBehaviour {

	public GameObject m_objCardHead = null;													// 头像
	public GameObject m_objCardHeadMsg = null;												// 头像边框
	public UITexture m_uitexCardTex = null;													// 贴图
	
	public StarNumManager m_StarNumManager = null;
	
	public UITexture m_texChip=null;
	
	private string m_strID;																	//要显示的卡牌的编号
	
	public CardData mCardInfo = null;															// 卡牌信息
	
	public UITexture m_skillIcon = null;
	public UILabel m_skillName = null;	



	[HideInInspector]
	public string skillId="";
	[HideInInspector]
	public int m_superWashtime=0;
	
	public UITexture m_pobj_Frame_Contract;	//契约背景框
	string cndSkill;
	
	
	public void Init(string id,string _cndSkill=""){
		
		CardData cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(id);
		if (cardInfo == null) return;
		
		mCardInfo = cardInfo;

		cndSkill = "";
		// 默认的契约图片
		if(cardInfo.isContract){
			// Created once per widget, and always with the GaoJie image.
			if(m_pobj_Frame_Contract == null){
				m_pobj_Frame_Contract = new GameObject("m_pobj_Frame_Contract").AddComponent<UITexture>();
				ResourceSystem.LoadAsync("Imgs/Defaults/Contract_GaoJie",delegate(Object asset){
					m_pobj_Frame_Contract.mainTexture = asset as Texture;
				});
			}
			// The contract frame takes the standard frame's parent, scale and position, and the
			// standard frame is then hidden.
			Transform t = m_uitexCardTex.transform.parent.parent.Find("staticsprite_frame");
			m_pobj_Frame_Contract.transform.parent = t.parent;
			m_pobj_Frame_Contract.transform.localScale = t.localScale;
			m_pobj_Frame_Contract.transform.localPosition = t.localPosition;

			t.gameObject.SetActive(false);
			m_pobj_Frame_Contract.gameObject.SetActive(true);
			
			cndSkill = _cndSkill;
		}

		// Non-contract cards pass over the block above, so frame visibility is not changed for
		// them.
		m_StarNumManager.setStarNum(cardInfo.Star);
		m_StarNumManager.gameObject.SetActive(true);
		
		ResourceSystem.LoadAsync(Common.GetCardHeadPath(cardInfo.CardId),delegate(Object texture){
			m_uitexCardTex.mainTexture = texture as Texture;
			m_uitexCardTex.gameObject.SetActive(true);
			if(texture == null) DebugLog.LogWarning("lost res---: "+Common.GetCardHeadPath(cardInfo.CardId));
		});

		// An unknown skill id hides the skill icon and name; an empty id leaves them untouched.
		if(skillId.Length >0)
		{
			SkillData sd = Singleton<SkillDataBase>.Instance.GetSkillData(skillId);
			if(sd ==null)
			{
				m_skillIcon.gameObject.SetActive(false);
				m_skillName.gameObject.SetActive(false);
			}
			else
			{
				m_skillIcon.gameObject.SetActive(true);
				m_skillName.gameObject.SetActive(true);
				m_skillIcon.mainTexture = ResourceSystem.Load<Texture>("UIAtlas/CardRuneObject/icon_skill_"+sd.SkillCategory);
				m_skillName.text = sd.Name;
			}
		}
		// The chip stays hidden after Init until SetChip is called.
		if(m_texChip == null)
			return;
		
		m_texChip.gameObject.SetActive(false);
	}

	public void SetChip()
	{
		m_texChip.gameObject.SetActive(true);
	}
	
	public void InitRunes(string id){
		
		RuneData runeInfo = Singleton<RuneDataBase>.Instance.GetRuneForID(id);
		if (runeInfo == null) return;
		
		m_StarNumManager.setStarNum(runeInfo.Star);
		m_StarNumManager.gameObject.SetActive(true);
		
		ResourceSystem.LoadAsync(Common.GetRuneIconPath(runeInfo.RuneId),delegate(Object texture){
			m_uitexCardTex.mainTexture = texture as Texture;
			m_uitexCardTex.gameObject.SetActive(true);
		});
		
		m_texChip.gameObject.SetActive(false);
		
	}
	
	
	// 卡牌头像点击事件
	void OnClickCard(){
		if(mCardInfo != null){
			if(mCardInfo.isContract){
				// skillId starts as an empty string, so the level-10 branch with an empty skill
				// runs only when a caller has set it to null.
				if(skillId!=null)
				{
					mCardInfo.storeLevel = 15;
					CardRuneDetailsWindow.ShowBaseCard(mCardInfo.CardId,mCardInfo.storeLevel,skillId,cndSkill,m_superWashtime,0);
				}
				else
				{
					mCardInfo.storeLevel = 10;
					CardRuneDetailsWindow.ShowBaseCard(mCardInfo.CardId,mCardInfo.storeLevel,"",cndSkill,m_superWashtime,0);
				}
			}else{
				CardRuneDetailsWindow.ShowBaseCard(mCardInfo.CardId);
			}
		}
	}
}
