/*
 * Builds the bonus panel for the strength bonuses (index 0) or the score bonuses (index 1) from
 * the lists decoded in ExplorersController. Init picks the list, grid, labels and title texture
 * for the chosen kind, then sorts each entry by card ID into an equipment row or a card row. Each
 * row is then padded with empty slots up to a fixed count, and both grids are told to reposition.
 * Clicking a card's skill goes through OnClickSkill, which opens the shared skill detail view.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ExplorersAddition : UIWindow {
    protected override void OnLoad(UISystem.Navigation op) {
    }

    private string m_strStrengthId = "ui_Explorers_StrengthAddition";
    private string m_strScoreId = "ui_Explorers_ScoreAddition";
    private string m_strStrengthEquipId = "ui_Explorers_StrengthAddition_Equip";
    private string m_strScoreEquipId = "ui_Explorers_ScoreAddition_Equip";
    private string m_strStrengthTexture = "text_qiangdujiacheng";
    private string m_strScoreTexture = "text_jifenjiachang";

    /// <summary>
    /// Call once per window. Any index other than 1 falls through to the strength branch. Card rows
    /// hold 5 slots for score and 4 for strength, and the equipment row always holds 3. Example:
    /// strength with two cards and one equipment entry gives two real cards plus two blank cards,
    /// and one equipment item plus two blank equipment slots.
    /// </summary>
    public void Init(int index) {
        List<MissionAddition> lstAddition;
        int shownItemCount = 0;
        int shownEquipCount = 3;
        Transform targetGrid;
        string labelId;
        string labelEquipId;
        //0是力量,1是分数
        if (index == 1) {
            lstAddition = ExplorersController.Instance.ScoreAddtions;
            shownItemCount = 5;
            targetGrid = m_tranScoreGrid;
            labelId = m_strScoreId;
            labelEquipId = m_strScoreEquipId;
            m_tranScoreGrid.gameObject.SetActive(true);
            m_tranStrengthGrid.gameObject.SetActive(false);
            // The title texture loads asynchronously from the language folder of the current
            // client, so the title stays unchanged until the callback runs.
            ResourceSystem.LoadAsync("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/" + m_strScoreTexture, (tex) => {
                m_texTitle.mainTexture = tex as Texture2D;
            });
        }
        else {
            lstAddition = ExplorersController.Instance.StrengthAdditions;
            shownItemCount = 4;
            targetGrid = m_tranStrengthGrid;
            labelId = m_strStrengthId;
            labelEquipId = m_strStrengthEquipId;
            m_tranScoreGrid.gameObject.SetActive(false);
            m_tranStrengthGrid.gameObject.SetActive(true);
            ResourceSystem.LoadAsync("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/" + m_strStrengthTexture, (tex) => {
                m_texTitle.mainTexture = tex as Texture2D;
            });
        }
        // The label keys are switched on the existing StringIDLabel components rather than by
        // setting the text directly.
        m_labelAddition.GetComponent<StringIDLabel>().stringID = labelId;
        m_labelAdditionEquip.GetComponent<StringIDLabel>().stringID = labelEquipId;
        int itemShownCount = 0;
        int equipShownCount = 0;
        for (int i = 0; i < lstAddition.Count; i++) {
            //装备
            if (int.Parse(lstAddition[i].CardId) > 20000) {
                Instantiate(m_objAdditionEquip, m_tranEquipGrid).GetComponent<ExplorersAdditionEquip>().Init(lstAddition[i]);
                equipShownCount += 1;
            }
            else {
                Instantiate(m_objAdditionItem, targetGrid).GetComponent<ExplorersAdditionCard>().Init(lstAddition[i], OnClickSkill);
                itemShownCount += 1;
            }

        }
        // Pads the row only up to the slot count; if there are more real cards than slots, no
        // blanks are added and the row grows.
        for (int i = itemShownCount; i < shownItemCount; i++) {
            // A null addition makes ExplorersAdditionCard.Init return at once, so the prefab stays
            // an empty slot.
            Instantiate(m_objAdditionItem, targetGrid).GetComponent<ExplorersAdditionCard>().Init(null, null);
        }
        for (int i = equipShownCount; i < shownEquipCount; i++) {
            // Blank equipment slots are plain prefab copies whose Init is never called.
            Instantiate(m_objAdditionEquip, m_tranEquipGrid);
        }
        // Both grids are repositioned because the children were just added with default positions.
        m_tranEquipGrid.GetComponent<UIGrid>().repositionNow = true;
        targetGrid.GetComponent<UIGrid>().repositionNow = true;
    }
    /// <summary>
    /// Receives the skill chosen on a card and shows the detail object with a fixed second argument
    /// of "0".
    /// </summary>
    private void OnClickSkill(SkillData skill) {
        m_objShowDetails.SetActive(true);
        m_objShowDetails.GetComponent<ExplorersSkillDetails>().Init(skill, "0");
    }

    private void Backward() {
        UISystem.Instance.Backward(gameObject);
    }
    public GameObject m_objShowDetails;                                  //技能详细页面
    public GameObject m_objAdditionItem;                                  //加成项目的预设物
    public GameObject m_objAdditionEquip;                                 //加成装备的预设物 
    public UILabel m_labelAddition;                                      //加成文字
    public UILabel m_labelAdditionEquip;                                 //装备加成文字  
    public UITexture m_texTitle;                                          //title的文字贴图
    public Transform m_tranStrengthGrid;                                        //力量grid
    public Transform m_tranScoreGrid;                                           //分数grid
    public Transform m_tranEquipGrid;                                           //装备的grid
}
