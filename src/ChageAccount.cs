/*
 * Account switcher dialog. Init rebuilds a grid of AccountElement rows from a list of passports,
 * leaving out the current account, and then clicks the first row to preselect it. A row click
 * comes back through OnClickAccountElement, which stores the target id and broadcasts
 * OnSelectServer so that only that row stays highlighted. OnClickOk logs out, closes the box and
 * writes the chosen passport. OnClickExitGame either quits at once through the platform plugin or
 * asks for confirmation before logging out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChageAccount : UIMessageBox
{
    public GameObject m_objAccountElement;
    public UIGrid m_objGrids;

    public UILabel m_labCurAccount;
    public UILabel m_labTarAccount;

    Dictionary<string, LitJson.JsonData> m_GameServers = new Dictionary<string, LitJson.JsonData>();

    string m_strSelectID = "";

    public List<LitJson.JsonData> _lists = new List<LitJson.JsonData>();

    public delegate void OnSelectAccount(LitJson.JsonData passport);
    private OnSelectAccount m_CallBack;

    public void SetSelect(string id)
    {
        m_strSelectID = id;
    }

    public void Init(List<LitJson.JsonData> lists, OnSelectAccount callback)
    {
        _lists = lists;
        // The count is read once because Destroy leaves the children in place until the frame
        // ends.
        for (int i = 0, j = m_objGrids.transform.childCount; i < j; i++)
        {
            GameObject.Destroy(m_objGrids.transform.GetChild(i).gameObject);
        }

        // Detaching drops childCount to zero at once, so the later childCount check and
        // GetChild(0) see only the rows built below.
        m_objGrids.transform.DetachChildren();

        m_labCurAccount.text = UserPassportData.PP_GS_USER_NAME;

        m_GameServers.Clear();

        for (int i = 0; i < lists.Count; i++)
        {
            LitJson.JsonData passport = lists[i];
            string name = passport["GS_USER_NAME"].ToString();
            if (name == UserPassportData.PP_GS_USER_NAME) continue;
            // Add throws on a duplicate name; this dictionary is cleared at the start of each call.
            m_GameServers.Add(name, passport);
            // The list index is passed on, so a skipped current account leaves a gap in row names,
            // e.g. ServerElement_0 then ServerElement_2.
            AddServerUI(i, name, passport);
        }

        m_objGrids.repositionNow = true;

        m_CallBack = callback;

        if (m_objGrids.transform.childCount > 0)
        {
            // Simulates a click on the first new row. Its OnClick sends OnClickAccountElement back
            // here, which sets the target label and the highlight. The current account is never
            // among these rows, so the click is not ignored.
            m_objGrids.transform.GetChild(0).SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void AddServerUI(int index, string id, LitJson.JsonData pp)
    {
        GameObject obj = GameObject.Instantiate(m_objAccountElement);
        // Assigning parent keeps the world transform, so local position and scale are reset to fit
        // the grid.
        obj.transform.parent = m_objGrids.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.name = "ServerElement_" + index.ToString();
        obj.GetComponent<AccountElement>().setAccount(index, id, pp, id.Equals(m_strSelectID));
    }

    void OnClickAccountElement(string id)
    {
        m_strSelectID = id;
        m_labTarAccount.text = m_strSelectID;
        // Every AccountElement below this box gets the id and shows its background only if the id
        // matches its own.
        BroadcastMessage("OnSelectServer", m_strSelectID, SendMessageOptions.DontRequireReceiver);
    }

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.resetSprite = true;
    }

    void OnClickOk()
    {
        if (m_strSelectID == UserPassportData.PP_GS_USER_NAME)
        {
            PP.PassportServer.ShowPassportError("ui_ChangeAccount_Cuurent", null);
            return;
        }
        // The passport is matched again by GS_USER_NAME in _lists. If no entry matches, nothing
        // happens.
        for (int i = 0; i < _lists.Count; i++)
        {
            LitJson.JsonData passport = _lists[i];
            if (passport["GS_USER_NAME"].ToString() == m_strSelectID)
            {
                if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.ANDROID_QUICK || GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.ANDROID_QUICK_Mi)
                {
                    PluginConnect.Instance.QuitGame();
                }
                else
                {
                    GameClient.Instance.Logout();
                }
                // The sequence is: log out first, then close this box, then store the chosen
                // passport as JSON.
                Cancel();
                UserPassportData.writePassPort(passport.ToJson());
                return;
            }
        }
    }

    void OnClickExitGame()
    {
        // On any non-native platform the exit happens at once with no confirmation, and the cached
        // GSID is always cleared afterwards.
        if (GameClient.Instance.m_eAuthPlatforms != GameClient.AuthPlatform.NATIVE)
        {
            if (PluginConnect.Instance.isNativeTest)
            {
                //访客登陆
                UserSettings.cachedAccounts.SaveGSID("");
                GameClient.Instance.Logout();
            }
            else if (GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.ANDROID_QUICK || GameClient.Instance.m_eAuthPlatforms == GameClient.AuthPlatform.ANDROID_QUICK_Mi)
            {
                QuickEventHandle.Instace.Logout();
            }
            else
            {
                PluginConnect.Instance.QuitGame();
            }
            UserSettings.cachedAccounts.SaveGSID("");
            return;
        }
        // On native auth this box is closed and a confirmation box opens. Only a result of 1
        // resets the ID-card flag and logs out.
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", (UIMessageBox layer) =>
        {
            Cancel();
            (layer.GetComponent<AgreeCancelBox>()).Init("exitLogin");
            (layer.GetComponent<AgreeCancelBox>()).SetCallback((int ret) =>
            {
                if (ret == 1)
                {
                    UserPassportData.isAbnormalIDCard = false;
                    GameClient.Instance.Logout();
                }
            });
        });
    }

    void OnClickCancel()
    {
        Cancel();
    }

}
