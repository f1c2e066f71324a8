/*
 * Icon for one welfare or award entry. Init reads the award kind and value from JSON that holds
 * either AwardType/AwardValue or WelfareType/WelfareId. Kinds 1 and 2 show a lazily created card
 * or rune head that is reused on later calls. Kinds 3 to 5 show a currency sprite with a label of
 * the form "name x amount". OnClickHead opens the details window for whichever card or rune head
 * is active.
 */
using UnityEngine;

public class WelfareAward : MonoBehaviour {

    public GameObject m_objNormalFrame;
    public UISprite m_sprCurrency;
    public Transform m_tranCardRuneParent;
    //点击显示title
    public UILabel m_labName;
    CardObject m_cardObj;
    RuneObject m_runeObj;
	public void Init(LitJson.JsonData data)
    {
        // Every call resets to the plain frame and currency sprite and hides both heads, so a
        // reused icon carries no head over from its previous award.
        m_objNormalFrame.SetActive(true);
        m_sprCurrency.gameObject.SetActive(true);
        if (m_cardObj)
            m_cardObj.gameObject.SetActive(false);
        if (m_runeObj)
            m_runeObj.gameObject.SetActive(false);
        // AwardType wins over WelfareType. When neither key is present the kind is "", which
        // matches no case.
        string strKind = data.Contains("AwardType") ? data["AwardType"].ToString() : (data.Contains("WelfareType") ? data["WelfareType"].ToString() : "");
        string strId = data.Contains("AwardValue") ? data["AwardValue"].ToString() : (data.Contains("WelfareId") ? data["WelfareId"].ToString() : "");
        switch (strKind)
        {
            case "1": //卡牌
                {
                    m_sprCurrency.gameObject.SetActive(false);
                    CardData cd = Singleton<CardDataBase>.Instance.GetCardForID(strId);
                    // An unknown card id leaves the normal frame showing with the currency sprite
                    // hidden.
                    if (cd == null) break;
                    m_objNormalFrame.SetActive(false);
                    // The head is created only once and then only shown again, so repeated Init
                    // calls reuse it.
                    if (!m_cardObj)
                    {
                        m_cardObj = CardObject.Create(CardObject.Type.Head, m_tranCardRuneParent);
                        m_cardObj.independentPanel = false;
                    }
                    else
                    {
                        m_cardObj.gameObject.SetActive(true);
                    }
                    m_cardObj.Init(cd);
                    if (m_labName)
                        m_labName.text = cd.CardName;
                    break;
                }
            case "2"://宝石
                {
                    m_sprCurrency.gameObject.SetActive(false);
                    RuneData rd = Singleton<RuneDataBase>.Instance.GetRuneForID(strId);
                    if (rd == null) break;
                    m_objNormalFrame.SetActive(false);
                    if (!m_runeObj)
                    {
                        m_runeObj = RuneObject.Create(RuneObject.Type.Head, m_tranCardRuneParent);
                        m_runeObj.independentPanel = false;
                    }
                    else
                    {
                        m_runeObj.gameObject.SetActive(true);
                    }
                    m_runeObj.Init(rd);
                    if (m_labName)
                        m_labName.text = rd.RuneName;
                    break;
                }
            case "3"://元婴
                {
                    // For kinds 3 to 5, strId is an amount, e.g. AwardValue 500 gives a label of
                    // the form "<localized name>x500".
                    m_sprCurrency.spriteName = "icon_piece_1";
                    if (m_labName)
                        m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_3") + "x" + strId;
                    break;
                }
            case "4":
                {
                    m_sprCurrency.spriteName = "icon_coin_1";
                    if (m_labName)
                        m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("dungeonAward1") + "x" + strId;
                    break;
                }
            case "5":
                {
                    m_sprCurrency.spriteName = "icon_dimond_2";
                    if (m_labName)
                        m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("Award_2") + "x" + strId;
                    break;
                }
        }
    }
    void OnClickHead()
    {
        // The card head is checked first. The rune head opens only when no card head is active.
        if (m_cardObj && m_cardObj.gameObject.activeSelf)
        {
            CardRuneDetailsWindow.ShowBaseCard(m_cardObj.baseCardData);
        }
        else if (m_runeObj && m_runeObj.gameObject.activeSelf)
        {
            CardRuneDetailsWindow.ShowBaseRune(m_runeObj.baseRuneData);
        }
    }
}
