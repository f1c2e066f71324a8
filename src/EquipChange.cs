/*
 * Shows one piece of equipment in a panel used when replacing or advancing gear. InitBg resets the
 * panel to a placeholder for a type, with dimmed skill slots. InitDetail fills it from a
 * UserEquipInfo. With type 1 it shows the item one level lower: its HP bonus comes from the config
 * table and the SkillNew slot is locked. OnTiHuanEquip closes this message box and then runs the
 * Tihuan callback. Unlike the battle panel, skill names get no count-based coloring.
 */
using System;
using UnityEngine;

public class EquipChange : MonoBehaviour
{
    /// <summary>
    /// Callback run by OnTiHuanEquip after the box is closed; left null, only the close happens.
    /// </summary>
    public Action Tihuan;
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
    public UnityEngine.GameObject[] skills = new GameObject[3];

    /// <summary>
    /// NGUI color prefixes put before the item name for levels 1, 2 and 3.
    /// </summary>
    private string title_level_1 = "[f39760]";
    private string title_level_2 = "[ffffff]";
    private string title_level_3 = "[ffcb4d]";

    private string countHP = "[5BFC5F]";

    private string skill_level_1 = "[ffffff]";//白
    private string skill_level_2 = "[6fdfff]";//蓝
    private string skill_level_3 = "[ffdc50]";//橙

    private int type = 1;

    /// <summary>
    /// Asks UISystem to destroy this object's message box, then calls Tihuan if it is set.
    /// </summary>
    private void OnTiHuanEquip()
    {
        UISystem.Instance.DestroyMessageBox(gameObject);
        if (Tihuan != null)
        {
            Tihuan();
        }
    }


    /// <summary>
    /// Same placeholder reset as the battle panel, without click wiring. The header text is not
    /// cleared, so a type outside 1 to 3 keeps the earlier header.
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

        for (int i = 0; i < skills.Length; i++)
        {
            var skillName = skills[i].transform.Find("name").GetComponent<UILabel>();
            // Alpha 0.3 dims the placeholder text until InitDetail fills the slot.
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
    /// Fills the panel from data. type 1 shows the item one level below data.Level, with SkillNew's
    /// slot locked. Any other type shows data as it is.
    /// </summary>
    public void InitDetail(UserEquipInfo data ,int type=0)
    {
        m_sprLevel.gameObject.SetActive(true);

        int level = data.Level;
        // Example: data.Level 3 with type 1 shows level 2. data.Level 1 would give 0, so it is
        // raised to 1 and an error is logged.
        if(type ==1)
        {
            level -= 1;
            if(level<1)
            {
                level = 1;
                Debug.LogError("进阶之后的数据不对，没有增加装备等级");
            }
        }
        // Only levels 1 to 3 set the name, level icon and frame; other values leave them
        // unchanged.
        if (level == 1)
        {
            m_labelName.text = title_level_1 + data.Name;
            m_sprLevel.spriteName = "wuqi1_icon";
            m_sprFrame.spriteName = "daojukuang1";
        }
        else if (level == 2)
        {
            m_labelName.text = title_level_2 + data.Name;
            m_sprLevel.spriteName = "wuqi2_icon";
            m_sprFrame.spriteName = "daojukuang2";
        }
        else if (level == 3)
        {
            m_labelName.text = title_level_3 + data.Name;
            m_sprLevel.spriteName = "wuqi3_icon";
            m_sprFrame.spriteName = "daojukuang3";
        }

        //装备类型
        if ((data.EquipType == "1"))
        {
            // Only turns the matching icon on; the hiding is done in InitBg.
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
        ResourceSystem.LoadAsync("Imgs/Equips/Equip_" + data.EquipId, (UnityEngine.Object asset) =>
        {
            m_texPicture.mainTexture = asset as Texture;
        });
        m_texPicture.gameObject.SetActive(true);
        // ForgeProcess "0" shows a white "+0" even with type 1, so the config value below is used
        // only when ForgeProcess is nonzero.
        if ((data.ForgeProcess == "0"))
        {
            m_labelHpValue.text = "+0";
            m_labelHpValue.color = Color.white;
        }
        else
        {
            m_labelHpValue.text =  countHP + "+" + data.ForgeProcess;
            if(type==1)
            {
                // Reads LevelExp at index level - 1, splits it on '_' and shows the second part.
                // Example: level 2 reads LevelExp[1], and an entry "a_50" shows "+50". Each entry
                // needs an underscore or the index throws.
                m_labelHpValue.text = countHP + "+" + data.cfgData.LevelExp[level - 1].Split('_')[1];
            }
        }

        // Filled slots get the plain skill name at full alpha; empty slots get the locked look.
        for (int i = 0; i < skills.Length; i++)
        {
            var skillName = skills[i].transform.Find("name").GetComponent<UILabel>();
            skillName.color = new Color(1f, 1f, 1f, 0.3f);
            var bg = skills[i].transform.Find("bg").GetComponent<Transform>();
            var num = bg.transform.Find("Heart").GetComponent<UISprite>();
            num.gameObject.SetActive(false);
            var bottom = bg.transform.Find("Sprite").GetComponent<UISprite>();
            bottom.spriteName = "tejixiaoguo_di";
            SkillData skillData =null;
            if (i == 0)
            {
                {
                    // Slot 0 has no "0" check, so GetSkillData must return data for data.Skill
                    // before Name is read.
                    skillData = Singleton<SkillDataBase>.Instance.GetSkillData(data.Skill);
                    skillName.text = skillData.Name;
                    skillName.color = new Color(1f, 1f, 1f, 1f);
                }
            }
            else if (i == 1)
            {
                bool showSupple = true;
                // With type 1, the supplementary skill shows only when SkillNew is set.
                if (type == 1 && data.SkillNew == "0")
                {
                    showSupple = false;
                }
                {
                    if (data.SuppleSkill != "0" && showSupple)
                    {
                        skillData = Singleton<SkillDataBase>.Instance.GetSkillData(data.SuppleSkill);
                        skillName.text = skillData.Name;
                        skillName.color = new Color(1f, 1f, 1f, 1f);
                    }
                }
            }
            else if (i == 2)
            {
                // With type 1 the third slot always shows as locked.
                if (type != 1 && data.SkillNew != "0")
                {
                    skillData = Singleton<SkillDataBase>.Instance.GetSkillData(data.SkillNew);
                    skillName.text = skillData.Name;
                    skillName.color = new Color(1f, 1f, 1f, 1f);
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

                // Locked slots keep the 0.3 alpha set at the top of the loop.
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
