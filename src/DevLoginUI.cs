/*
 * Development login window: it posts a typed username and password to the game server at a typed
 * host. It then opens either the nickname setup or, after the update box and the service URL
 * fetch, the main interface. Callback APIs are turned into awaitable tasks with
 * TaskCompletionSource so the steps run in order, and the loading indicator is cleared on every
 * exit.
 */
using UnityEngine;
using System.Threading.Tasks;
using LitJson;

public class DevLoginUI : UIWindow
{
    public string gsUrl;

    public UIInput userName;
    public UIInput password;

    protected override void OnLoad(UISystem.Navigation op)
    {
        // Console mode prefills fixed credentials.
        if(GameClient.Instance.ConsoleMode)
        {
            userName.text = "xbox00-00-5E-00-53-00";
            password.text = "PASSWORD_PLACEHOLDER";
        }
    }

    async void OnClickLogin()
    {
        string ss = gsUrl.Trim();
        // The trimmed gsUrl becomes the host for every request that follows.
        GameClient.Instance.m_strHost = ss;

        WWWForm form = new WWWForm();
        form.AddField("UserName", userName.text);
        form.AddField("Password", password.text);

        UISystem.Instance.StartLoading(gameObject);
        // Completes when the login callback fires, so the method can await it.
        TaskCompletionSource<GameServer.Response> tc = new TaskCompletionSource<GameServer.Response>();
        GameServer.Instance.Request("login.php?do=Login", form, 
            delegate (GameServer.Response ret)
            {
                tc.SetResult(ret);
            });

        var retVal = await tc.Task;

        if (retVal.Success == false)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            return;
        }

        UserData.Instance.aacrole_token = retVal.Data["aacrole_token"].ToString();

        // A non-zero isSetNick stores the Uid and opens the nickname window; zero goes on to the
        // update box.
        if(int.Parse(retVal.Data["isSetNick"].ToString()) != 0)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            GameClient.Instance.UserInfo_UID = retVal.Data["Uid"].ToString();
            UISystem.Instance.CreateWindow("GUI/LoginRegister/SetNickUI");
        }
        else
        {
            TaskCompletionSource<bool> taskUpdate = new TaskCompletionSource<bool>();
            UISystem.Instance.CreateMessageBox("GUI/LoginRegister/UpdateMessagebox", delegate (UIMessageBox layer)
            {
                (layer as UpdateMessagebox).Init(true);
                (layer as UpdateMessagebox).SetCallback(
                    delegate (int success)
                    {
                        // Any non-zero result from the update box counts as success.
                        taskUpdate.SetResult(success != 0);
                    }
                );
            });

            if (!await taskUpdate.Task)
            {
                UISystem.Instance.OnLoadOK(gameObject);
                GeneralMessageBoxController.Pop("http_io");
                return;
            }

            // The loading indicator is cleared right after this fetch, whatever its result.
            var retVal1 = await GameServer.Instance.GetIndepServicesURLs();
            UISystem.Instance.OnLoadOK(gameObject);

            if (!retVal1.Success)
            {
                GeneralMessageBoxController.Pop("http_io");
                return;
            }

            UISystem.Instance.CreateRootWindow("GUI/MainInterface/MainInterface", Color.white);
        }
    }
}
