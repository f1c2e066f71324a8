/*
 * Fills one equipment slot widget with a level-coloured name, a level badge, a picture and three
 * skill rows. init takes the equipment plus an optional equipment list whose skills are counted
 * into skill_Num. A skill id seen exactly twice in that list gets a second-tier colour and
 * background on its row, and three or more times gets the third tier. The three clickSkill
 * handlers use the userEquip and skill_Num left by the last init to open a SkillResonance box, so
 * init must run first for them to do anything.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class PalaceEquipItem : MonoBehaviour
{
    private int type;
    private PalaceEquipInfo userEquip;
    public UILabel m_labelName;
    public UISprite m_sprLevel;
    public UITexture m_texPicture;

    /// <summary>
    /// Row 0 shows the main skill, row 1 SuppleSkill and row 2 SkillNew; each row needs children
    /// named "Name", "Icon" and "Bottom", which init finds by name.
    /// </summary>
    public GameObject[] skills = new GameObject[3];

    private string title_level_1 = "[f39760]";
    private string title_level_2 = "[ffffff]";
    private string title_level_3 = "[ffcb4d]";
    private string countHP = "[5BFC5F]";
    private string skill_level_1 = "[ffffff]";
    private string skill_level_2 = "[6fdfff]";
    private string skill_level_3 = "[ffdc50]";

    /// <summary>
    /// Rebuilt on every init that gets non-null data; it maps each skill id to the number of times
    /// it appears in equipList.
    /// </summary>
    private Dictionary<string, int> skill_Num = new Dictionary<string, int>();

    public void init(PalaceEquipInfo data, List<PalaceEquipInfo> equipList = null, bool showSkillColor = true)
    {
        // A null equipment blanks the slot: picture, badge and name are hidden and every skill row
        // is reduced to its plain background, while userEquip and skill_Num keep their previous
        // values.
        if(data == null)
        {
            m_texPicture.gameObject.SetActive(false);
            m_sprLevel.gameObject.SetActive(false);
            m_labelName.gameObject.SetActive(false);
            for (int i = 0; i < skills.Length; i++)
            {
                skills[i].transform.Find("Name").GetComponent<UILabel>().gameObject.SetActive(false);
                skills[i].transform.Find("Icon").GetComponent<UISprite>().gameObject.SetActive(false);
                skills[i].transform.Find("Bottom").GetComponent<UISprite>().spriteName = "zhuangbeijineng_di1";
            }
            return;
        }


        userEquip = data;

        m_sprLevel.gameObject.SetActive(true);
        m_labelName.gameObject.SetActive(true);

        // Only levels 1 to 3 set the name and badge; any other level leaves the text and sprite
        // the widgets already had.
        if (data.Level == 1)
        {
            m_labelName.text = title_level_1 + data.cfgData.Name;
            m_sprLevel.spriteName = "shipin1_icon";
        }
        else if (data.Level == 2)
        {
            m_labelName.text = title_level_2 + data.cfgData.Name;
            m_sprLevel.spriteName = "shipin2_icon";
        }
        else if (data.Level == 3)
        {
            m_labelName.text = title_level_3 + data.cfgData.Name;
            m_sprLevel.spriteName = "shipin3_icon";
        }

        // The picture is assigned when the load completes, possibly after init returns; a
        // non-texture asset leaves mainTexture null.
        ResourceSystem.LoadAsync("Imgs/Equips/Equip_" + data.EquipId, delegate (UnityEngine.Object asset)
        {
            m_texPicture.mainTexture = asset as Texture;
        });
        m_texPicture.gameObject.SetActive(true);


        skill_Num = new Dictionary<string, int>();
        if (equipList != null)
        {
            for (int i = 0; i < equipList.Count; i++)
            {
                // With showSkillColor false nothing is counted, so every row keeps the first-tier
                // colour. Example: three items whose Skill is "A", one of which also has
                // SuppleSkill "A", give "A" a count of 4.
                if (showSkillColor)
                {
                    if (skill_Num.ContainsKey(equipList[i].Skill))
                    {
                        skill_Num[equipList[i].Skill]++;
                    }
                    else
                    {
                        skill_Num.Add(equipList[i].Skill, 1);
                    }

                    // "0" marks an empty secondary skill slot and is never counted.
                    if (equipList[i].SuppleSkill != "0")
                    {
                        if (skill_Num.ContainsKey(equipList[i].SuppleSkill))
                        {
                            skill_Num[equipList[i].SuppleSkill]++;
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
                            skill_Num[equipList[i].SkillNew]++;
                        }
                        else
                        {
                            skill_Num.Add(equipList[i].SkillNew, 1);
                        }
                    }
                }
            }
        }
 

        
        for (int i = 0; i < skills.Length; i++)
        {
            UILabel m_lblName = skills[i].transform.Find("Name").GetComponent<UILabel>();
            m_lblName.gameObject.SetActive(true);
            UISprite m_sprIcon = skills[i].transform.Find("Icon").GetComponent<UISprite>();
            // The icon stays hidden while the row is set up and is switched on once at the end of
            // the pass.
            m_sprIcon.gameObject.SetActive(false);
            UISprite m_sprBottom = skills[i].transform.Find("Bottom").GetComponent<UISprite>();
            m_sprBottom.spriteName = "zhuangbeijineng_di1";
            SkillData skill = null;
            if (i == 0)
            {
                // Colour is reset to opaque white because an earlier init may have dimmed this row
                // to the locked style.
                m_lblName.color = new Color(1, 1, 1, 1);
                skill = Singleton<SkillDataBase>.Instance.GetSkillData(data.Skill);
                m_lblName.text = skill_level_1 + skill.Name;
                m_sprBottom.spriteName = "zhuangbeijineng_di1";
                // A count of 1, or no entry, keeps skill_level_1 and di1; exactly 2 gives
                // skill_level_2 and di2; 3 or more gives skill_level_3 and di3, so a count of 5
                // still gets the third tier.
                if (skill_Num.ContainsKey(data.Skill))
                {
                    if (skill_Num[data.Skill] == 2)
                    {
                        m_lblName.text = skill_level_2 + skill.Name;
                        m_sprBottom.spriteName = "zhuangbeijineng_di2";
                    }
                    else if (skill_Num[data.Skill] >= 3)
                    {
                        m_lblName.text = skill_level_3 + skill.Name;
                        m_sprBottom.spriteName = "zhuangbeijineng_di3";
                    }
                }

            }
            else if (i == 1)
            {
                // With SuppleSkill "0", skill stays null and the row falls through to the locked
                // display below.
                if (data.SuppleSkill != "0")
                {
                    m_lblName.color = new Color(1, 1, 1, 1);
                    skill = Singleton<SkillDataBase>.Instance.GetSkillData(data.SuppleSkill);
                    m_lblName.text = skill_level_1 + skill.Name;
                    m_sprBottom.spriteName = "zhuangbeijineng_di1";
                    if (skill_Num.ContainsKey(data.SuppleSkill))
                    {
                        if (skill_Num[data.SuppleSkill] == 2)
                        {
                            m_lblName.text = skill_level_2 + skill.Name;
                            m_sprBottom.spriteName = "zhuangbeijineng_di2";
                        }
                        else if (skill_Num[data.SuppleSkill] >= 3)
                        {
                            m_lblName.text = skill_level_3 + skill.Name;
                            m_sprBottom.spriteName = "zhuangbeijineng_di3";
                        }
                    }
                }
            }
            else if(i == 2)
            {
                if (data.SkillNew != "0")
                {
                    m_lblName.color = new Color(1, 1, 1, 1);
                    skill = Singleton<SkillDataBase>.Instance.GetSkillData(data.SkillNew);
                    m_lblName.text = skill_level_1 + skill.Name;
                    m_sprBottom.spriteName = "zhuangbeijineng_di1";
                    if (skill_Num.ContainsKey(data.SkillNew))
                    {
                        if (skill_Num[data.SkillNew] == 2)
                        {
                            m_lblName.text = skill_level_2 + skill.Name;
                            m_sprBottom.spriteName = "zhuangbeijineng_di2";
                        }
                        else if (skill_Num[data.SkillNew] >= 3)
                        {
                            m_lblName.text = skill_level_3 + skill.Name;
                            m_sprBottom.spriteName = "zhuangbeijineng_di3";
                        }
                    }
                }
            }
            // Categories 6, 7 and 8 each pick their own icon, and any other category reuses the
            // category 6 icon.
            if (skill != null)
            {
                if (skill.SkillCategory == 6)
                {
                    m_sprIcon.spriteName = "gongjitexiao_icon";
                }
                else if (skill.SkillCategory == 7)
                {
                    m_sprIcon.spriteName = "fangyutexiao_icon";
                }
                else if (skill.SkillCategory == 8)
                {
                    m_sprIcon.spriteName = "mifatexiao_icon";
                }
                else
                {
                    m_sprIcon.spriteName = "gongjitexiao_icon";
                }
            }
            else 
            {
                // Reached for an empty secondary slot, and for any row index above 2 if the array
                // is made longer; the row is dimmed to 30% alpha and shows the localized locked
                // text and lock icon.
                m_lblName.color = new Color(1, 1, 1, 0.3f);
                m_lblName.text = LanguageSystem.Instance.IDTable.GetUIString("UI_Equip_weijiesuo");
                m_sprIcon.spriteName = "texiaosuo_icon";
                m_sprBottom.spriteName = "zhuangbeijineng_di1";
            }
            m_sprIcon.gameObject.SetActive(true);
        }
    }

    void clickSkill1()
    {
        if (userEquip != null)
        {

            // The box gets the main skill id and the skill_Num counts from the last init, so it
            // sees the same tally the rows were coloured by.
            UISystem.Instance.CreateMessageBox("GUI/StrengthenRoom/Equip/SkillResonance", (layer) =>
            {
                layer.GetComponent<SkillResonance>().init(userEquip.Skill, null, skill_Num, 0, false);
            });
        }
    }
    void clickSkill2()
    {
        // Rows 2 and 3 do nothing for an empty "0" slot, matching their locked display.
        if (userEquip != null && userEquip.SuppleSkill != "0")
        {

            UISystem.Instance.CreateMessageBox("GUI/StrengthenRoom/Equip/SkillResonance", (layer) =>
            {
                layer.GetComponent<SkillResonance>().init(userEquip.SuppleSkill, null, skill_Num, 0, false);
            });
        }
    }
    void clickSkill3()
    {
        if (userEquip != null && userEquip.SkillNew != "0")
        {

            UISystem.Instance.CreateMessageBox("GUI/StrengthenRoom/Equip/SkillResonance", (layer) =>
            {
                layer.GetComponent<SkillResonance>().init(userEquip.SkillNew, null, skill_Num, 0, false);
            });
        }
    }
}
