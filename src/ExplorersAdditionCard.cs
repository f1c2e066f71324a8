/*
 * Shows one bonus card slot. Init looks up the card from the addition's CardId and, depending on
 * the addition's Type, fills either the strength part (skill name and icon) or the score part
 * (points). It then creates a small clickable card object under the rune parent. The skill set in
 * the strength branch is what OnClickShowSkill later hands back through the stored callback.
 */
using System;
using UnityEngine;

public class ExplorersAdditionCard: MonoBehaviour {
    public GameObject m_objStrengthAddition;

    public UITexture m_texSkillIcon;

    public GameObject m_btnSkillDetail;

    public UILabel m_labelStregth;

    public GameObject m_objScoreAddition;

    public GameObject m_spriteIcon;

    public UILabel m_labelScore;

    public Transform m_tranCardRuneParent;

    /// <summary>
    /// Kept from Init and called with the strength skill when the skill detail is requested.
    /// </summary>
    private Action<SkillData> CallBack;
    private MissionAddition missionAddition;
    private SkillData skill;
    /// <summary>
    /// A null addition leaves the slot blank. A null callback keeps any earlier one. An unknown
    /// card ID stops before any part is shown. Type 2 means strength and type 1 means score; any
    /// other type still builds the card image.
    /// </summary>
    public void Init(MissionAddition addition, Action<SkillData> callback = null) {
        if (addition == null) {
            return;
        }
        if (callback != null) {
            CallBack = callback;
        }
        missionAddition = addition;
        string cardId = missionAddition.CardId;
        CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(cardId);
        if(cardData == null) {
            return;
        }
        if(addition.Type == 2) {
            InitStrength();
        }
        else if(addition.Type == 1) {
            InitScore();
        }
        CardObject card = CardObject.Create(CardObject.Type.Small, m_tranCardRuneParent);
        UIButtonMessage btnMessage = card.gameObject.AddComponent<UIButtonMessage>();
        // The collider takes its size from the card texture's local scale so that the click area
        // matches the visible card.
        card.gameObject.AddComponent<BoxCollider>().size = card.GetComponentInChildren<UITexture>().transform.localScale;
        btnMessage.target = card.gameObject;
        // The button message is aimed at the card object itself, which must handle OnClickCard.
        btnMessage.functionName = "OnClickCard";
        card.Init(cardData, 0);
    }

    private void InitStrength() {
        m_objStrengthAddition.SetActive(true);
        m_objScoreAddition.SetActive(false);
        // Names of 6 or more characters are cut to their first 6 characters plus "..."; a
        // 9-character name shows 6 characters and the dots.
        int count = 6;//字数
        // Value holds the skill ID for strength bonuses, and the resolved skill is kept for
        // OnClickShowSkill.
        skill = Singleton<SkillDataBase>.Instance.GetSkillData(missionAddition.Value);
        string name = skill.Name;
        string strName = string.Empty;
        if (name.Length < count) {
            strName = name;
        }
        else {
            strName = name.Substring(0, count);
            strName += "...";
        }
        m_labelStregth.text = strName;
        // The icon is chosen by skill category and set when the asynchronous load returns.
        ResourceSystem.LoadAsync("UIAtlas/CardRuneObject/icon_skill_" + skill.SkillCategory.ToString(), (a) => {
            m_texSkillIcon.mainTexture = a as Texture2D;
        });
    }

    private void InitScore() {
        m_objStrengthAddition.SetActive(false);
        m_objScoreAddition.SetActive(true);
        m_spriteIcon.SetActive(true);
        m_labelScore.gameObject.SetActive(true);
        // For score bonuses Value is the bonus itself, shown with a leading plus.
        m_labelScore.text = "+" + missionAddition.Value;
    }

    /// <summary>
    /// Does nothing until a strength bonus has set the skill.
    /// </summary>
    private void OnClickShowSkill() {
        if (skill == null) {
            return;
        }
        CallBack(skill);
    }
}
