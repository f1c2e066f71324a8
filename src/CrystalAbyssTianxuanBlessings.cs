/*
 * Window describing the current destiny card setup, read entirely from
 * UserAbyssData.abyssData.destiny_card_config in OnLoad. The first module shows the resource rate
 * and one card per resource id. The second shows the enhance spell's short description and one
 * card per enhance id. The footer shows the challenge end time converted to the realm time zone.
 * Cards come from one prefab through CreatCardObj, and the close and rule buttons navigate back or
 * open the shared rule box.
 */
using LitJson;
using UnityEngine;

public class CrystalAbyssTianxuanBlessings : UIWindow
{
    public UILabel m_endtime;
    public UILabel m_moudle1_title;
    public UILabel m_moudle1_info;
    public UIGrid  m_moudle1_grid;
    public UILabel m_moudle2_title;
    public UILabel m_moudle2_info;
    public UIGrid  m_moudle2_grid;
    public GameObject m_obj_cardPrefab;

    protected override void OnLoad(UISystem.Navigation op)
    {
        m_moudle1_info.text = Common.FillString(
                                LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_TianxuanBlessingInfoOne"),
                                UserAbyssData.abyssData.destiny_card_config.resource_rate.ToString());
        for(int i = 0; i < UserAbyssData.abyssData.destiny_card_config.resource_cards.Count; i++)
        {
            CreatCardObj(UserAbyssData.abyssData.destiny_card_config.resource_cards[i].ToString(), m_moudle1_grid);
        }

     
        // The enhance spell id is looked up as a string, and its SimpleDesc is used directly.
        SkillData skill_data = Singleton<SkillDataBase>.Instance.GetSkillData(UserAbyssData.abyssData.destiny_card_config.enhance_spell.ToString());
        m_moudle2_info.text = skill_data.SimpleDesc;

        for (int i = 0; i < UserAbyssData.abyssData.destiny_card_config.enhance_cards.Count; i++)
        {
            CreatCardObj(UserAbyssData.abyssData.destiny_card_config.enhance_cards[i].ToString(), m_moudle2_grid);
        }

        // The end time is shifted to the realm time zone before being formatted as yyyy/MM/dd
        // HH:mm.
        System.DateTime sta = TimeProc.ToRealmTimeZone(UserAbyssData.abyssData.challenge_end_time);
        var enddate = sta.ToString("yyyy/MM/dd HH:mm");
        SetEndTime(enddate);
    }

    private void SetEndTime(string time)
    {
        m_endtime.text = Common.FillString(
                        LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_currentPeriodEndTime"), 
                        time);
    }

    private void CreatCardObj(string CardId, UIGrid Grid)
    {
        // Each call appends a new child to the grid; existing children are not cleared.
        GameObject Card = GameObject.Instantiate(m_obj_cardPrefab);

        // After reparenting, the local transform is reset so the card starts at the grid origin
        // with unit scale before the grid lays it out.
        Card.transform.parent = Grid.transform;
        Card.transform.localPosition = Vector3.zero;
        Card.transform.localScale = Vector3.one;
        Card.transform.localEulerAngles = Vector3.zero;

        // Requests a layout pass from the grid rather than placing the card here.
        Grid.repositionNow = true;

        Card.GetComponent<CrystalAbyssCardElement>().setCardID(CardId);
    }

    public void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject);
    }

    public void OnClickRule()
    {
        // Opens the common rule box with this window's rule type.
        UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/CommonRole", delegate (UIMessageBox layer)
        {
            layer.GetComponent<CommonRole>().init(UIUserRuleConfig.RuleType.CrystalAbyssTianxuanBlessings);
        });
    }
}
