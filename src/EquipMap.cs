/*
 * Shows the details panel for one piece of equipment: its name, tier, type, picture, HP bonus,
 * lock state and three skill slots. Call initBg first. It picks one of two backgrounds, clears the
 * fields and makes each skill slot a clickable button. initDetail then fills the panel from a
 * UserEquipInfo. It can also count how often each skill id appears across a given equipment set
 * and colour each slot by that count. Clicking a filled slot opens a SkillResonance box. That box
 * receives the slot's skill id, the shown equipment and the counts from the most recent
 * initDetail.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipMap : MonoBehaviour
{
	//装备图
	public UILabel m_labelName;
	public UISprite m_sprFrame;
	
	public UISprite m_sprLevel;
	
	public UILabel m_labelHeadDesc;
	public UISprite m_sprWeapon;
	public UISprite m_sprFangju;
	public UISprite m_sprFujian;
	public UITexture m_texPicture;
	public UILabel m_labelType;
	public UILabel m_labelJiedeng;
	public UILabel m_labelHpDesc;
	public UILabel m_labelHpValue;
	
	public GameObject m_obj_Lock;
	public GameObject m_obj_UnLock;
	
	public UILabel m_labelMaterInfo;
	public GameObject m_ObjMaterInfo;
	
	string title_level_1 = "[f39760]";
	string title_level_2 = "[ffffff]";
	string title_level_3 = "[ffcb4d]";
	
	//hp分解颜色
	string countHP = "[5BFC5F]";
	
	//技能分解颜色
	string skill_level_1 = "[ffffff]";//白
	string skill_level_2 = "[6fdfff]";//蓝
	string skill_level_3 = "[ffdc50]";//黄
	
	/// <summary>
	/// Slot order is fixed: index 0 shows Skill, 1 shows SuppleSkill, 2 shows SkillNew. Each slot
	/// needs children "name", "bg/Heart" and "bg/Sprite", because both init methods look them up by
	/// path.
	/// </summary>
	public GameObject[] skills = new GameObject[3];
	
	int type = 1; //1待装备的，2已装备的
	
	public GameObject m_objBg1;
	public GameObject m_objBg2;
	/// <summary>
	/// Set by initBg and read by initDetail. Only mode 2 lets initDetail show the material-info
	/// object.
	/// </summary>
	int bg_type = 1;
	
	/// <summary>
	/// Assigned only in initDetail. Until then the clickSkill handlers do nothing.
	/// </summary>
	UserEquipInfo userEquip;
	
	/// <summary>
	/// Maps a skill id to the number of times it occurs across the equipment set given to
	/// initDetail. It is rebuilt on every initDetail call and handed to SkillResonance on click.
	/// </summary>
	Dictionary<string,int> skill_Num = new Dictionary<string, int>();
	
	/// <summary>
	/// Closes the message box that hosts this panel.
	/// </summary>
	void OnTiHuanEquip()
	{
		UISystem.Instance.DestroyMessageBox(this.gameObject);
	}
	
	/// <summary>
	/// Puts the panel into its blank state for the chosen background mode. The first parameter is
	/// not read here.
	/// </summary>
	public void initBg(int _type,int _bg_type = 1)
	{
		bg_type = _bg_type;
		if(bg_type == 1)
		{
			m_objBg1.gameObject.SetActive(true);
			m_objBg2.gameObject.SetActive(false);
			// The lock indicator's parent is hidden in mode 1. initDetail turns it back on.
			m_obj_Lock.gameObject.transform.parent.gameObject.SetActive(false);
		}
		else if(bg_type == 2)
		{
			m_objBg1.gameObject.SetActive(false);
			m_objBg2.gameObject.SetActive(true);
		}
		
		m_labelType.text = "";
		m_labelJiedeng.text = "";

		m_labelName.text = "";
		
		m_texPicture.gameObject.SetActive(false);
		
		m_sprLevel.gameObject.SetActive(false);
		m_sprWeapon.gameObject.SetActive(false);
		m_sprFangju.gameObject.SetActive(false);
		m_sprFujian.gameObject.SetActive(false);
		
		m_ObjMaterInfo.gameObject.SetActive(false);
		
		m_labelHpDesc.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_yingxiongshengming");
		m_labelHpValue.text = "+0";
		m_labelHpValue.color = Color.white;
		
		for(int i=0;i<skills.Length;++i)
		{
			
			//t技能
			BoxCollider boxCollider = skills[i].AddComponent<BoxCollider>();
			boxCollider.isTrigger = true;
			boxCollider.size = new Vector3(190, 30, 0f);
			boxCollider.center = new Vector3(0, -83, 0);
			
			skills[i].AddComponent<UIButtonMessage>();
			UIButtonMessage uiButtonMessage = skills[i].GetComponent<UIButtonMessage>();
			uiButtonMessage.target = this.gameObject;
			// The method name set for each index must match one of the clickSkill methods below,
			// which are reached by name through UIButtonMessage.
			if( i==0)
			{
				uiButtonMessage.functionName = "clickSkill1";
			}
			else if(i == 1)
			{
				uiButtonMessage.functionName = "clickSkill2";
			}
			else if(i == 2)
			{
				uiButtonMessage.functionName = "clickSkill3";
			}
			UILabel obj_name = skills[i].transform.Find("name").GetComponent<UILabel>();
			
			// Names are drawn at 0.3 alpha until initDetail fills the slot.
			obj_name.color = new Color(1,1,1,0.3f);
			
			Transform sprite_bg = skills[i].transform.Find("bg").GetComponent<Transform>();
			UISprite obj_heart = sprite_bg.transform.Find("Heart").GetComponent<UISprite>();
			obj_heart.gameObject.SetActive(false);
			UISprite obj_bg = sprite_bg.transform.Find("Sprite").GetComponent<UISprite>();
			obj_bg.spriteName = "tejixiaoguo_di";
			if(i==0)
			{
				obj_name.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_guyou");
				obj_heart.spriteName = "gongjitexiao_icon";
			}
			else if(i == 1)
			{
				obj_name.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_fuzu");
				obj_heart.spriteName = "fangyutexiao_icon";
			}
			else if(i == 2)
			{
				obj_name.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_ewai");
				obj_heart.spriteName = "mifatexiao_icon";
			}
		}
	}
	
	void clickSkill1()
	{
		if(userEquip != null)
		{
			// The message box receives the primary skill, the shown equipment and the current
			// skill counts.
			UISystem.Instance.CreateMessageBox("GUI/StrengthenRoom/Equip/SkillResonance", layer => {
				layer.GetComponent<SkillResonance>().init(userEquip.Skill,userEquip, skill_Num);
			});
		}
	}
	
	void clickSkill2()
	{
		// The id "0" marks an empty secondary slot, so clicking it opens nothing.
		if(userEquip != null && userEquip.SuppleSkill != "0" )
		{
			UISystem.Instance.CreateMessageBox("GUI/StrengthenRoom/Equip/SkillResonance", layer => {
				layer.GetComponent<SkillResonance>().init(userEquip.SuppleSkill,userEquip, skill_Num);
			});
		}
	}
	
	void clickSkill3()
	{
		// The third slot likewise opens nothing while SkillNew is "0".
		if(userEquip != null && userEquip.SkillNew != "0")
		{
			UISystem.Instance.CreateMessageBox("GUI/StrengthenRoom/Equip/SkillResonance", layer => {
				layer.GetComponent<SkillResonance>().init(userEquip.SkillNew,userEquip, skill_Num);
			});
		}
	}

	//显示装备detail
	public void initDetail(UserEquipInfo data,List<UserEquipInfo> equipList  = null,bool showSkillColor = true)
	{
		userEquip = data;
		if(bg_type == 2)
		{
			// In mode 2 the material-info object appears only when the raw JSON field "Enought"
			// reads "0".
			if(data.OriginData["Enought"].ToString() == "0")
			{
				m_ObjMaterInfo.gameObject.SetActive(true);
			}
			else
			{
				m_ObjMaterInfo.gameObject.SetActive(false);
			}
		}
		
		m_sprLevel.gameObject.SetActive(true);
		
		m_obj_Lock.gameObject.transform.parent.gameObject.SetActive(true);
		if(data.Lock)
		{
			m_obj_Lock.gameObject.SetActive(true);
			m_obj_UnLock.gameObject.SetActive(false);
		}
		else
		{
			m_obj_Lock.gameObject.SetActive(false);
			m_obj_UnLock.gameObject.SetActive(true);
		}
		
		// Tiers 1 to 3 each choose a name colour tag, a tier icon, a frame sprite and a tier
		// label. Any other level leaves these as they were.
		if(data.Level == 1)
		{
			m_labelName.text = title_level_1+data.Name;
			m_sprLevel.spriteName = "wuqi1_icon";
			m_sprFrame.spriteName = "daojukuang1";
			m_labelJiedeng.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_yijie");
		}
		else if(data.Level == 2)
		{
			m_labelName.text = title_level_2+data.Name;
			m_sprLevel.spriteName = "wuqi2_icon";
			m_sprFrame.spriteName = "daojukuang2";
			m_labelJiedeng.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_erjie");
		}
		else if(data.Level == 3)
		{
			m_labelName.text = title_level_3+data.Name;
			m_sprLevel.spriteName = "wuqi3_icon";
			m_sprFrame.spriteName = "daojukuang3";
			m_labelJiedeng.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_sanjie");
		}

		// EquipType is compared as a string. Only the matching type sprite is activated, and its
		// localized name goes into both the header and the type label.
		if(data.EquipType =="1")
		{
			m_sprWeapon.gameObject.SetActive(true);
			m_labelHeadDesc.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_wuqi");
			m_labelType.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_wuqi");
		}
		else if(data.EquipType == "2")
		{
			m_sprFangju.gameObject.SetActive(true);
			m_labelHeadDesc.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_fangju");
			m_labelType.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_fangju");
		}
		else if(data.EquipType == "3")
		{
			m_sprFujian.gameObject.SetActive(true);
			m_labelHeadDesc.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_fujian");
			m_labelType.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_fujian");
		}
		
		// The texture is assigned when the load callback runs. The picture object is made visible
		// right away without waiting.
		ResourceSystem.LoadAsync("Imgs/Equips/Equip_" + data.EquipId, delegate (Object asset) {
			m_texPicture.mainTexture = asset as Texture;
		});
		m_texPicture.gameObject.SetActive(true) ;
		
		// A ForgeProcess of "0" shows plain white "+0". Any other value is prefixed with the
		// countHP colour tag.
		if(data.ForgeProcess == "0")
		{
			m_labelHpValue.text = "+0";
			m_labelHpValue.color = Color.white;
		}
		else
		{
			m_labelHpValue.text = countHP+"+"+data.ForgeProcess;
		}
		
		


		skill_Num = new Dictionary<string, int>();
		if(equipList!= null)
		{
			// Works on a copy so that the replacements below do not change the caller's list.
			equipList = new List<UserEquipInfo>(equipList);
			for(int i=0;i<equipList.Count;++i)
			{
				if(showSkillColor)
				{
					// Any entry of the same Type but a different UserCardId is swapped for data.
					// The counts then describe the set as if data were worn in that slot.
					if(equipList[i].Type == data.Type && equipList[i].UserCardId != data.UserCardId)
					{
						equipList[i] = data;
					}
					if(skill_Num.ContainsKey(equipList[i].Skill))
					{
						skill_Num[equipList[i].Skill] += 1;
					}
					else
					{
						skill_Num.Add(equipList[i].Skill,1);
					}
					
					// Secondary and third skills are counted only when not "0", so empty slots
					// never add to the counts.
					if(equipList[i].SuppleSkill != "0")
					{
						if(skill_Num.ContainsKey(equipList[i].SuppleSkill))
						{
							skill_Num[equipList[i].SuppleSkill] += 1;
						}
						else
						{
							skill_Num.Add(equipList[i].SuppleSkill,1);
						}
					}
					
					if(equipList[i].SkillNew != "0")
					{
						if(skill_Num.ContainsKey(equipList[i].SkillNew))
						{
							skill_Num[equipList[i].SkillNew] += 1;
						}
						else
						{
							skill_Num.Add(equipList[i].SkillNew,1);
						}
					}
				}	
			}
		}
		
		
		// Fills each slot. tmp stays null when the slot's skill id is "0", and the slot is then
		// drawn as locked.
		for(int i=0;i<skills.Length;i+=1)
		{
			UILabel obj_name = skills[i].transform.Find("name").GetComponent<UILabel>();
			
			Transform sprite_bg = skills[i].transform.Find("bg").GetComponent<Transform>();
			UISprite obj_heart = sprite_bg.transform.Find("Heart").GetComponent<UISprite>();
			obj_heart.gameObject.SetActive(false);
			UISprite obj_bg = sprite_bg.transform.Find("Sprite").GetComponent<UISprite>();
			obj_bg.spriteName = "tejixiaoguo_di";
			SkillData tmp = null;
			if(i==0)
			{
				obj_name.color = new Color(1,1,1,1f);
				tmp = SkillDataBase.Instance.GetSkillData(data.Skill);
				obj_name.text = skill_level_1+tmp.Name;
				obj_bg.spriteName = "tejixiaoguo_di";
				
				// Example: suppose Skill "A" appears on data and on two other items in the set.
				// skill_Num["A"] is then 3, so the slot gets the skill_level_3 tag and
				// "sanchonggongming_di". A count of 2 gives skill_level_2 and
				// "erchonggongming_di". A count of 1 keeps the base look.
				if(skill_Num.ContainsKey(data.Skill))
				{
					if(skill_Num[data.Skill] == 2)//蓝色
					{	
						obj_name.text = skill_level_2+tmp.Name;
						obj_bg.spriteName = "erchonggongming_di";
					}
					else if(skill_Num[data.Skill] >= 3)//黄色
					{	
						obj_name.text = skill_level_3+tmp.Name;
						obj_bg.spriteName = "sanchonggongming_di";
					}
				}

			}
			else if(i == 1)
			{
				
				if(data.SuppleSkill != "0")
				{
					obj_name.color = new Color(1,1,1,1f);
					tmp = SkillDataBase.Instance.GetSkillData(data.SuppleSkill);
					//fuyuan
					obj_name.text = skill_level_1+tmp.Name;
					obj_bg.spriteName = "tejixiaoguo_di";
					
					if(skill_Num.ContainsKey(data.SuppleSkill))
					{
						if(skill_Num[data.SuppleSkill] == 2)//蓝色
						{	
							obj_name.text = skill_level_2+tmp.Name;
							obj_bg.spriteName = "erchonggongming_di";
						}
						else if(skill_Num[data.SuppleSkill] >= 3)//黄色
						{	
							obj_name.text = skill_level_3+tmp.Name;
							obj_bg.spriteName = "sanchonggongming_di";
						}
					}
				}
				
			}
			else if(i == 2)
			{
				//chufa
				if(data.SkillNew != "0")
				{
					obj_name.color = new Color(1,1,1,1f);
					tmp = SkillDataBase.Instance.GetSkillData(data.SkillNew);
					obj_name.text = skill_level_1+tmp.Name;
					obj_bg.spriteName = "tejixiaoguo_di";

					if(skill_Num.ContainsKey(data.SkillNew))
					{
						if(skill_Num[data.SkillNew] == 2)//蓝色
						{	
							obj_name.text = skill_level_2+tmp.Name;
							obj_bg.spriteName = "erchonggongming_di";
						}
						else if(skill_Num[data.SkillNew] >= 3)//黄色
						{	
							obj_name.text = skill_level_3+tmp.Name;
							obj_bg.spriteName = "sanchonggongming_di";
						}
					}
				}
			}
			
			if(tmp!= null)
			{
				// Categories 6, 7 and 8 choose their own icon. Any other category uses the same
				// icon as 6.
				if(tmp.SkillCategory == 6)
				{
					obj_heart.spriteName = "gongjitexiao_icon"	;
				}
				else if(tmp.SkillCategory == 7)
				{
					obj_heart.spriteName = "fangyutexiao_icon"	;
				}
				else if(tmp.SkillCategory == 8)
				{
					obj_heart.spriteName = "mifatexiao_icon"	;
				}
				else
				{
					obj_heart.spriteName = "gongjitexiao_icon"	;
				}
			}
			else
			{
				// The locked look dims the name, shows the localized "UI_Equip_weijiesuo" text and
				// swaps in the lock icon and background.
				obj_name.color = new Color(1,1,1,0.3f);
				obj_name.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_weijiesuo");
				obj_heart.spriteName = "texiaosuo_icon"	;
				obj_bg.spriteName = "weijiesuo_di";
			}
			// Heart was hidden at the start of the loop and is shown again once its sprite is
			// chosen.
			obj_heart.gameObject.SetActive(true);
		}
	}
	
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}


}
