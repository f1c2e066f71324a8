/*
 * Shows a store card: the card id is looked up in the card database, the name, attack, HP and race
 * labels are filled, one head-style card object is created once under a parent transform, and a
 * click opens a detail window. The four-argument SetCardID stores level and skill strings, then
 * calls the two-argument one as a non-fragment.
 */
using UnityEngine;
using UI;

public class StoreCard : MonoBehaviour
{
    string m_strID;
    public Transform m_transCardParent;
    public StringIDLabel m_labelRace;
    public UILabel m_labelAtk;
    public UILabel m_labelHp;
    public UILabel m_labelName;
    public StringIDLabel m_labelTxt1;

    CardObject m_cardObj;
    bool m_isFrag;
    int _level;
    void Awake()
    {
        m_labelTxt1.stringID = "种族:";
    }

    string _skillNew = "";
    string _basicSkill = "";

    public void SetCardID(string id, int level, string skillNew = "", string basicSkill = "")
    {
        // These are set before delegating because the contract check below reads _level.
        _level = level;
        _skillNew = skillNew;
        _basicSkill = basicSkill;
        SetCardID(id,false);
    }
    /// <summary>
    /// 设置卡牌内容id
    /// </summary>
    public void SetCardID(string id, bool isFrag)
    {
        m_strID = id;
        CardData cardData =Singleton<CardDataBase>.Instance.GetCardForID(id);
        if(cardData != null && cardData.isContract)
        {
            // Contract cards keep level 15, and any other level becomes 10; for example, level 3
            // is shown as 10.
            if(_level != 15)
            {
                _level = 10;
            }
            m_labelTxt1.gameObject.SetActive(false);
            m_labelRace.gameObject.SetActive(false);
        }
        if (cardData == null)
        {
            return;
        }
        if (isFrag)
        {
            m_labelName.text = cardData.CardName + LanguageSystem.Instance.IDTable.GetUIString("chip");
        }
        else
        {
            m_labelName.text = cardData.CardName;
        }
        // The first array entries are shown as the card's base attack and HP.
        m_labelAtk.text = cardData.AttackArray[0].ToString();
        m_labelHp.text = cardData.HpArray[0].ToString();
        string race;
        // Codes 98 and 99 both map to items, and any unlisted code falls back to the "kindom"
        // string id.
        switch (cardData.Race)
        {
            case "1":
                race = "kindom";
                break;
            case "2":
                race = "senlin";
                break;
            case "3":
                race = "manghuan";
                break;
            case "4":
                race = "hell";
                break;
            case "5":
                race = "mozu";
                break;
            case "98":
            case "99":
                race = "items";
                break;
            default:
                race = "kindom";
                break;
        }
        m_labelRace.stringID = race;

        this.m_isFrag = isFrag;

        // The card object is created on the first call and reused afterwards, with its UIPanel
        // component removed.
        if (m_cardObj == null) {
            m_cardObj = CardObject.Create(CardObject.Type.Head, m_transCardParent);
            GameObject.Destroy(m_cardObj.GetComponent<UIPanel>());
        }

        m_cardObj.Init(cardData, 0);
        m_cardObj.isFragment = isFrag;
        m_cardObj.showWait = false;
    }

    async void OnClickCard()
    {
        var result = await CardRuneDetailsWindow.ShowBaseCard(m_strID, _level, _skillNew, _basicSkill)
            ;
        // The window's card takes the fragment flag saved by the last SetCardID call.
        result.isFragment = m_isFrag;
    }
}
