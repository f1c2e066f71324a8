/*
 * Fills a small card icon widget from the card table with the star count, the head texture, an
 * optional skill icon and name, and, for contract cards, a substitute frame texture. Init must run
 * before a click, because OnClickCard reads the card, contract skill and wash values that Init
 * stores. skillId and m_level should be set before Init, since Init reads both. InitRunes reuses
 * the same star and texture slots to show a rune instead of a card.
 */
using UnityEngine;
using LitJson;

public class SmallCardAward : MonoBehaviour {

	public GameObject m_objCardHead = null;													// 头像
	public GameObject m_objCardHeadMsg = null;												// 头像边框
	public UITexture m_uitexCardTex = null;													// 贴图
	
	public StarNumManager m_StarNumManager = null;
	
	public UITexture m_texChip=null;
	
	private string m_strID;																	//要显示的卡牌的编号
	
	public CardData mCardInfo = null;															// 卡牌信息
	
	public UITexture m_skillIcon = null;														//必杀资源
	public UILabel m_skillName = null;														    //必杀名字
	[HideInInspector]
	public string skillId="";

	public UITexture m_pobj_Frame_Contract;	//契约背景框
	
	/// <summary>
	/// Defaults to 15, and is also passed as storeLevel when a contract card is clicked.
	/// </summary>
	private int Level=15;
	private int m_superwash;
	private string cndSkill;
	public int m_level{
		get{return Level;}
		set{Level=value;}
	}
	
	/// <summary>
	/// An id the card table does not know returns at once, leaving whatever the widget showed
	/// before.
	/// </summary>
	public void Init(string id,string _cndSkill="",int _superWash =0){
		
		CardData cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(id);
		if (cardInfo == null) return;
		
		mCardInfo = cardInfo;

		cndSkill = "";
		// 默认的契约图片
		if(cardInfo.isContract){
			// The contract frame is built only once per widget, so Level at the first contract
			// Init picks the image: 15 gives GaoJie, while 10 or any other value gives DiJie.
			if(m_pobj_Frame_Contract == null){
				string lv = "";
				if(Level == 10){
					lv = "DiJie";
				}
				else if(Level == 15){
					lv = "GaoJie";
				}
				else{
					lv = "DiJie";
				}
				m_pobj_Frame_Contract = new GameObject("m_pobj_Frame_Contract").AddComponent<UITexture>();
				ResourceSystem.LoadAsync("Imgs/Defaults/Contract_"+ lv,delegate(Object asset){
					m_pobj_Frame_Contract.mainTexture = asset as Texture;
				});
			}
			// The new frame copies the parent, scale and position of the standard frame found two
			// levels above the card texture, then takes its place because that frame is hidden.
			Transform t = m_uitexCardTex.transform.parent.parent.Find("staticsprite_frame");
			m_pobj_Frame_Contract.transform.parent = t.parent;
			m_pobj_Frame_Contract.transform.localScale = t.localScale;
			m_pobj_Frame_Contract.transform.localPosition = t.localPosition;

			t.gameObject.SetActive(false);
			m_pobj_Frame_Contract.gameObject.SetActive(true);
			
			// cndSkill and the wash count are kept only for contract cards; other cards leave
			// cndSkill empty and m_superwash unchanged.
			cndSkill = _cndSkill;
			m_superwash = _superWash;
		}else{
			m_uitexCardTex.transform.parent.parent.Find("staticsprite_frame").gameObject.SetActive(true);
			if(m_pobj_Frame_Contract != null && m_pobj_Frame_Contract.gameObject.activeInHierarchy){
				m_pobj_Frame_Contract.gameObject.SetActive(false);
			}
		}

		m_StarNumManager.setStarNum(cardInfo.Star);
		m_StarNumManager.gameObject.SetActive(true);
		
		ResourceSystem.LoadAsync(Common.GetCardHeadPath(cardInfo.CardId),delegate(Object texture){
			m_uitexCardTex.mainTexture = texture as Texture;
			m_uitexCardTex.gameObject.SetActive(true);
			if(texture == null) DebugLog.LogWarning("lost res---: "+Common.GetCardHeadPath(cardInfo.CardId));
		});

		// The skill is loaded synchronously; an unknown skill id hides both skill widgets, and an
		// empty skillId leaves them as they were.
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
		// Without a chip texture Init ends here; otherwise the chip starts hidden until SetChip
		// shows it.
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
		
		// Unlike Init, this line does not check m_texChip for null before using it.
		m_texChip.gameObject.SetActive(false);
		
	}
	
	
	// 卡牌头像点击事件
	void OnClickCard(){
		if(mCardInfo != null){
			if(mCardInfo.isContract){
				mCardInfo.storeLevel = Level;
				
				// 原契约卡无须分心 "0"
				if(cndSkill.Equals("0")){
					// Assigning the field means the replacement value persists for later clicks.
					cndSkill = "20000";
				}
				
				CardRuneDetailsWindow.ShowBaseCard(mCardInfo.CardId,mCardInfo.storeLevel,skillId,cndSkill,m_superwash,0);
			}else{
				CardRuneDetailsWindow.ShowBaseCard(mCardInfo.CardId);
			}
		}
	}
}
