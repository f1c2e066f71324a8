/*
 * Drives one title button in a list of activity tabs. Init or Pay_Init fills its visuals and wires
 * m_btn so that a click calls onBtnClick on this object. onBtnClick passes the selection on by
 * activity type, either to the AwardContent stored by Init or to the RechargeRebate or
 * ConsumptiveCourtesy component on the object given to Pay_Init. For four exchange types, a click
 * whose m_ActivityId equals the type name also folds or unfolds that type's button group:
 * ReflashLogo flips isRotate and turns the logo, then HideBtn shows or hides the group according
 * to isRotate. The type field must be set before either init method runs, because both read it.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;


public class BigTitleBtnSet : MonoBehaviour
{
    /// <summary>
    /// Marker shown when the entry has news; Init, Pay_Init and OnFlashNote all set its visibility.
    /// </summary>
    public GameObject m_noteTex;
    public UIButtonMessage m_btn;
    public UITexture m_txtImage;
    public GameObject m_logoMask;
    public UILabel m_nameLabel;

    /// <summary>
    /// Set only by Init; every AwardContent case in onBtnClick reads its AwardContent, so Init must
    /// have run before those clicks.
    /// </summary>
    private GameObject m_script; // 传进来的gameobject
    /// <summary>
    /// Set only by Pay_Init; the recharge and consumption cases fetch their handler component from
    /// it.
    /// </summary>
    private GameObject currentGameObj;//当前的GameObject
    public LitJson.JsonData currentJsondata;//当前满足条件的队列

    /// <summary>
    /// Compared with type.ToString() in onBtnClick: a click folds or unfolds the group only when
    /// this id equals the enum name.
    /// </summary>
    public  string m_ActivityId = "";// 主要是选择之后，赋值用的
    
    public AwardContent.ActivityType type;
    /// <summary>
    /// Starts true and is flipped only by ReflashLogo; true goes with the (0,0,0,1) rotation target
    /// and with the group's extra buttons shown. Init sets the rotation from isSelect without
    /// changing this flag.
    /// </summary>
    private bool isRotate = true;
    /// <summary>
    /// Every case passes its arguments in the same form; types without a case do nothing on click.
    /// </summary>
    public void onBtnClick()
    {
        switch (type)
        {
            case AwardContent.ActivityType.CardCollection:
                m_script.GetComponent<AwardContent>().ChangeSelect(m_ActivityId, "", currentJsondata, type);
                // ReflashLogo must run before HideBtn, because HideBtn reads the isRotate value
                // that ReflashLogo has just flipped; the grid is repositioned after the visibility
                // change.
                if (m_ActivityId.Equals(type.ToString()))
                {
                    ReflashLogo();
                    HideBtn(AwardContent.ActivityType.CardCollection);
                    m_script.GetComponent<AwardContent>().m_grid.Reposition();
                }
                break;

            case AwardContent.ActivityType.SkillExchange:
                m_script.GetComponent<AwardContent>().ChangeSelect(m_ActivityId, "", currentJsondata, type);
                if (m_ActivityId.Equals(type.ToString()))
                {
                    ReflashLogo();
                    HideBtn(AwardContent.ActivityType.SkillExchange);
                    m_script.GetComponent<AwardContent>().m_grid.Reposition();
                }
                break;

            case AwardContent.ActivityType.Thief:
                m_script.GetComponent<AwardContent>().ChangeSelect(m_ActivityId, "", currentJsondata, type);
                break;

            case AwardContent.ActivityType.LevelReward:
                m_script.GetComponent<AwardContent>().ChangeSelect(m_ActivityId, "", currentJsondata, type);
                break;

            case AwardContent.ActivityType.PayWelfare://充值返利
                // Pay_Init sets currentJsondata together with currentGameObj; the call is skipped
                // when no data is held.
                if (currentJsondata != null)
                {
                    currentGameObj.GetComponent<RechargeRebate>().ChangeSelect(m_ActivityId, type, currentJsondata); 
                }
                
                break;
            case AwardContent.ActivityType.Continuity://连续充值
                if (currentJsondata != null)
                {
                    currentGameObj.GetComponent<RechargeRebate>().ChangeSelect(m_ActivityId, type, currentJsondata);
                }
                break;
            case AwardContent.ActivityType.SinglPen://单笔充值
                if (currentJsondata != null)
                {
                    currentGameObj.GetComponent<RechargeRebate>().ChangeSelect(m_ActivityId, type, currentJsondata);
                }
                break;
            case AwardContent.ActivityType.Quota:
                if (currentJsondata != null)
                {
                    currentGameObj.GetComponent<RechargeRebate>().ChangeSelect(m_ActivityId, type, currentJsondata);
                }
                break;
            case AwardContent.ActivityType.RandPay:
                if (currentJsondata != null)
                {
                    currentGameObj.GetComponent<RechargeRebate>().ChangeSelect(m_ActivityId, type, currentJsondata);
                }
                break;
            // Consumption types go to ConsumptiveCourtesy instead of RechargeRebate, with the same
            // arguments.
            case AwardContent.ActivityType.Cosumptive_Consume:
                if (currentJsondata != null)
                {
                    currentGameObj.GetComponent<ConsumptiveCourtesy>().ChangeSelect(m_ActivityId, type, currentJsondata); 
                }
                break;
            case AwardContent.ActivityType.Cosumptive_Quota:
                if (currentJsondata != null)
                {
                    currentGameObj.GetComponent<ConsumptiveCourtesy>().ChangeSelect(m_ActivityId, type, currentJsondata); 
                }
                break;
            case AwardContent.ActivityType.CardExchange:
                m_script.GetComponent<AwardContent>().ChangeSelect(m_ActivityId, "", currentJsondata, type);//灵魂兑换
                if (m_ActivityId.Equals(type.ToString()))
                {
                    ReflashLogo();
                    HideBtn(AwardContent.ActivityType.CardExchange);
                    m_script.GetComponent<AwardContent>().m_grid.Reposition();
                }
                break;
            case AwardContent.ActivityType.ContractExchange:
                 m_script.GetComponent<AwardContent>().ChangeSelect(m_ActivityId, "", currentJsondata, type);//灵契兑换
                 if (m_ActivityId.Equals(type.ToString()))
                 {
                     ReflashLogo();
                     HideBtn(AwardContent.ActivityType.ContractExchange);
                     m_script.GetComponent<AwardContent>().m_grid.Reposition();
                 }
                break;
        }
    }

    public void OnFlashNote(bool isTrue)
    {
        m_noteTex.SetActive(isTrue);
    }

    /// <summary>
    /// hasNews defaults to false, so the news marker stays hidden unless the caller asks for it.
    /// </summary>
    public void Init(string txtImageName, bool isSelect, AwardContent scripts,bool hasNews = false)
    {
        // The texture is assigned later in the callback; the path picks the folder for the client
        // language, e.g. name "a" with language "en" loads "Localization/en/textures/text/a".
        ResourceSystem.LoadAsync("Localization/" + GameClient.Instance.m_strLanguage + "/textures/text/" + txtImageName, delegate(Object a)
        {
            m_txtImage.mainTexture = a as Texture;
        });
        m_noteTex.SetActive(hasNews);
        m_script = scripts.gameObject;
        m_btn.target = this.gameObject;
        m_btn.functionName = "onBtnClick";
        // Selection chooses the button sprite and the logo's rotation target; 0.1 is the tween
        // duration.
        if (isSelect)
        {
            m_btn.gameObject.GetComponent<UISprite>().spriteName = "dayeqian_xuanzhong";
            TweenRotation.Begin(m_logoMask, 0.1f, new Quaternion(0, 0, 0, 1));
        }
        else
        {
            m_btn.gameObject.GetComponent<UISprite>().spriteName = "dayeqian_weixuanzhong";
            TweenRotation.Begin(m_logoMask, 0.1f, new Quaternion(0, 0, 180, 1));
        } if(this.type == AwardContent.ActivityType.LevelReward || this.type == AwardContent.ActivityType.Thief)
        {
            // LevelReward and Thief buttons show no logo; every other type shows it.
            m_logoMask.SetActive(false);
        }else
        {
            m_logoMask.SetActive(true);
        }     
    }
    /// <summary>
    /// Flips isRotate and tweens the logo to the matching target, so successive calls alternate
    /// between the two rotations.
    /// </summary>
    public void ReflashLogo()
    {
        isRotate = !isRotate;
        if (isRotate)
        {
            TweenRotation.Begin(m_logoMask, 0.1f, new Quaternion(0, 0, 0, 1));
        }
        else
        {
            TweenRotation.Begin(m_logoMask, 0.1f, new Quaternion(0, 0, 180, 1)); 
        }
    }

    /// <summary>
    /// Shows a text label in place of the texture and logo, and stores data and go for onBtnClick;
    /// m_script is not set here.
    /// </summary>
    public void Pay_Init(bool isSelect, bool hasNews,LitJson.JsonData data,GameObject go) //返利特殊处理
    {
        m_noteTex.SetActive(hasNews);
        m_btn.target = this.gameObject;
        m_btn.functionName = "onBtnClick";
        if (isSelect)
        {
            m_btn.gameObject.GetComponent<UISprite>().spriteName = "dayeqian_xuanzhong";
        }
        else
        {
            m_btn.gameObject.GetComponent<UISprite>().spriteName = "dayeqian_weixuanzhong";
        }
        this.m_txtImage.gameObject.SetActive(false);
        this.m_logoMask.SetActive(false);
        this.m_nameLabel.gameObject.SetActive(true);
        // PayWelfare uses a fixed title chosen by language; only "en" gets the English text.
        if (type == AwardContent.ActivityType.PayWelfare)
        {
            if (GameClient.Instance.m_strLanguage == "en")
            {
                
                m_nameLabel.text = "Recharge Welfare";
            }else
            {
                m_nameLabel.text = "充值奖励";
            }
        }else if(type == AwardContent.ActivityType.Quota)
        {
            
            LitJson.JsonData itemroot = null;
            // For Quota the data is an object of entries; itemroot ends as the last entry the loop
            // visits, and that entry's Title is shown.
            foreach (string j in data.Keys)
            {
                itemroot = data[j];
            }
            m_nameLabel.text = itemroot["Title"].ToString();
        }else
        {
            m_nameLabel.text = data["Title"].ToString();
        }
        this.currentGameObj = go;
        this.currentJsondata = data;          
    }
    /// <summary>
    /// Looks up this type's button list in AwardContent.m_Btns; a missing or empty list makes it
    /// return without changes.
    /// </summary>
    public void HideBtn(AwardContent.ActivityType type)
    {
        List<GameObject> Btns = null;
        if (m_script.GetComponent<AwardContent>().m_Btns.ContainsKey(type))
        {
            Btns = m_script.GetComponent<AwardContent>().m_Btns[type];
        }
        if(Btns == null || Btns.Count == 0)
        {
            return;
        }
        // Entries from index 1 onward follow isRotate, shown when true and hidden when false;
        // entry 0 is never changed here. With three buttons and isRotate false, entries 1 and 2
        // are hidden.
        if (isRotate)
        {
            for(int i = 1; i < Btns.Count; i++)
            {
                Btns[i].SetActive(true);
            }
        }
        else
        {
            for (int i = 1; i < Btns.Count; i++)
            {
                Btns[i].SetActive(false);
            }
        }
    }
}
