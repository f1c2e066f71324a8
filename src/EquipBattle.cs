/*
 * Shows one piece of equipment in a panel: its name, level, type icon, picture, HP bonus and three
 * skill slots. InitBg resets the panel to an empty placeholder for a type and wires each skill
 * slot so a click calls clickSkill1, clickSkill2 or clickSkill3 on this object. init fills the
 * panel from a UserEquipInfo and, when a list is given, counts how often each skill id appears
 * across the list, with the shown item swapped in. It uses that count to color each skill slot.
 * The click handlers read the userEquip and skill_Num that init stored, and pass them to a
 * SkillResonance message box.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EquipBattle : MonoBehaviour
{
    //物品名称
    public UILabel m_labelName;
    //装备框
    public UISprite m_sprFrame;
    //物品等级
    public UISprite m_sprLevel;
    //物品类型
    public UILabel m_labelHeadDesc;
    //武器类型图标
    public UISprite m_sprWeapon;
    //防具类型图标
    public UISprite m_sprFangju;
    //附件类型图标
    public UISprite m_sprFujian;
    //装备图片
    public UITexture m_texPicture;
    // 英雄生命
    public UILabel m_labelHpDesc;
    public UILabel m_labelHpValue;
    /// <summary>
    /// Three skill slots; index 0, 1 and 2 show Skill, SuppleSkill and SkillNew of the item.
    /// </summary>
    public UnityEngine.GameObject[] skills = new GameObject[3];
    public GameObject m_Obj_wearInfo;

    /// <summary>
    /// NGUI color prefixes put before the item name for levels 1, 2 and 3.
    /// </summary>
    private string title_level_1 = "[f39760]";
    private string title_level_2 = "[ffffff]";
    private string title_level_3 = "[ffcb4d]";

    /// <summary>
    /// Color prefix for a nonzero HP bonus.
    /// </summary>
    private string countHP = "[5BFC5F]";

    /// <summary>
    /// Name prefixes for a skill counted once, twice, or three or more times in skill_Num.
    /// </summary>
    private string skill_level_1 = "[ffffff]";//白
    private string skill_level_2 = "[6fdfff]";//蓝
    private string skill_level_3 = "[ffdc50]";//橙

    /// <summary>
    /// Maps a skill id to how many pieces in init's list carry it. It is rebuilt on every init and
    /// handed to SkillResonance on click.
    /// </summary>
    Dictionary<string, int> skill_Num = new Dictionary<string, int>();

    private int type;
    /// <summary>
    /// Set by init and null before it, so the click handlers do nothing until init has run.
    /// </summary>
    private UserEquipInfo userEquip;
    /// <summary>
    /// Resets the panel to its placeholder for equipment type 1, 2 or 3. Any other type leaves
    /// every type icon hidden and the header empty.
    /// </summary>
    public void InitBg(int _type)
    {
        //名称
        m_labelName.text = "";
        //默认状态下隐藏
        m_texPicture.gameObject.SetActive(false);
        m_sprLevel.gameObject.SetActive(false);

        m_sprWeapon.gameObject.SetActive(false);
        m_sprFangju.gameObject.SetActive(false);
        m_sprFujian.gameObject.SetActive(false);

        //头部类型
        m_labelHeadDesc.text = "";
        m_Obj_wearInfo.gameObject.SetActive(false);
        if (_type == 1)
        {
            m_sprWeapon.gameObject.SetActive(true);
            m_labelHeadDesc.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_wuqi");
        }
        else if (_type == 2)
        {
            m_sprFangju.gameObject.SetActive(true);
            m_labelHeadDesc.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_fangju");
        }
        else if (_type == 3)
        {
            m_sprFujian.gameObject.SetActive(true);
            m_labelHeadDesc.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_fujian");
        }
        m_labelHpDesc.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_yingxiongshengming");        
        m_labelHpValue.text = "+0";
        m_labelHpValue.color = Color.white;

        // Each call adds a fresh trigger BoxCollider and UIButtonMessage to every slot, and routes
        // the click to this object's clickSkill1, clickSkill2 or clickSkill3 by index.
        for (int i = 0; i < skills.Length; i++)
        {
            BoxCollider box = skills[i].AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(190, 30, 0);
            box.center = new Vector3(0, -83, 0);
            skills[i].AddComponent<UIButtonMessage>();
            UIButtonMessage msg = skills[i].GetComponent<UIButtonMessage>();
            msg.target = gameObject;
            if (i == 0)
            {
                msg.functionName = "clickSkill1";
            }
            else if (i == 1)
            {
                msg.functionName = "clickSkill2";
            }
            else if (i == 2)
            {
                msg.functionName = "clickSkill3";
            }
            // Each slot needs children "name", "bg/Heart" and "bg/Sprite". Find returns null for a
            // missing child, and the chained GetComponent then throws.
            var skillName = skills[i].transform.Find("name").GetComponent<UILabel>();
            // Alpha 0.3 dims the placeholder text; init restores full alpha for filled slots.
            skillName.color = new Color(1f, 1f, 1f, 0.3f);
            var bg = skills[i].transform.Find("bg").GetComponent<Transform>();
            var num = bg.transform.Find("Heart").GetComponent<UISprite>();
            num.gameObject.SetActive(false);
            var bottom = bg.transform.Find("Sprite").GetComponent<UISprite>();
            bottom.spriteName = "tejixiaoguo_di";
            if (i == 0)
            {
                skillName.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_guyou");
                num.spriteName = "gongjitexiao_icon";
            }
            else if (i == 1)
            {
                skillName.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_fuzu");
                num.spriteName = "fangyutexiao_icon";
            }
            else if (i == 2)
            {
                skillName.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_ewai");
                num.spriteName = "mifatexiao_icon";
            }
        }
    }

    /// <summary>
    /// Opens SkillResonance for the main skill. Season is read from the open BattleGroundWindow, so
    /// that window must be found when the box is built.
    /// </summary>
    private void clickSkill1()
    {
        if (userEquip != null)
        {
            UISystem.Instance.CreateMessageBox("GUI/StrengthenRoom/Equip/SkillResonance", (layer) =>
            {
                layer.GetComponent<SkillResonance>().init(userEquip.Skill, userEquip, skill_Num, UISystem.Instance.FindWindow<BattleGroundWindow>().Season, true);
            });
        }
    }
    private void clickSkill2()
    {
        // A SuppleSkill of "0" marks an empty slot, so a click on it does nothing.
        if (userEquip != null && userEquip.SuppleSkill != "0")
        {
            UISystem.Instance.CreateMessageBox("GUI/StrengthenRoom/Equip/SkillResonance", (layer) =>
            {
                layer.GetComponent<SkillResonance>().init(userEquip.SuppleSkill, userEquip, skill_Num, UISystem.Instance.FindWindow<BattleGroundWindow>().Season, true);
            });
        }
    }
    private void clickSkill3()
    {
        if (userEquip != null && userEquip.SkillNew != "0")
        {
            UISystem.Instance.CreateMessageBox("GUI/StrengthenRoom/Equip/SkillResonance", (layer) =>
            {
                layer.GetComponent<SkillResonance>().init(userEquip.SkillNew, userEquip, skill_Num, UISystem.Instance.FindWindow<BattleGroundWindow>().Season, true);
            });
        }
    }

    /// <summary>
    /// Fills the panel from data. equipList, when given, feeds the skill counts. If showSkillColor
    /// is false, counting is skipped, so every skill keeps the base color.
    /// </summary>
    public void init(UserEquipInfo data, List<UserEquipInfo> equipList = null, bool showSkillColor=true)
    {
        userEquip = data;
        m_Obj_wearInfo.gameObject.SetActive(false);
        m_sprLevel.gameObject.SetActive(true);
        // Only levels 1 to 3 set the name, level icon and frame. Any other level leaves them as
        // they were before this call.
        if (data.Level == 1)
        {
            m_labelName.text = title_level_1 + data.Name;
            m_sprLevel.spriteName = "fangju1_icon";
            m_sprFrame.spriteName = "yijiezhuangbei_di";
        }
        else if (data.Level == 2)
        {
            m_labelName.text = title_level_2 + data.Name;
            m_sprLevel.spriteName = "fangju2_icon";
            m_sprFrame.spriteName = "erjiezhuangbei_di";
        }
        else if (data.Level == 3)
        {
            m_labelName.text = title_level_3 + data.Name;
            m_sprLevel.spriteName = "fangju3_icon";
            m_sprFrame.spriteName = "sanjiezhuangbei_di";
        }

        //装备类型
        if ((data.EquipType == "1"))
        {
            // init only turns the matching type icon on, and hiding the others is done in InitBg,
            // so InitBg is expected to run first.
            m_sprWeapon.gameObject.SetActive(true);
            m_labelHeadDesc.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_wuqi");
        }
        else if ((data.EquipType == "2"))
        {
            m_sprFangju.gameObject.SetActive(true);
            m_labelHeadDesc.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_fangju");
        }
        else if ((data.EquipType == "3"))
        {
            m_sprFujian.gameObject.SetActive(true);
            m_labelHeadDesc.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_fujian");
        }
        // The picture loads asynchronously and mainTexture is set when the load completes. The
        // texture object is shown right away, so the old texture shows until then.
        ResourceSystem.LoadAsync("Imgs/Equips/Equip_" + data.EquipId, (UnityEngine.Object asset) =>
        {
            m_texPicture.mainTexture = asset as Texture;
        });
        m_texPicture.gameObject.SetActive(true);
        // ForgeProcess "0" shows a white "+0". Any other value is shown after the countHP prefix;
        // for example, "120" becomes "+120".
        if ((data.ForgeProcess == "0"))
        {            
            m_labelHpValue.text = "+0";
            m_labelHpValue.color = Color.white;
        }
        else
        {
            m_labelHpValue.text =  countHP + "+" + data.ForgeProcess;
        }

        // A new dictionary on each call, so counts from an earlier item never carry over.
        skill_Num = new Dictionary<string, int>();
        if (equipList != null)
        {
            // The list is copied so the swap below does not change the caller's list.
            equipList = new List<UserEquipInfo>(equipList);
            for (int i = 0; i < equipList.Count; i++)
            {
                if (showSkillColor)
                {

                    //替换掉上阵的装备
                    if (equipList[i].Type == data.Type && equipList[i].UserCardId != data.UserCardId)
                    {
                        equipList[i] = data;
                    }

                    // The main skill is counted even when it is "0"; the other two are counted
                    // only when not "0".
                    if (skill_Num.ContainsKey(equipList[i].Skill))
                    {
                        skill_Num[equipList[i].Skill] += 1;
                    }
                    else
                    {
                        skill_Num.Add(equipList[i].Skill, 1);
                    }
                    if (equipList[i].SuppleSkill != "0")
                    {
                        if (skill_Num.ContainsKey(equipList[i].SuppleSkill))
                        {
                            skill_Num[equipList[i].SuppleSkill] += 1;
                        }
                        else
                        {
                            skill_Num.Add(equipList[i].SuppleSkill, 1);
                        }
                    }
                    if (equipList[i].SkillNew != "0")
                    {
                        if (skill_Num.ContainsKey(equipList[i].SkillNew))
                        {
                            skill_Num[equipList[i].SkillNew] += 1;
                        }
                        else
                        {
                            skill_Num.Add(equipList[i].SkillNew, 1);
                        }
                    }
                }
            }
        }
        // Each slot picks its name color and background from the count. No entry or 1 gives
        // skill_level_1 and tejixiaoguo_di. 2 gives skill_level_2 and erchonggongming_di. 3 or
        // more gives skill_level_3 and sanchonggongming_di.
        for (int i = 0; i < skills.Length; i++)
        {
            var skillName = skills[i].transform.Find("name").GetComponent<UILabel>();
            var bg = skills[i].transform.Find("bg").GetComponent<Transform>();
            var num = bg.transform.Find("Heart").GetComponent<UISprite>();
            num.gameObject.SetActive(false);
            var bottom = bg.transform.Find("Sprite").GetComponent<UISprite>();
            bottom.spriteName = "tejixiaoguo_di";
            SkillData skillData = null;
            if (i == 0)
            {
                skillName.color = new Color(1f, 1f, 1f, 1f);
                // Slot 0 has no "0" check, and the result's Name is read at once, so GetSkillData
                // must return data for data.Skill.
                skillData = Singleton<SkillDataBase>.Instance.GetSkillData(data.Skill);                
                skillName.text = skill_level_1 + skillData.Name;
                bottom.spriteName = "tejixiaoguo_di";
                if (skill_Num.ContainsKey(data.Skill))
                {
                    if (skill_Num[data.Skill] == 2)
                    {
                        skillName.text = skill_level_2 + skillData.Name;
                        bottom.spriteName = "erchonggongming_di";
                    }
                    else if (skill_Num[data.Skill] >= 3)
                    {
                        skillName.text = skill_level_3 + skillData.Name;
                        bottom.spriteName = "sanchonggongming_di";
                    }
                }                
            }
            else if (i == 1)
            {
                    // An empty SuppleSkill leaves skillData null, which leads to the locked
                    // display below.
                    if (data.SuppleSkill != "0")
                    {
                        skillName.color = new Color(1f, 1f, 1f, 1f);
                        skillData = Singleton<SkillDataBase>.Instance.GetSkillData(data.SuppleSkill);                        
                        skillName.text = skill_level_1 + skillData.Name;
                        bottom.spriteName = "tejixiaoguo_di";
                        if (skill_Num.ContainsKey(data.SuppleSkill))
                        {
                            if (skill_Num[data.SuppleSkill] == 2)
                            {
                                skillName.text = skill_level_2 + skillData.Name;
                                bottom.spriteName = "erchonggongming_di";
                            }
                            else if (skill_Num[data.SuppleSkill] >= 3)
                            {
                                skillName.text = skill_level_3 + skillData.Name;
                                bottom.spriteName = "sanchonggongming_di";
                            }
                        }
                    }
            }
            else if (i == 2)
            {
                // An empty SkillNew leaves slot 2 locked, the same as slot 1.
                if (data.SkillNew != "0")
                {
                    skillName.color = new Color(1f, 1f, 1f, 1f);
                    skillData = Singleton<SkillDataBase>.Instance.GetSkillData(data.SkillNew);                    
                    skillName.text = skill_level_1 + skillData.Name;
                    bottom.spriteName = "tejixiaoguo_di";
                    if (skill_Num.ContainsKey(data.SkillNew))
                    {
                        if (skill_Num[data.SkillNew] == 2)
                        {
                            skillName.text = skill_level_2 + skillData.Name;
                            bottom.spriteName = "erchonggongming_di";
                        }
                        else if (skill_Num[data.SkillNew] >= 3)
                        {
                            skillName.text = skill_level_3 + skillData.Name;
                            bottom.spriteName = "sanchonggongming_di";
                        }
                    }
                }
            }
            // Categories 6, 7 and 8 each pick their own icon; any other category uses the icon for
            // 6.
            if (skillData != null)
            {
                if (skillData.SkillCategory == 6)
                {
                    num.spriteName = "gongjitexiao_icon";
                }
                else if (skillData.SkillCategory == 7)
                {
                    num.spriteName = "fangyutexiao_icon";
                }
                else if (skillData.SkillCategory == 8)
                {
                    num.spriteName = "mifatexiao_icon";
                }
                else
        { 
		            num.spriteName = "gongjitexiao_icon";
                }
            }
            else
            {
                // Locked slot: dimmed label, lock icon and locked background.
                skillName.color = new Color(1f, 1f, 1f, 0.3f);
                skillName.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_weijiesuo");
                num.spriteName = "texiaosuo_icon";
                bottom.spriteName = "weijiesuo_di";
            }
            // The icon is shown for every slot, whether filled or locked.
            num.gameObject.SetActive(true);
        }

    }

    // Use this for initialization
    void Start() { }

    // Update is called once per frame
    void Update() { }
}
