/*
 * Shows the level and gem requirements for founding a legion and sends the trimmed name the player
 * typed to the server's create action, as long as the sensitive-word filter finds nothing in it.
 * On success it takes the gem cost from the local cash, tells the tab control, and destroys this
 * window. Init must run first, because it stores the tab-control object used for the loading
 * indicator and the success call.
 */
using UnityEngine;

public class CreateLegion : MonoBehaviour {

    public GameObject m_objLimit;
    public UIInput m_InputLegionName;
    private GameObject m_objTabs;
    public void Init(GameObject obj)
    {
        m_objTabs = obj;
        // The label's placeholders are filled in this order: the level limit first, then the gem
        // limit.
        m_objLimit.GetComponent<StringIDLabel>().Format(Singleton<LegionSetting>.Instance.create_level_limit().ToString(), Singleton<LegionSetting>.Instance.Gem_Limit().ToString());
    }
    void OnClickCreate()
    {
        string strName = m_InputLegionName.text;
        strName = strName.Trim();
        // A non-empty result from the filter means the name contains a blocked word, so the player
        // sees a message box and no request is sent.
        if (!string.IsNullOrEmpty(LanguageSystem.Instance.Sensitive.GetSensitiveString(strName)))
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) =>
            {
                AlphaBox scriptBox = layer.GetComponent<AlphaBox>();
                scriptBox.Init("sensitive_filter", "dialog_sclose");
            });
            return;
        }
        
                WWWForm form = new WWWForm();
                form.AddField("Name", strName);
                GameServer.Instance.Request("legion.php?do=Create", form, OnAckCreate);
                UISystem.Instance.StartLoading(m_objTabs);
  	}

    void OnClickCancel()
    {
        Destroy(this.gameObject);
    }
	
    void OnAckCreate(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(m_objTabs);

    	if (res.NetError == true || res.Success == false)
    	{
            return;
        }

        // Cash is reduced by the configured gem limit, not by a value from the response; for
        // example, a limit of 500 and cash of 1200 leaves 700.
        UserData.Instance.Info.Cash -= int.Parse(Singleton<LegionSetting>.Instance.Gem_Limit().ToString());

        m_objTabs.GetComponent<LegionTabControl>().CreateLegionSucess();
    	Destroy(this.gameObject);
    }
}
