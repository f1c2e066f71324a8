/*
 * Nickname setup screen where the player picks a sex and a name and sends them to the server.
 * OnLoad loads the surname, male and female name tables in sequence and reports lost point 1. For
 * the "chs" language the name comes only from the random generator; elsewhere the player types it.
 * OnClickStart filters and submits the name, and OnAckEnterGame records the login, reports lost
 * point 2 and returns to the previous window with OnSetNicknameFinished.
 */
using System;
using UnityEngine;
using LitJson;

public class SetNickInterface : UIWindow
{
    public UITexture m_objWomanBackground;
    public UITexture m_objManBackground;
    public UILabel m_objIconSex;
    public UIInput m_objName;
    public UILabel m_objName_Label;
    public UIInput m_objCode;
    public GameObject m_objRandomButton;
    public GameObject m_objLeft;
    public GameObject m_objRight;

    public float m_fKeyboardHeight = 250;

    private JsonData m_objLastNameTable;
    private JsonData m_objManNameTable;
    private JsonData m_objWomanNameTable;

    private int m_n32Sex = 0;

    protected override void OnLoad(UISystem.Navigation op)
    {
        m_objCode.text = "";
        if(GameClient.Instance.m_strLanguage == "chs")
            m_objRandomButton.SetActive(true);

        string filename = GameClient.Instance.m_strLanguage + @"/last_name_" + GameClient.Instance.m_strLanguage;
        // Each table loads only after the previous one has loaded. A missing asset stops the chain
        // and leaves the later tables null, so OnClickRandom does nothing.
        ResourceSystem.LoadAsync("Localization/" + filename, (asset) =>
        {
            if (asset == null)
                return;

            TextAsset obj = asset as TextAsset;

            m_objLastNameTable = JsonMapper.ToObject(obj.text);
            Resources.UnloadAsset(obj);

            filename = GameClient.Instance.m_strLanguage + @"/man_name_" + GameClient.Instance.m_strLanguage;
            ResourceSystem.LoadAsync("Localization/" + filename, (asset1) =>
            {
                if (asset1 == null)
                    return;

                obj = asset1 as TextAsset;

                m_objManNameTable = JsonMapper.ToObject(obj.text);
                Resources.UnloadAsset(obj);

                filename = GameClient.Instance.m_strLanguage + @"/woman_name_" + GameClient.Instance.m_strLanguage;
                ResourceSystem.LoadAsync("Localization/" + filename, (asset2) =>
                {
                    if (asset2 == null)
                        return;

                    obj = asset2 as TextAsset;

                    m_objWomanNameTable = JsonMapper.ToObject(obj.text);
                    Resources.UnloadAsset(obj);

                    // Draws the first random name once all three tables are in.
                    if (GameClient.Instance.m_strLanguage == "chs")
                        OnClickRandom();
                });
            });
        });

        // This runs before the tables above have loaded. For "chs" it calls OnClickRandom at once,
        // which does nothing until all tables are in; the last load then draws the name.
        OnClickMan();
        // Typing is allowed only outside "chs"; there the name comes from OnClickRandom.
        if (GameClient.Instance.m_strLanguage != "chs")
            m_objName.enabled = true;
        else
            m_objName.enabled = false;

        WWWForm form = new WWWForm();
        form.AddField("LostPoint", "1");
        GameServer.Instance.Request("user.php?do=EditLostPoint", form, OnAckLostPoint);
    }

    private void OnAckLostPoint(GameServer.Response res)
    {
        DebugLog.Log("Receive Lost Point ");
    }

    void Update()
    {
    }

    private void OnClickStart()
    {
        // Names that are blank or only whitespace are ignored.
        if (string.IsNullOrEmpty(m_objName_Label.text.Trim()))
            return;

        string strNickName = m_objName_Label.text.Trim();

        // A non-empty result from the sensitive-word check rejects the name with a message box,
        // and nothing is sent.
        if (!string.IsNullOrEmpty(LanguageSystem.Instance.Sensitive.GetSensitiveString(strNickName)))
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
            {
                layer.GetComponent<AlphaBox>().Init("sensitive_filter", "dialog_sclose");
            });
                
            return;
        }

        WWWForm form = new WWWForm();
        form.AddField("NickName", m_objName_Label.text);
        // The invite code is sent only when one is stored.
        if (!string.IsNullOrEmpty(UserPassportData.Invitation))
            form.AddField("InviteCode", UserPassportData.Invitation);
        form.AddField("Sex", m_n32Sex.ToString());
        GameServer.Instance.Request("user.php?do=EditNickName", form, OnAckEnterGame);
        UISystem.Instance.StartLoading(gameObject);
    }

    private void OnAckEnterGame(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);

        // On failure the name is cleared so the player must choose again.
        if(!res.Success)
        {
            m_objName_Label.text = "";
            return;
        }      

        if(GameClient.Instance.hasPlatform(GameClient.AuthPlatform.ANDROID_QUICK) || GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.ANDROID_QUICK_Mi)
        {
            Debug.Log("SetNickInterface isCreateRole true");
            PluginConnect.Instance.isCreateRole = true;
        }

        // Records on this device that a game account has been entered.
        PlayerPrefs.SetString("loginedGame", "true");
        PlayerPrefs.Save();

        WWWForm form = new WWWForm();
        form.AddField("LostPoint", "2");
        GameServer.Instance.Request("user.php?do=EditLostPoint", form);

        // Backward returns the window now on top, which is told that the nickname is set.
        UISystem.Instance.Backward(gameObject).SendMessage("OnSetNicknameFinished");

        DebugLog.LogWarning("--------Register-----------");
    }

    private void OnClickWoman()
    {
        m_n32Sex = 1;
        // The unselected sex's background is dimmed to grey and the chosen one shows at full
        // colour.
        m_objManBackground.color = new Color(0.3764706f, 0.3764706f, 0.3764706f, 1f);
        m_objWomanBackground.color = new Color(1f, 1f, 1f, 1f);

        if (GameClient.Instance.m_strLanguage == "chs")
            m_objIconSex.text = "昵称[女]";
        else
            m_objIconSex.text = "Name";

        if (GameClient.Instance.m_strLanguage == "chs")
            OnClickRandom();
    }

    private void OnClickRandom()
    {
        // Needs all three tables; until they load, clicks and calls do nothing.
        if (m_objLastNameTable == null || m_objManNameTable == null || m_objWomanNameTable == null)
            return;

        // Random.Range with int bounds excludes the maximum, so the index covers every entry and
        // never overruns.
        string objName = m_objLastNameTable["name"][UnityEngine.Random.Range(0,
            m_objLastNameTable["name"].Count)].ToString();

        // For "chs" the surname is dropped, so the name is a given name from the sex's table plus
        // the UID's hash code as text. Other languages get surname plus given name with no suffix.
        if (GameClient.Instance.m_strLanguage == "chs")
            objName = "";

        if (m_n32Sex == 0)
            objName += m_objManNameTable["name"][UnityEngine.Random.Range(0, m_objManNameTable["name"].Count)].ToString();
        else
            objName += m_objWomanNameTable["name"][UnityEngine.Random.Range(0, m_objWomanNameTable["name"].Count)].ToString();

        string objCode = GameClient.Instance.UserInfo_UID.GetHashCode().ToString();

        if (GameClient.Instance.m_strLanguage != "chs")
            objCode = "";

        m_objName_Label.text = objName + objCode;
    }

    private void OnClickMan()
    {
        // Sex 0 is male and 1 is female; this value is sent with the nickname.
        m_n32Sex = 0;
        if (GameClient.Instance.m_strLanguage == "chs")
            m_objIconSex.text = "昵称[男]";
        else
            m_objIconSex.text = "Name";
        m_objWomanBackground.color = new Color(0.3764706f, 0.3764706f, 0.3764706f, 1f);
        m_objManBackground.color = new Color(1f, 1f, 1f, 1f);

        if (GameClient.Instance.m_strLanguage == "chs")
            OnClickRandom();
    }
}
