/*
 * Enforces the minor-protection rules for GameStore logins with language "chs". It asks the
 * passport service whether the account has a bound identity and which age band it is in, then
 * keeps the returned play time, spend ceilings and deadline in static fields. Login, periodic play
 * and purchases are all gated on those fields. checkedBindIDStart runs at login and invokes its
 * callback when login may go on. StartRequestPPHeart then arms Update, which calls RequestPPHeart
 * every RepeatTime seconds of real time, and each reply refreshes the same fields through
 * setUserAge and RequestPPHeartCheckTips. checkPay and enterPayTip read those fields for
 * purchases, and Clear resets them and stops the heartbeat.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using PP;
using System;
using System.Security.Cryptography;
using LitJson;
public class UserAntindulgence : MonoBehaviour
{
    public enum UserAge
    {
        UnKonw,
        UnderEight,
        EightToSixteen,
        SixteenToEighteen,    
        Audlt
    }
    /// <summary>
    /// Static, so the age band, ceilings and binding flags below are shared by every instance and
    /// last until Clear or the next server reply overwrites them.
    /// </summary>
    private static UserAge userAge = UserAge.UnKonw;
    private static bool _isadult = false;
    private static float _repeatTime = 0;
    /// <summary>
    /// Heartbeat interval in seconds, compared with Time.realtimeSinceStartup in Update. setUserAge
    /// sets it to 30 for adult non-guest accounts and 3 otherwise, and going offline drops it back
    /// to 3.
    /// </summary>
    public static float RepeatTime = 3;
    /// <summary>
    /// Real time of the last heartbeat. Within this class only Update writes it, so the first tick
    /// after StartRequestPPHeart fires as soon as RepeatTime has passed since the previous tick, or
    /// since startup if there was none.
    /// </summary>
    public static float PerviousTime = 0;
    public float repeatTime;
    private bool isRefresh = false;
    private static UserAntindulgence _instance = null;
    /// <summary>
    /// Server-reported remaining play time. Checks compare it with 0, 30 and the 270 to 330 band,
    /// while -1 (set for overseas clients and by Clear) falls in none of them.
    /// </summary>
    private static int _surplusTime = 0;
    public int SurPlusTime(){
        return _surplusTime;
    }
    //预计剩余时间
    private static float _dayCost = 0f;
    /// <summary>
    /// _dayCost and _monthCost are per-purchase ceilings read by checkPay. Both are 0 after Clear,
    /// so a bound minor cannot pay any positive amount until a reply supplies quota and monthQuota.
    /// </summary>
    private static float _monthCost = 0f;
    //月充值限制，消费记录
    private static string _finalDay = "";
    //禁玩最晚日期
    public bool isAbnormalIDCard = false;
    //是否绑定ID限制
    private static bool _isIDCardBound = false;
    /// <summary>
    /// Outside a GameStore login with language "chs", the getter always reports true and the setter
    /// stores true. Only that one combination depends on the server's answer.
    /// </summary>
    public static bool isBindIdentity
    {
        get { return GameClient.Instance.m_eAuthPlatforms != PassportAuthType.GameStore || GameClient.Instance.m_strLanguage != "chs" || _isIDCardBound; }
        set { _isIDCardBound = (GameClient.Instance.m_eAuthPlatforms != PassportAuthType.GameStore || GameClient.Instance.m_strLanguage != "chs") ? true : value; }
    }
  
    /// <summary>
    /// Same platform and language rule as isBindIdentity: any other combination counts as adult,
    /// which lets checkPay and enterPayTip return early.
    /// </summary>
    public static bool isAdult
    {
        get { return GameClient.Instance.m_eAuthPlatforms != PassportAuthType.GameStore || GameClient.Instance.m_strLanguage != "chs" || _isadult; }
        set { _isadult = (GameClient.Instance.m_eAuthPlatforms != PassportAuthType.GameStore || GameClient.Instance.m_strLanguage != "chs") ? true : value; }
    }
    /// <summary>
    /// Called after login. For overseas clients cb is invoked at once; otherwise it is invoked only
    /// from the reply handlers when the account may keep playing. On Steam the method returns
    /// without ever invoking cb.
    /// </summary>
    public void checkedBindIDStart(Action cb)
    {
        if (GameClient.Instance.isChsOverseas)
        {
            isBindIdentity = true;
            _surplusTime = -1;
            cb?.Invoke();
            return;
        }
            if (SteamManager.IsSteamPlatform())
            return;
        // Guest logins ("device") use the guest binding check, and any failed guest call logs out.
        // The account branch below instead lets a failure carrying return code 90234 through, so
        // it is handled like a success.
        if(UserPassportData.PP_Login_Type=="device")
        {
            Debug.Log("登录方式是游客登录");
            PassportAccount.checkGuestBindCard(UserPassportData.UserName,delegate (CallbackData callback)
            {
                if (!callback.Success)
                {
                    isBindIdentity = false;
                    GameClient.Instance.Logout();
                    UISystem.Instance.OnLoadOK(null);
                    return;
                }

                if (callback.data.Contains("returnCode") && callback.data["returnCode"] != null)
                {

                    string returnCode = callback.data["returnCode"].ToString();
                    if (returnCode == "0")
                    {
                        //未绑定
                        isBindIdentity = false;
                    }
                    else if (returnCode == "90424")
                    {
                        //已绑定
                        isBindIdentity = true;
                    }
                    else if (returnCode == "90234")
                    {
                        //已绑定,但是身份信息
                        isAbnormalIDCard = true;
                    }
                    else if (returnCode == "90429")
                    {
                        // token失效
                        GeneralMessageBoxController.Pop("AntiDulgenrence_10", "", (ret) =>
                        {
                            if (UISystem.Instance.TopWindow.name != "LoginRegister")
                            {
                                GameClient.Instance.Logout();
                            }
                            UISystem.Instance.OnLoadOK(null);
                        });
                        return;
                    }

                    // Values absent from the reply keep what earlier calls or Clear left. For
                    // example, after Clear _surplusTime is -1, which passes the <= 30 test below
                    // for an unknown age. int.Parse throws if gametime or the quotas are not whole
                    // numbers.
                    if (callback.data.Contains("returnObjs") && callback.data["returnObjs"] != null)
                    {
                        JsonData allResult = callback.data["returnObjs"];
                        string age = allResult["age"].ToString();
                        setUserAge(age);
                        if (allResult.Contains("lastDate"))
                        {
                            _finalDay = allResult["lastDate"].ToString();
                        }
                        _surplusTime = int.Parse(allResult["gametime"].ToString());
                        _monthCost = int.Parse(allResult["monthQuota"].ToString());
                        _dayCost = int.Parse(allResult["quota"].ToString());
                    }
                    // Checked before the time limit, so the under-eight case ends the session
                    // regardless of remaining time.
                    if (userAge == UserAge.UnderEight)
                    {
                        GeneralMessageBoxController.Pop("AntiDulgenrence_12", "", (ret) =>
                        {
                            if (UISystem.Instance.TopWindow.name != "LoginRegister")
                            {
                                GameClient.Instance.Logout();
                            }
                            UISystem.Instance.OnLoadOK(null);
                        });
                        return;
                    }
                    // Adults never reach this branch. Minors and unknown ages with gametime 30 or
                    // less get a prompt, e.g. EightToSixteen with gametime 20. From the login
                    // window cb still runs after the prompt; elsewhere the player is logged out.
                    if (_surplusTime <= 30 && (userAge == UserAge.EightToSixteen || (userAge == UserAge.SixteenToEighteen || (userAge == UserAge.UnKonw))))
                    {
                        GeneralMessageBoxController.Pop("AntiDulgenrence_7", "", (ret) =>
                        {
                            if (UISystem.Instance.TopWindow.name != "LoginRegister")
                            {
                                GameClient.Instance.Logout();
                            }
                            else
                            {
                                cb.Invoke();
                            }
                            UISystem.Instance.OnLoadOK(null);
                        });
                        return;
                    }

                    // Reached only when a returnCode was present, so a reply without one never
                    // invokes cb.
                    cb.Invoke();
                }
            }
        );
        }else
        {
            PassportAccount.checkBindCard(UserPassportData.UserName, delegate (CallbackData callback)
            {
                if (!callback.Success && callback.ReturnCode != "90234")
                {
                    isBindIdentity = false;
                    GameClient.Instance.Logout();
                    UISystem.Instance.OnLoadOK(null);
                    return;
                }

                if (callback.data.Contains("returnCode") && callback.data["returnCode"] != null)
                {

                    string returnCode = callback.data["returnCode"].ToString();
                    if (returnCode == "0")
                    {
                        //未绑定
                        isBindIdentity = false;
                    }
                    else if (returnCode == "90424")
                    {
                        //已绑定
                        isBindIdentity = true;
                    }
                    else if (returnCode == "90234")
                    {
                        //已绑定,但是身份信息
                        isBindIdentity = true;
                        // Unlike the guest branch, this code also marks the account as bound, so
                        // later checks treat it as bound while isAbnormalIDCard stays set. Clear
                        // does not reset that flag.
                        isAbnormalIDCard = true;
                    }
                    else if (returnCode == "90429")
                    {
                        // token失效
                        GeneralMessageBoxController.Pop("AntiDulgenrence_10", "", (ret) =>
                        {
                            if (UISystem.Instance.TopWindow.name != "LoginRegister" || UISystem.Instance.TopWindow.name == "LoginRegister")
                            {
                                GameClient.Instance.Logout();
                            }

                            UISystem.Instance.OnLoadOK(null);
                        });
                        return;
                    }

                    if (callback.data.Contains("returnObjs") && callback.data["returnObjs"] != null)
                    {
                        JsonData allResult = callback.data["returnObjs"];
                        string age = allResult["age"].ToString();
                        setUserAge(age);
                        if (allResult.Contains("lastDate"))
                        {
                            _finalDay = allResult["lastDate"].ToString();
                        }
                        _surplusTime = int.Parse(allResult["gametime"].ToString());
                        _monthCost = int.Parse(allResult["monthQuota"].ToString());
                        _dayCost = int.Parse(allResult["quota"].ToString());
                    }
                    if (userAge == UserAge.UnderEight)
                    {
                        GeneralMessageBoxController.Pop("AntiDulgenrence_12", "", (ret) =>
                        {
                            if (UISystem.Instance.TopWindow.name != "LoginRegister" || UISystem.Instance.TopWindow.name == "LoginRegister")
                            {
                                GameClient.Instance.Logout();
                            }
                            UISystem.Instance.OnLoadOK(null);
                        });
                        return;
                    }
                    if (_surplusTime <= 30 && (userAge == UserAge.EightToSixteen || (userAge == UserAge.SixteenToEighteen || (userAge == UserAge.UnKonw))))
                    {
                        GeneralMessageBoxController.Pop("AntiDulgenrence_7", "", (ret) =>
                        {
                            if (UISystem.Instance.TopWindow.name != "LoginRegister")
                            {
                                GameClient.Instance.Logout();
                            }
                            else
                            {
                                cb.Invoke();
                            }
                            UISystem.Instance.OnLoadOK(null);
                        });
                        return;
                    }

                    cb.Invoke();
                }
            }
            );
        }
    }
    /// <summary>
    /// Maps the server's age string to a band. Each recognised band marks the identity bound, and
    /// any other string yields UnKonw and marks it unbound. It writes _isIDCardBound directly, so
    /// the isBindIdentity getter still forces true outside GameStore with "chs".
    /// </summary>
    public void setUserAge(string age)
    {
        // isAdult is cleared first so that a reply with a lower band also drops adult status; in
        // the non-GameStore or non-"chs" case the setter stores true anyway.
        isAdult = false;
        _isIDCardBound = true;
        if (age == "18+")
        {
            userAge = UserAge.Audlt;
            isAdult = true;
        }
        else if (age == "18-16")
        {
            userAge = UserAge.SixteenToEighteen;
        }
        else if (age == "16-8")
        {
            userAge = UserAge.EightToSixteen;
        }
        else if (age == "8-")
        {
            userAge = UserAge.UnderEight;
        }
        else
        {
            userAge = UserAge.UnKonw;
            _isIDCardBound = false;
        }
        // Example: an "18+" reply on an account login gives a 30-second heartbeat, while the same
        // reply on a guest login keeps it at 3 seconds.
        if (userAge == UserAge.Audlt && UserPassportData.PP_Login_Type != "device")
        {
            RepeatTime = 30;
        }else
        {
            RepeatTime = 3;
        }
    }

    /// <summary>
    /// Raised after a heartbeat with true when the server answered with a return code, and with
    /// false on a network error.
    /// </summary>
    public Action<bool> UserOnLineEvent;

    /// <summary>
    /// Set by StartRequestPPHeart so that the first heartbeat after a start also shows
    /// enterMainTip, once.
    /// </summary>
    bool showMainTips = false;
    
    /// <summary>
    /// 开始发送防沉迷信协心跳
    /// </summary>
    public void StartRequestPPHeart()
    {
        // Calls made while the heartbeat is running are ignored, so showMainTips is only re-armed
        // after the heartbeat was stopped by Clear or a zero-time reply.
        if (m_bInRepeating)
            return;
        m_bInRepeating = true;
        showMainTips = true;
        _repeatTime = 0;
        // Starts at 3 seconds; the first reply's setUserAge may raise the interval to 30.
        RepeatTime = 3;
    }
#region BF
    bool m_bInRepeating = false;
    //过程中的计时
    
    void Update()
    {
        if (m_bInRepeating)
        {
            // Real time keeps counting regardless of Time.timeScale. Example: with PerviousTime
            // 10.0 and RepeatTime 3, the request goes out on the first frame at or after 13.0, and
            // the next one three seconds after that frame.
            _repeatTime = Time.realtimeSinceStartup;
            if (_repeatTime >= RepeatTime + PerviousTime)
            {
                RequestPPHeart();
                PerviousTime = _repeatTime;
            }
        }
    }
    DateTime lastTime;

    public void RequestPPHeart()
    {
        // The rounded interval is the amount reported to the server with this heartbeat, e.g. 3 or
        // 30. A refresh requested through upDateAntiduInfo reports 5 instead, once.
        int temp = Mathf.RoundToInt(RepeatTime);
        if (showMainTips) {
            showMainTips = false;
            // Only the first heartbeat after StartRequestPPHeart shows the login tip, and never on
            // Steam.
            if (!SteamManager.IsSteamPlatform())
                enterMainTip();
        }
        if (isRefresh)
        {
            isRefresh = false;
            temp = 5;
        }
        Debug.Log("costTime: "+temp);
        if(UserPassportData.PP_Login_Type=="device")
        {
            PassportAccount.CheckPPGuestGameTime(temp, delegate (CallbackData callback)
            {
                if (!callback.Success)
                {
                    // A network error only marks the player offline and shortens the interval via
                    // SetUserOnLine. The heartbeat keeps running, so the next tick retries.
                    if (callback.WWWError)
                    {
                        SetUserOnLine(false);
                        return;
                    }
                    // Other guest failures are ignored, except 90401, which logs out without a
                    // message.
                    if (callback.ReturnCode == "90401")
                    {
                        GameClient.Instance.Logout();
                    }
                }
                else
                {
                    if (callback.data.Contains("returnCode") && callback.data["returnCode"] != null)
                    {
                        if (callback.data["returnCode"].ToString() == "90429")
                        {
                            GeneralMessageBoxController.Pop("AntiDulgenrence_10", "", (ret) =>
                            {
                                GameClient.Instance.Logout();
                                UISystem.Instance.OnLoadOK(null);
                            });
                            return;
                        }
                        // The heartbeat does not read lastDate, so _finalDay keeps the value set
                        // by checkedBindIDStart.
                        if (callback.data.Contains("returnObjs") && callback.data["returnObjs"] != null)
                        {
                            JsonData allResult = callback.data["returnObjs"];
                            string age = allResult["age"].ToString();
                            setUserAge(age);
                            _surplusTime = int.Parse(allResult["gametime"].ToString());
                            _monthCost = int.Parse(allResult["monthQuota"].ToString());
                            _dayCost = int.Parse(allResult["quota"].ToString());


                            RequestPPHeartCheckTips();
                        }
                        // Reported online whenever a returnCode arrived, even if returnObjs was
                        // missing and nothing was updated.
                        SetUserOnLine(true);
                    }
                }
            }
        );
        }else
        {
            PassportAccount.CheckPPGameTime(temp, delegate (CallbackData callback)
            {
                if (!callback.Success)
                {
                    if (callback.WWWError)
                    {
                        SetUserOnLine(false);
                        return;
                    }
                    // Unlike the guest branch, a failed account reply is read from callback.data,
                    // and 90429 is handled here as well as on success.
                    string returnCode = callback.data["returnCode"].ToString();
                    if (returnCode == "90429")
                    {
                        GeneralMessageBoxController.Pop("AntiDulgenrence_10", "", (ret) =>
                        {
                            GameClient.Instance.Logout();
                            UISystem.Instance.OnLoadOK(null);
                        });
                        return;
                    }
                    if (returnCode == "90401")
                    {
                        GameClient.Instance.Logout();
                    }
                }
                else
                {
                    if (callback.data.Contains("returnCode") && callback.data["returnCode"] != null)
                    {
                        if (callback.data["returnCode"].ToString() == "90429")
                        {
                            GeneralMessageBoxController.Pop("AntiDulgenrence_10", "", (ret) =>
                            {
                                GameClient.Instance.Logout();
                                UISystem.Instance.OnLoadOK(null);
                            });
                            return;
                        }
                        if (callback.data.Contains("returnObjs") && callback.data["returnObjs"] != null)
                        {
                            JsonData allResult = callback.data["returnObjs"];
                            string age = allResult["age"].ToString();
                            setUserAge(age);
                            _surplusTime = int.Parse(allResult["gametime"].ToString());
                            _monthCost = int.Parse(allResult["monthQuota"].ToString());
                            _dayCost = int.Parse(allResult["quota"].ToString());


                            RequestPPHeartCheckTips();
                        }
                        SetUserOnLine(true);
                    }
                }
            }
        );
        }

    }

    /// <summary>
    /// Runs after each heartbeat update. Unbound accounts are checked first: zero time stops the
    /// heartbeat and logs out, and the 270 to 330 band shows a warning and returns. Any other value
    /// falls through to the age checks below.
    /// </summary>
    public void RequestPPHeartCheckTips()
    {
        if(!isBindIdentity)
        {
            if (_surplusTime == 0)
            {
                // Clearing m_bInRepeating before the prompt stops Update from sending further
                // heartbeats while the dialog is open.
                m_bInRepeating = false;
                GeneralMessageBoxController.Pop("AntiDulgenrence_0", "", (ret) =>
                {
                    GameClient.Instance.Logout();
                });
                return;
            }
            if (_surplusTime <= 330 && _surplusTime >= 270)
            {
                showTips("AntiDulgenrence_5");
                return;
            }
        }
        // Under-eight logs out whatever the time. For any other band, zero time stops the
        // heartbeat and logs out unless the login window is on top. Example: gametime 300 shows
        // AntiDulgenrence_5, while 269 or 331 shows nothing.
        if (userAge == UserAge.UnderEight)
        {
            GeneralMessageBoxController.Pop("AntiDulgenrence_12", "", (ret) =>
            {
                GameClient.Instance.Logout();
                UISystem.Instance.OnLoadOK(null);
            });
            return;
        }
        else if (_surplusTime == 0)
        {
            m_bInRepeating = false;
            GeneralMessageBoxController.Pop("AntiDulgenrence_7", "", (ret) =>
            {
                if (UISystem.Instance.TopWindow.name != "LoginRegister")
                {
                    GameClient.Instance.Logout();
                }
            });
        }
        else if (_surplusTime <= 330 && _surplusTime >= 270)
        {
            showTips("AntiDulgenrence_5");
            
        }
    }
        
    //在线/离线
    public void SetUserOnLine(bool _isOnLine)
    {
        if (UserOnLineEvent != null) UserOnLineEvent(_isOnLine);
        // Falling back to 3 seconds makes the next attempt come soon after a network error; the
        // next successful reply's setUserAge sets the interval again.
        if (_isOnLine == false) RepeatTime = 3;
    }
    
#endregion
    //每次上线检查防沉迷提示,充值时有提示
    public void enterMainTip()
    {
        // Unbound accounts get the binding warning with the deadline, and bound accounts in the
        // two minor bands get an informational box. Adults and bound accounts of other ages see
        // nothing.
        if (!isBindIdentity)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate (UIMessageBox layer)
            {
                AgreeCancelBox AM = layer.GetComponent<AgreeCancelBox>();
                // The box is moved to z -1000 after creation, as the notice box below is.
                AM.gameObject.transform.localPosition = new Vector3(AM.gameObject.transform.localPosition.x, AM.gameObject.transform.localPosition.y, -1000);
                AM.Init("BindIdWarning");
                // Expects lastDate as eight digits, e.g. "20240131" becomes "2024/01/31"; a reply
                // without lastDate leaves the date out.
                AM.Format(new string[] { _finalDay == "" ? "" : _finalDay.Insert(4, "/").Insert(7, "/") + " 0点" });
                AM.SetCallback(delegate (int ret)
                {
                    // Only the agree result (1) acts. Players at level 3 or above get the binding
                    // box, and lower levels get a notice instead.
                    if (ret == 1)
                    {
                        if (UserData.Instance.Info.Level >= 3)
                        {
                            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/UserBindingBox/UserBindingIDBoxPrefab", delegate (UIMessageBox box) {
                
                            });
                        }
                        else
                        {
                            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox alphaLayer) {
                                AlphaBox AB = alphaLayer.GetComponent<AlphaBox>();
                                AB.Init("AntiDulgenrence_13", "dialog_sclose");
                                AB.gameObject.transform.localPosition = new Vector3(AB.gameObject.transform.localPosition.x, AB.gameObject.transform.localPosition.y, -1000);
                            });
                        }
                    }
                });
            });
        }
        else if (userAge == UserAge.EightToSixteen)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer) {
                AlphaBox AB = layer.GetComponent<AlphaBox>();
                AB.Init("AntiDulgenrence_4", "dialog_sclose");
            });
        }
        else if (userAge == UserAge.SixteenToEighteen)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer) {
                AlphaBox AB = layer.GetComponent<AlphaBox>();
                AB.Init("AntiDulgenrence_6", "dialog_sclose");
            });
        }
}
    //充值时消息提示8到18次数
    public void enterPayTip()
    {
        // Only bound minors see a purchase notice; unbound accounts and adults return silently,
        // leaving checkPay to block or allow.
        if (!isBindIdentity)
        {
            return;
        }
        if(isAdult){//18以上不限制
            return;
        }
       

        if (userAge == UserAge.EightToSixteen)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer) {
                AlphaBox AB = layer.GetComponent<AlphaBox>();
                AB.Init("AntiDulgenrence_2", "dialog_sclose");
            });
        }
        else if (userAge == UserAge.SixteenToEighteen)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer) {
                AlphaBox AB = layer.GetComponent<AlphaBox>();
                AB.Init("AntiDulgenrence_3", "dialog_sclose");
            });
        }
    }
    //查询防沉迷信息
    public void upDateAntiduInfo()
    {
        // The flag makes the next RequestPPHeart report 5 instead of the interval, and the call
        // here uses it up at once.
        isRefresh = true;
        RequestPPHeart();
    }

    /// <summary>
    /// 充值检测
    /// </summary>
    /// <param name="cost">充值金额</param>
    /// <returns></returns>
    public bool checkPay(float cost){
        // Checks run in order: overseas, adult, binding, then the monthly and daily ceilings, and
        // only the first failure shows a message. Example: monthQuota 200, quota 50 and cost 100
        // pass the month check but fail the day one with AntiDulgenrence_9. A cost equal to a
        // ceiling is allowed.
        if(GameClient.Instance.isChsOverseas){
            return true;
        }
        if (isAdult) { //成年直接返回true
            return true;
        }
        if(!isBindIdentity){//未绑定弹窗提示
            // The unbound tip is deferred to the next tick through Instance, while the quota tips
            // below show immediately.
            GameClient.Instance.NextTick(()=>{Instance.showTips("AntiDulgenrence_1");});
            return false;
        }
        if(cost>_monthCost){//月度金额限制
            showTips("AntiDulgenrence_8");
            return false;
        }
        if(cost >_dayCost){//单日限额
            
            showTips("AntiDulgenrence_9");
            return false;
        }        
        return true;
    }
    //提示弹窗
    public void showTips(string tips){
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer) {
            AlphaBox AB = layer.GetComponent<AlphaBox>();
            AB.Init(tips, "dialog_sclose");
        });
    }

    //将此对象设置成单例模式
    public static UserAntindulgence Instance
    {
        get
        {
            // Reuses a component already in the scene if there is one, otherwise creates a host
            // object. Either way it is renamed and kept across scene loads.
            if (_instance == null)
            {
                _instance = (UserAntindulgence)(FindObjectOfType(typeof(UserAntindulgence)));
                if (_instance == null)
                {
                    GameObject obj = new GameObject();
                    _instance = obj.AddComponent<UserAntindulgence>();
                }
                _instance.gameObject.name = "UserAntindulgence";
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }
    void OnApplicationFocus(bool focus)
    {
        // On regaining focus while the heartbeat runs, a heartbeat is sent at once. PerviousTime
        // is not updated here, so Update may send another shortly after.
        if (!focus)
            return;
        if (!m_bInRepeating)
            return;
        RequestPPHeart();
        _repeatTime = 0;
    }

    public void Clear()
    {
        // Resets the server-derived state to its logged-out values and stops the heartbeat; a new
        // start needs StartRequestPPHeart. RepeatTime, PerviousTime, isAbnormalIDCard and
        // showMainTips are left as they are.
        _surplusTime = -1;
        _dayCost = 0f;
        _monthCost = 0f;
        userAge = UserAge.UnKonw;
        _isadult = false;
        _finalDay = "";
        _isIDCardBound = false;
        m_bInRepeating = false;
    }
}
