/*
 * Skip button for the tutorial guides. It waits off-screen until a message tells it which guide is
 * running. When pressed, it moves that guide to its final step on the client and reports this to
 * the server, and in some cases it opens the Guide_1_2 dialog. Skipping guide 1 also skips guide
 * 2, and skipping guide 3 triggers the newbie-task skip.
 */
using UnityEngine;

/// <summary>
/// 跳过按钮脚本
/// 
/// </summary>
public class Guide_Skip : MonoBehaviour
{
    public string _curGuide_id = "0";
    private void Awake()
    {
        float tempHeight = gameObject.transform.localPosition.y;
        float tempLength = gameObject.transform.localPosition.z;
        // x 3000 keeps the button out of view while y and z stay as they are.
        gameObject.transform.localPosition = new Vector3(3000f, tempHeight, tempLength);
        string _buy_name = LanguageSystem.Instance.IDTable.GetUIString("skipGuide");
        UILabel _btnLabe = this.transform.Find("Buy_Btn").Find("name").GetComponent<UILabel>();
        if (_btnLabe != null)
        {
            _btnLabe.text = _buy_name;
        }
    }

    /// <summary>
    /// Message handler: it stores the guide id and brings the button back to x 0.
    /// </summary>
    private void OnSkip_Guide_id(string _id)
    {
        _curGuide_id = _id;
        float tempHeight = gameObject.transform.localPosition.y;
        float tempLength = gameObject.transform.localPosition.z;
        gameObject.transform.localPosition = new Vector3(0, tempHeight, tempLength);
    }

    // 跳过按钮
    public void Btn_Skip()
    {
        SkipGuide_Message();
        UISystem.Instance.DestroyGuideDialog();
        PosterGirlController.Controller.isSkipGuide = true;
        // After the skip, the Guide_1_2 intro opens only during strength steps, when its guide
        // flag is set and newbie task time remains.
        if (Singleton<GuideSystem>.Instance.StrengthSteps && GuideSystem.Guide_1_2 && MainInterface.Instace.newBieTasktime > 0)
        {
            UISystem.Instance.CreateDialogGuideBox("Guide/CardSetting_Dialog1_2", (dialog) =>
            {
                dialog.GetComponent<Guide_1_2>().init();
            });
        }
    }

    public void SkipGuide_Message()
    {
        string guideid_ = "1";
        string stepid_ = "1";

        // A known id maps to that guide's last step. An unknown id such as "11" leaves the default
        // "1"/"1", and the method returns without doing anything.
        if (_curGuide_id != "0")
        {
            switch (_curGuide_id)
            {
                case "1":
                    guideid_ = "1";
                    stepid_ = "21";
                    break;
                case "2":
                    guideid_ = "2";
                    stepid_ = "17";
                    break;
                case "3":
                    guideid_ = "3";
                    stepid_ = "17";
                    break;
                case "4":
                    guideid_ = "4";
                    stepid_ = "13";
                    break;
                case "5":
                    guideid_ = "5";
                    stepid_ = "16";
                    break;
                case "6":
                    guideid_ = "6";
                    stepid_ = "5";
                    break;
                case "7":
                    guideid_ = "7";
                    stepid_ = "7";
                    break;
                case "8":
                    guideid_ = "8";
                    stepid_ = "3";
                    break;
                case "9":
                    guideid_ = "9";
                    stepid_ = "9";
                    break;
                case "10":
                    guideid_ = "10";
                    stepid_ = "4";
                    break;
                default:
                    break;
            }
        }
        else if(UserData.Instance.Info.GetFreshStep("1") < 21 )
        {
            guideid_ = "1";
            stepid_ = "21";
        }
        else if(UserData.Instance.Info.GetFreshStep("2") < 17 )
        {
            guideid_ = "2";
            stepid_ = "17";
        }
        else if(UserData.Instance.Info.GetFreshStep("3") < 17 )
        {
            guideid_ = "3";
            stepid_ = "17";
        }
        else if(UserData.Instance.Info.GetFreshStep("4") < 13 )
        {
            guideid_ = "4";
            stepid_ = "13";
        }
        else if(UserData.Instance.Info.GetFreshStep("5") < 16 )
        {
            guideid_ = "5";
            stepid_ = "16";
        }
        else if(UserData.Instance.Info.GetFreshStep("6") < 5 )
        {
            guideid_ = "6";
            stepid_ = "5";
        }
        else if(UserData.Instance.Info.GetFreshStep("7") < 7 )
        {
            guideid_ = "7";
            stepid_ = "7";
        }
        else if(UserData.Instance.Info.GetFreshStep("8") < 3 )
        {
            guideid_ = "8";
            stepid_ = "3";
        }
        else if(UserData.Instance.Info.GetFreshStep("9") < 9 )
        {
            guideid_ = "9";
            stepid_ = "9";
        }
        else if(UserData.Instance.Info.GetFreshStep("10") < 4 )
        {
            guideid_ = "10";
            stepid_ = "4";
        }


        // "1"/"1" means no guide was picked, so nothing is changed or sent.
        if(guideid_ == "1" && stepid_ == "1")
        {
            return;
        }
        // Local state is updated before the request is sent. A failed response is only logged, so
        // the local state keeps the skip.
        Singleton<GuideSystem>.Instance.RemoveGuide(guideid_);
        UserData.Instance.Info.SetFreshStep(guideid_, int.Parse(stepid_));
        string step = guideid_ + "_" + stepid_;
        Debug.Log("跳过新手引导" + step);
        WWWForm param = new WWWForm();
        param.AddField("FreshStep", step);
        GameServer.Instance.Request("user.php?do=EditFresh", param, (GameServer.Response res) =>
        {
            if (!res.Success)
            {
                Debug.Log("跳过新手引导失败" + step);
                return;
            }
        });
        // Finishing guide 1 also marks guide 2 at step 17.
        if( guideid_ == "1")
        {
            skip_Guid_2();
        }
        if(guideid_ == "3")
        {
            Singleton<GuideSystem>.Instance.NewBieTaskSkipGuide();
        }
        Singleton<GuideSystem>.Instance.m_bInit = false;
    }
    /// <summary>
    /// Marks guide 2 at step 17 in the same way as SkipGuide_Message, and ignores the response.
    /// </summary>
    private void skip_Guid_2()
    {
        string guideid_ = "2";
        string stepid_ = "17";
        Singleton<GuideSystem>.Instance.RemoveGuide(guideid_);
        UserData.Instance.Info.SetFreshStep(guideid_, int.Parse(stepid_));
        string step = guideid_ + "_" + stepid_;
        Debug.LogWarning("skip_Guid_2" + step);
        WWWForm param = new WWWForm();
        param.AddField("FreshStep", step);
        GameServer.Instance.Request("user.php?do=EditFresh", param, (GameServer.Response res) =>
        {

        });
    }
}
