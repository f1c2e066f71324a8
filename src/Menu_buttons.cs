/*
 * Toggles one side-menu entry between its chosen and unchosen looks: it loads the matching
 * localised text texture, and shows the background and the entry's panel only while chosen.
 */
using UnityEngine;
/// <summary>
/// 主页、卡片等设置页的左侧菜单栏，分封面、城市、曲目
/// </summary>
public class Menu_buttons : MonoBehaviour
{
    public GameObject m_objBackground;
    public GameObject m_pobjPanel;
    private UITexture m_texText;
    private bool m_chose;
    private string choseName = "";
    private string unChoseName = "";
    public bool SelectedThis
    {
        get { return m_chose; }
        set
        {
            m_chose = value;
            ChangeState(m_chose);
        }
    }
    /// <summary>
    /// The chosen texture name comes from the Texture child. The unchosen name inserts "_hui" after
    /// the first '_'-separated part, so "menu_home" becomes "menu_huihome"; the name needs at least
    /// one '_'. The stored flag is then reapplied.
    /// </summary>
    void Start()
    {
        m_texText = transform.Find("Texture").GetComponent<UITexture>();
        choseName = m_texText.mainTexture.name;
        string[] n = choseName.Split('_');
        unChoseName = n[0] + "_hui" + n[1];
        SelectedThis = m_chose;
    }

    private void ChangeState(bool state)
    {

        m_chose = state;
        // Until Start has filled both names, the setter only stores the flag, and Start applies it
        // later.
        if (string.IsNullOrEmpty(choseName) || string.IsNullOrEmpty(unChoseName)) return;
        if (m_pobjPanel != null)
        {
            m_pobjPanel.SetActive(state);
        }
        if (m_chose)
        {
            m_objBackground.SetActive(true);
            // The path is "Localization/<language>/textures/text/<name>".
            ResourceSystem.LoadAsync("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/" + choseName,
                    (a) => { m_texText.mainTexture = a as Texture2D; });

        }
        else
        {
            m_objBackground.SetActive(false);
            ResourceSystem.LoadAsync("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/" + unChoseName,
                    (a) => { m_texText.mainTexture = a as Texture2D; });
        }
    }
}
