/*
 * Fills one equipment bonus slot: it resolves the equipment from the addition's CardId, shows
 * either a score bonus or a formatted strength line for the bonus type, then sets the equipment
 * name and loads its icon.
 */
using UnityEngine;

public class ExplorersAdditionEquip: MonoBehaviour {
    public GameObject m_objStrengthAddtion;

    public GameObject m_objScoreAddition;

    public UITexture m_texEquipIcon;

    public UILabel m_labelEquipName;

    public UILabel m_labelStrengthLabel;

    public UILabel m_labelScoreLabel;


    /// <summary>
    /// Returns with the slot blank if the addition is null or no equipment matches the card ID.
    /// </summary>
    public void Init(MissionAddition addition) {
        if (addition == null) {
            return;
        }
        EquipData data = Singleton<EquipDataBase>.Instance.GetEquipForCardId(addition.CardId);
        if (data == null) {
            return;
        }
        if (addition.Type == 1) {
            m_objScoreAddition.SetActive(true);
            m_objStrengthAddtion.SetActive(false);
            m_labelScoreLabel.text = "+" + addition.Value;
        }
        else if (addition.Type == 2) {
            m_objScoreAddition.SetActive(false);
            m_objStrengthAddtion.SetActive(true);
            // For strength bonuses Value is a skill ID; if the skill is unknown, the strength part
            // is shown without its text being set.
            SkillData skill = Singleton<SkillDataBase>.Instance.GetSkillData(addition.Value);
            if (skill != null) {
                m_labelStrengthLabel.GetComponent<StringIDLabel>().stringID = "Explorers_Equip_Label";
                // Fills the "Explorers_Equip_Label" template with the skill name and the optional
                // times field, which may be null.
                m_labelStrengthLabel.GetComponent<StringIDLabel>().Format(skill.Name, addition.Times);
            }
        }
        m_labelEquipName.gameObject.SetActive(true);
        m_labelEquipName.text = data.Name;
        // The icon object is activated only once the texture has loaded, so it stays hidden until
        // then.
        ResourceSystem.LoadAsync("Imgs/Equips/Equip_" + data.ImageId, (tex) => {
            m_texEquipIcon.gameObject.SetActive(true);
            m_texEquipIcon.mainTexture = tex as Texture2D;
        });
    }
}
