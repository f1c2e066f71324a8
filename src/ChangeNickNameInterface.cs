/*
 * Runs a nickname-change panel that first asks the server for the price and today's limits, then
 * lets the player submit a new name. Init sends the price request, and OnAckChangeCash stores the
 * replies as strings and shows either the usable or the blocked button. OnClickSure runs the name
 * through the sensitive-word filter. A filtered name is reported to the server as a failed try and
 * the panel closes. Otherwise a confirm box calls Sure, which posts the change, and
 * OnAckChangeName charges the stored price locally and updates the shown and stored names.
 */
using System;
using UnityEngine;

public class ChangeNickNameInterface : MonoBehaviour
{
    public UIInput m_input;

    public int m_n32H;

    private Vector3 m_V3Old;

    public UILabel m_labelNickName;

    public StringIDLabel m_strLabelHint0;

    public StringIDLabel m_strLabelHint1;

    public GameObject m_AvailableButton;

    public GameObject m_UnavailableButton;

    private string m_strGem;

    private string m_strNewName;

    private string MaxSuccessTimes;

    private string ChangeSuccessByDay;

    private string TryChangeByDay;

    private string MaxTryTimes;

    private string Attempts;

    private bool isSuccess = false;

    private void Start()
    {
        this.m_labelNickName.text = UserData.Instance.Info.NickName;
        this.m_V3Old = base.gameObject.transform.localPosition;
    }

    public void Init()
    {
        if (GameClient.Instance.m_strLanguage == "en")
        {
            // For "en" the input is capped at 16 characters; other languages keep the prefab's
            // limit.
            this.m_input.maxChars = (16);
        }
        // The loading state opened here is closed in OnAckChangeCash, whether the request succeeds
        // or fails.
        UISystem.Instance.StartLoading(base.gameObject);
        GameServer.Instance.Request("user.php?do=GetChangeNickCash", null, OnAckChangeCash);
    }

    private void OnAckChangeCash(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(base.gameObject);
        if (res.NetError || !res.Success)
        {
            // Without price and limit data the panel has nothing to show, so a failed request
            // navigates back.
            UISystem.Instance.Backward(base.gameObject);
        }
        else
        {
            this.m_strGem = res.Data["Cash"].ToString();
            this.ChangeSuccessByDay = res.Data["ChangeSuccessByDay"].ToString();
            this.TryChangeByDay = res.Data["TryChangeByDay"].ToString();
            this.MaxSuccessTimes = res.Data["MaxSuccessTimes"].ToString();
            this.MaxTryTimes = res.Data["MaxTryTimes"].ToString();
            // Attempts is the number of tries left today and is kept as a string. For example,
            // MaxTryTimes 5 and TryChangeByDay 2 give "3".
            this.Attempts = (int.Parse(this.MaxTryTimes) - int.Parse(this.TryChangeByDay)).ToString();
            this.m_strLabelHint0.Format(new string[] { this.m_strGem });
            this.m_strLabelHint0.gameObject.SetActive(true);
            // Renaming is blocked after one successful change today, or once today's tries
            // reach MaxTryTimes.
            if (this.ChangeSuccessByDay != "0" || int.Parse(this.TryChangeByDay) >= int.Parse(this.MaxTryTimes))
            {
                this.m_AvailableButton.SetActive(false);
                this.m_UnavailableButton.SetActive(true);
                // While blocked, the second hint shows 0; otherwise it shows MaxSuccessTimes.
                this.m_strLabelHint1.Format(new string[] { "0" });
            }
            else
            {
                this.m_strLabelHint1.Format(new string[] { this.MaxSuccessTimes });
                this.m_AvailableButton.SetActive(true);
                this.m_UnavailableButton.SetActive(false);
            }
        }
    }

    private void Update()
    {
    }

    private void OnClickCancel()
    {
        UnityEngine.Object.Destroy(base.gameObject);
    }

    private void OnClickSure()
    {
        // A blank or whitespace-only name does nothing and leaves the panel open.
        if (string.IsNullOrEmpty(this.m_input.text.Trim()))
        {
            return;
        }
        string newName = this.m_input.text.Trim();
        // A non-empty result from GetSensitiveString means the name contains filtered words, and
        // this branch counts it as a failed try.
        if (!string.IsNullOrEmpty(LanguageSystem.Instance.Sensitive.GetSensitiveString(newName)))
        {
            // The failed try is reported to the server; OnModificationFailed copies the limits
            // from the reply back into the fields.
            GameServer.Instance.Request("user.php?do=TryChangeNick", null, OnModificationFailed);
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                // The notice shows one fewer attempt than Attempts held when the box is built, so
                // "3" is shown as "2".
                this.Attempts = (int.Parse(this.Attempts) - 1).ToString();
                AlphaBox alphaBox = layer.GetComponent<AlphaBox>();
                alphaBox.Init("ChangeNickNameInterface_ModifyNicknameTips2", "dialog_sclose");
                alphaBox.setFormatInfo(new string[]{ Attempts});
            });
            UnityEngine.Object.Destroy(base.gameObject);
        }
        else
        {
            // The trimmed name is kept so OnAckChangeName can store it in the user info once the
            // server accepts it.
            this.m_strNewName = newName;
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate (UIMessageBox layer)
            {
                // The confirmation text is formatted with the new name and the gem price from
                // OnAckChangeCash.
                string[] formatArgs = new string[2]
                {
                    newName,
                    m_strGem
                };
                AgreeCancelBox agreeCancelBox = layer.GetComponent<AgreeCancelBox>();
                agreeCancelBox.Init("sureChangeNickName");
                agreeCancelBox.Format(formatArgs);
                agreeCancelBox.SetCallback(Sure);
            });
        }
    }

    /// <summary>
    /// Handles the confirm box result. A value of 1 posts the trimmed input as NickName under a
    /// global loading overlay, which OnAckChangeName closes; any other value destroys the panel.
    /// </summary>
    private void Sure(int ret)
    {
        if (ret == 1)
        {
            WWWForm form = new WWWForm();
            form.AddField("NickName", this.m_input.text.Trim(' '));
            GameServer.Instance.Request("user.php?do=ChangeNick", form, OnAckChangeName);
            Debug.LogWarning("NickName" + this.m_input.text.Trim(' '));
            UISystem.Instance.StartLoading(null);
        }
        else
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }

    private void OnAckChangeName(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(null);
        if (res.NetError || !res.Success)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
        else
        {
            // The gem cost is taken off locally using the price the server reported
            // in m_strGem.
            UserData.Instance.Info.Cash -= long.Parse(this.m_strGem);
            // The parent PlayerInfo label is rebuilt as "Lv.<level> <name>"; level 12 with name
            // NewName gives "Lv.12 NewName".
            base.gameObject.GetComponentInParent<PlayerInfo>().m_labPlayerName.text = "Lv." + UserData.Instance.Info.Level + " " + this.m_input.text.Trim(' ');
            UserData.Instance.Info.NickName = this.m_strNewName;
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }

    /// <summary>
    /// Handles the reply to the failed-try report. On success it recomputes Attempts from the
    /// returned MaxTryTimes and TryChangeByDay; on failure the fields keep their old values.
    /// </summary>
    private void OnModificationFailed(GameServer.Response res)
    {
        if (res.Success)
        {
            this.MaxTryTimes = res.Data["MaxTryTimes"].ToString();
            this.TryChangeByDay = res.Data["TryChangeByDay"].ToString();
            this.Attempts = (int.Parse(this.MaxTryTimes) - int.Parse(this.TryChangeByDay)).ToString();
        }
    }
}
