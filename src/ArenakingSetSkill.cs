/*
 * Lets the user pick a new skill for one arena-king card. Init shows the card and requests the
 * offered skills; the response fills the skill elements and locks them when a choice already
 * exists and no refresh is pending. OnSelect records the chosen index and OnSaveSkill submits it.
 * OnUpdateSkill confirms the cash cost and then requests a new set. m_strCash holds the server's
 * price for the next refresh; it is shown in the prompt and subtracted locally after a refresh
 * succeeds.
 */
using Newtonsoft.Json;
using UnityEngine;
using System;
using LitJson;
using DG.Tweening;

public class ArenakingSetSkill : UIWindow
{
    public Transform m_tranParent;
    public ArenakingSkillElement[] m_skillEle;

    private string m_strID;
    /// <summary>
    /// Price of the next refresh as the server reports it; "0" until the first GetSkill response.
    /// </summary>
    private string m_strCash = "0";
    private CardObject cardObject;
    /// <summary>
    /// -1 means nothing is selected; it is reset after each refresh.
    /// </summary>
    private int m_selectIndex = -1; 
    //功能函数
    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;
    }

    public void Init(string id)
    {
        UserCardInfo info = UserData.Instance.ArenaKingCards.GetUserCardInfo(id);
        // For an unknown card id the window stays in its loading state and no request is sent.
        if(info == null)
        {
            UISystem.Instance.StartLoading(gameObject);
            return;
        }
        m_strID = id;

        CardObject.Destroy(cardObject);
        cardObject = CardObject.Create(CardObject.Type.Middle, m_tranParent);
        // The card is moved 730 units left and to z -8.
        cardObject.transform.localPosition = new Vector3(cardObject.transform.localPosition.x - 730,cardObject.transform.localPosition.y, -8);

        cardObject.Init(info);
        // The shown level is forced to 15 whatever the card info holds.
        cardObject.level = 15;

        WWWForm form = new WWWForm();
        form.AddField("UserCardId",m_strID);
        GameServer.Instance.Request("arenaking.php?do=GetSkill", form, NetRGetSkill);
    }

    private void NetRGetSkill(GameServer.Response ret)
    {
       // Loading ends before the success check, so both paths release it.
       UISystem.Instance.OnLoadOK(gameObject);
        if (ret.Success)
        {
            UserCardInfo info = UserData.Instance.ArenaKingCards.GetUserCardInfo(m_strID);

            //更新数据
            m_strCash = ret.Data["Cash"].ToString();

           //得到数据
            string[] skills = ret.Data["Skills"].ToString().Split('_');
            // Elements are indexed by the number of skills received, so the server must not send
            // more skills than m_skillEle holds.
            int refresh = int.Parse(ret.Data["Refresh"].ToString());

            for(int i = 0;i< skills.Length;++i)
            {
                m_skillEle[i].Init(skills[i],i);
                // A Refresh of 0 together with a real SkillNew (not empty, not "0") means a skill
                // is already chosen: every element is greyed and the match is highlighted. With
                // SkillNew "105" and skills "101_105_109", index 1 is marked.
                if(refresh == 0 && !string.IsNullOrEmpty( info.SkillNew) && info.SkillNew != "0")
                {
                    m_skillEle[i].showBtn(false);
                    if(info.SkillNew == skills[i])
                    {
                        m_skillEle[i].SetSelect(i);
                    }
                }
                else
                {
                    m_skillEle[i].showBtn(true);
                }
            }
        }
        else
        {
            UISystem.Instance.Backward(gameObject,null);
        }
    }

    void OnGUICancel()
    {
        UISystem.Instance.Backward(gameObject, null);
    }

    void OnClickCard()
    {
        CardRuneDetailsWindow.ShowUserCard(m_strID, CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
    }

    void OnSelect(int index)
    {
        // Clicking the element already selected changes nothing; a different index updates every
        // element's highlight.
        if ( m_selectIndex == -1 || m_selectIndex != index)
        {
            m_selectIndex = index;
            for (int i = 0; i < m_skillEle.Length; ++i)
            {
                m_skillEle[i].SetSelect(m_selectIndex);
            }
        }
    }

    void OnSaveSkill()
    {
        // Nothing is sent until a valid element has been selected.
        if (m_selectIndex < 0 || m_selectIndex >= m_skillEle.Length)
        {
            return;
        }

        NetSSelectNewSkill(m_skillEle[m_selectIndex].ID);
    }

    public void NetSSelectNewSkill(string id)
    {
        UISystem.Instance.StartLoading(gameObject);

        WWWForm form = new WWWForm();
        form.AddField("UserCardId", m_strID);
        form.AddField("Skill", id);
        GameServer.Instance.Request("arenaking.php?do=SelectNewSkill", form, NetRSelectNewSkill);
        
    }

    private void NetRSelectNewSkill(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if(ret.Success)
        {
            // On success every element is greyed so no second pick can be made, and both card
            // collections store the new skill id before going back.
            for (int i = 0; i < m_skillEle.Length; ++i)
            {
                m_skillEle[i].showBtn(false);
            }

            UserData.Instance.ArenaKingCards.UpdateCard(m_strID, m_skillEle[m_selectIndex].ID);
            UserData.Instance.ArenaKingCardGroup.UpdateCard(m_strID, m_skillEle[m_selectIndex].ID);
            
            // The window revealed by Backward is cast to UIArenakingConfigureCard; any other type
            // gives null here.
            UIArenakingConfigureCard uiCard = UISystem.Instance.Backward(gameObject, null) as UIArenakingConfigureCard;

            uiCard.UpdateEffect();
        }
        else
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("http_io", "dialog_sclose");
            });
        }
    }

    void OnUpdateSkill()
    {
        // The refresh price and the user's current cash are passed to the prompt's $0 formatting.
        string[] values = new string[2] { m_strCash, UserData.Instance.Info.Cash.ToString() };

        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate (UIMessageBox layer)
        {
            AgreeCancelBox box = layer.GetComponent<AgreeCancelBox>();
            box.Init("pvpRefreshSkillTips$0");

            box.Format(values);

            box.SetCallback(delegate (int ret)
            {
                // Only a result of 1 starts the refresh.
                if (ret == 1)
                {
                    NetSFreshSkill();
                }
            });
        });
        
     
    }

    public void NetSFreshSkill()
    {
        UISystem.Instance.StartLoading(gameObject);

        WWWForm form = new WWWForm();
        form.AddField("UserCardId", m_strID);
        GameServer.Instance.Request("arenaking.php?do=FreshSkill", form, NetRFreshSkill);
    }

    private void NetRFreshSkill(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);

        if (ret.Success)
        {
            // A new set of skills invalidates the old selection.
            m_selectIndex = -1;
            UserCardInfo info = UserData.Instance.ArenaKingCards.GetUserCardInfo(m_strID);
            // The old price is subtracted before m_strCash is overwritten with the next one; a
            // price of "50" and 200 cash leave 150.
            UserData.Instance.Info.Cash -= int.Parse(m_strCash);

            //更新数据
            m_strCash = ret.Data["Cash"].ToString();

            //得到数据
            string[] skills = ret.Data["Skills"].ToString().Split('_');
            for (int i = 0; i < skills.Length; ++i)
            {
                m_skillEle[i].Init(skills[i], i);
                m_skillEle[i].showBtn(true);
            }
        }
    }
}
