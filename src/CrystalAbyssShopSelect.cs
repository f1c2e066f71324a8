/*
 * Tab for one shop grade. Init shows either the unlock time (when the grade is locked) or the
 * unlock depth, greys the tab out and shows the lock icon while locked. Clicking an unlocked tab
 * sends SelectShopGrade upwards with the tab itself. Active and UnActive swap the tab sprite and
 * recolour the stored texts.
 */
using UnityEngine;

public class CrystalAbyssShopSelect : MonoBehaviour {

    public AbyssServiceController.CargpSingleData m_data;

    /// <summary>
    /// 等级
    /// </summary>
    public UILabel m_grade;
    private string m_grade_str;
    /// <summary>
    /// 名称
    /// </summary>
    public UILabel m_name;
    /// <summary>
    /// Language key set on the object; Init resolves it into the displayed name.
    /// </summary>
    public string m_name_strID;
    private string m_name_str;

    public GameObject m_lock;

    private bool islocked{ get; set; }

    public int m_index { get; set; }

    public UISprite m_select;

    public void Init(int _index, AbyssServiceController.CargpSingleData data)
    {
        m_index = _index;
        m_data = data;

        // Only config state 1 counts as locked.
        islocked = data.config.state == 1;

        if (islocked)
        {
            System.DateTime unlock_time = data.config.unlock_time;
            // A locked tab shows its unlock moment as yyyy/MM/dd HH:mm instead of a depth.
            string _time = string.Format("{0:D4}/{1:D2}/{2:D2} {3:D2}:{4:D2}", unlock_time.Year, unlock_time.Month, unlock_time.Day, unlock_time.Hour, unlock_time.Minute);
            m_grade_str = _time;
        }
        else
        {
            m_grade_str = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_Depth"), data.config.unlock_level.ToString());
        }  
        m_name_str = LanguageSystem.Instance.IDTable.GetUIString(m_name_strID);

        m_grade.text = m_grade_str;
        m_name.text = m_name_str;

        Common.setGrayColor(m_select.gameObject, islocked);
        m_lock.SetActive(islocked);

        // Locked tabs keep a grey tint. Unlocked ones start in the unselected look, so Active must
        // be called to highlight one.
        if (islocked)
        {
            m_grade.color = new Color(138/255.0f, 143/255.0f, 148/255.0f);
            m_name.color = new Color(138 / 255.0f, 143 / 255.0f, 148 / 255.0f);
        }
        else
        {
            UnActive();
        }
    }

    public void OnClickSelf()
    {
        if (islocked)
        {
            return;
        }
        SendMessageUpwards("SelectShopGrade", this);
    }

    public void Active() 
    {
        m_select.spriteName = "btn_xuanzhongyeqian";
        // Wraps the cached strings in NGUI [RRGGBB]...[-] colour markup rather than changing the
        // label colour.
        m_grade.text = "[7F5013]" + m_grade_str + "[-]";
        m_name.text = "[7F5013]" + m_name_str + "[-]";
    }

    public void UnActive() 
    {
        m_select.spriteName = "btn_weixuanzhongyeqian";
        m_grade.text = "[F8DCB3]" + m_grade_str + "[-]";
        m_name.text  = "[F8DCB3]" + m_name_str + "[-]";
    }
}
