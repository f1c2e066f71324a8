/*
 * Drives the level-up page of the card growth window. RefreshPage reads the card's level and cap,
 * or level 1 and cap 15 when no user card is shown, draws the current attack and HP, then computes
 * the preview and the page state. The plus, minus and auto buttons change addLv, and each change
 * recomputes the preview, the coin cost summed from StrengConf and which buttons are enabled.
 * Confirm sends addLv to the server and, on success, deducts the shown cost, updates the card and
 * redraws the page.
 */
using UnityEngine;

public class StrengthenPage : MonoBehaviour
{
    public UILabel m_labLv;
    public UILabel m_labPreviewAddLv;
    public UILabel m_labAtk;
    public UILabel m_labPreviewAtk;
    public UILabel m_labAddAtk;
    public UILabel m_labHp;
    public UILabel m_labPreviewHp;
    public UILabel m_labAddHp;

    public GameObject m_skill1;
    public GameObject m_skill2;

    public UILabel m_labAddLv;
    public UIButton m_addBtn;
    public UIButton m_subBtn;
    public UILabel m_consumeGold;
    public GameObject m_state1;
    public GameObject m_state2;
    public GameObject m_strengthenSucceed;
    
    public UIButton m_confirmBtn;

    /// <summary>
    /// Pending levels to add in the preview; 0 means no preview.
    /// </summary>
    int addLv = 0;
    int Level;
    int CurrentMaxLevel;
    public void RefreshPage()
    {
        if (CardGrowthWindow.m_fromUserCardInfo)
        {
            Level = CardGrowthWindow.m_userCardInfo.Level;
            CurrentMaxLevel = CardGrowthWindow.m_userCardInfo.CurrentMaxLevel;
        }
        else
        {
            Level = 1;
            CurrentMaxLevel = 15;
        }
            
        m_labLv.text = "LV." + Level;
        // At the cap the shown stats include the card's extra AddAtk and AddHp; below the cap they
        // are the table values for the level.
        if (Level >= CurrentMaxLevel)
        {
            m_labAtk.text = (CardGrowthWindow.m_cardinfo.AttackArray[Level] + CardGrowthWindow.m_userCardInfo.AddAtk).ToString();
            m_labHp.text = (CardGrowthWindow.m_cardinfo.HpArray[Level] + CardGrowthWindow.m_userCardInfo.AddHp).ToString();
        }
        else
        {
            m_labAtk.text = CardGrowthWindow.m_cardinfo.AttackArray[Level].ToString();
            m_labHp.text = CardGrowthWindow.m_cardinfo.HpArray[Level].ToString();
        }
        UpdateCardPreviewInformation();
        SetStrengthenPageState();
    }
    /// <summary>
    /// Finds the most levels the user can afford up to the cap, adding each level's cost in turn.
    /// Example: at Level 3 with costs 100 and 200 for levels 4 and 5 and 250 coins, level 4 fits at
    /// 100, level 5 would total 300, so addLv becomes 1. If not even one level fits, addLv keeps
    /// its previous value.
    /// </summary>
    public void OnClickAutoBtn()
    {
        int goldNum = 0;
        for (int i = 1; i <= CurrentMaxLevel - Level; i++)
        {
            goldNum += CardGrowthWindow.m_strengAndWashData.StrengConf[i + Level];
            if (goldNum > UserData.Instance.Info.Coins)
            {
                break;
            }
            addLv = i;
        }

        UpdateCardPreviewInformation();
    }
    public void OnClickAddBtn()
    {
        Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.OnclickAdd);
        // Not clamped here; UpdateCardPreviewInformation disables this button once the cap or the
        // coin limit is reached.
        addLv++;
        UpdateCardPreviewInformation();
    }
    public void OnClickSubBtn()
    {
        if (addLv <= 0)
        {
            return;
        }
        addLv--;
        UpdateCardPreviewInformation();
    }
    public void OnClickConfirmBtn()
    {
        Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.OnclickStrength);
        // Disabling the button's message component blocks a second request until the reply comes.
        // It is re-enabled at once on failure, or in the delayed callback on success.
        m_confirmBtn.transform.GetComponent<UIButtonMessage>().enabled = false;
        WWWForm paramsForm = new WWWForm();
        paramsForm.AddField("UserCardId", CardGrowthWindow.m_userCardInfo.UserCardId);
        paramsForm.AddField("AddLevel", addLv);
        GameServer.Instance.Request("/strengandwash.php?do=StrengCard", paramsForm,delegate (GameServer.Response res)
        {
            if (res.Success)
            {
                // Deducts the shown cost before RefreshPage rewrites m_consumeGold; with addLv
                // reset to 0, the redraw then shows a cost of 0.
                UserData.Instance.Info.Coins -= int.Parse(m_consumeGold.text);
                addLv = 0;
                CardGrowthWindow.m_userCardInfo.UpdateCardByCardGrowth((int)res.Data["CardLevel"], res.Data["UserCardId"].ToString());
                CardGrowthWindow cgw = UISystem.Instance.FindWindow<CardGrowthWindow>();
                cgw.RefreshCardObject();
                cgw.UpdateCurrency();
                RefreshPage();
                UserData.Instance.RequestUserCards();
                m_strengthenSucceed.SetActive(true);
                // Shows the success marker, then hides it and re-enables confirm in a callback
                // scheduled through NextTick with 2.
                GameClient.Instance.NextTick(delegate ()
                {
                    m_strengthenSucceed.SetActive(false);
                    Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.FinishStrengthCard);
                    m_confirmBtn.transform.GetComponent<UIButtonMessage>().enabled = true;
                }, 2);
            }
            else
            {
                m_confirmBtn.transform.GetComponent<UIButtonMessage>().enabled = true;
            }
            
        });
    }
    private void UpdateCardPreviewInformation()
    {
        // Target level after the pending additions.
        int _addLv = Level + addLv;
        int atk;
        int hp;
        // At the cap the preview equals the shown stats, so both gains come out as +0.
        if (Level >= CurrentMaxLevel)
        {
            atk = int.Parse(m_labAtk.text);
            hp = int.Parse(m_labHp.text);
        }
        else
        {
            atk = CardGrowthWindow.m_cardinfo.AttackArray[_addLv];
            hp = CardGrowthWindow.m_cardinfo.HpArray[_addLv];
        }

        int needCoins=0;
       
        // Sums the cost of each added level. Example: Level 3 with addLv 2 adds StrengConf[4] and
        // StrengConf[5].
        for (int i = 1; i <= addLv; i++)
        {
            needCoins += CardGrowthWindow.m_strengAndWashData.StrengConf[i + Level ];
        }
        m_consumeGold.text = needCoins.ToString();
        // This checks whether one more level is affordable. It reads StrengConf[Level+addLv+1], the
        // cost of the next level.
        if (_addLv >= CurrentMaxLevel || needCoins+CardGrowthWindow.m_strengAndWashData.StrengConf[addLv + Level + 1] > UserData.Instance.Info.Coins)
        {
            m_addBtn.isEnabled = false;
        }
        else
        {
            m_addBtn.isEnabled = true;
        }
        // Minus works only while levels are pending.
        m_subBtn.isEnabled = addLv > 0;

        m_labAddLv.text = addLv.ToString();
        m_labPreviewAddLv.text = "+" + addLv.ToString();
        m_labPreviewAtk.text = atk.ToString();
        m_labPreviewHp.text = hp.ToString();
        m_labAddAtk.text = "+" + (atk - int.Parse(m_labAtk.text)).ToString();
        m_labAddHp.text = "+" + (hp - int.Parse(m_labHp.text)).ToString();
        // Skill preview: from below level 5, reaching 5 to 9 shows LockSkill1 in the first slot,
        // and reaching 10 or more shows both skills. From level 5 to 9, reaching 10 shows
        // LockSkill2 in the first slot. A skill with no data or an empty name leaves its slot as
        // it was, and every other case hides both slots.
        if (addLv > 0)
        {
            if (Level < 5)
            {
                if (_addLv >= 5 && _addLv < 10)
                {
                    m_skill2.SetActive(false);
                    SkillData data = Singleton<SkillDataBase>.Instance.GetSkillData(CardGrowthWindow.m_cardinfo.LockSkill1);
                    if (data != null && !string.IsNullOrEmpty(data.Name))
                    {
                        m_skill1.SetActive(true);
                        m_skill1.transform.Find("name").GetComponent<UILabel>().text = data.Name;
                        return;
                    }

                }
                else if (_addLv >= 10)
                {
                    SkillData data1 = Singleton<SkillDataBase>.Instance.GetSkillData(CardGrowthWindow.m_cardinfo.LockSkill1);
                    if (data1 != null && !string.IsNullOrEmpty(data1.Name))
                    {
                        m_skill1.SetActive(true);
                        m_skill1.transform.Find("name").GetComponent<UILabel>().text = data1.Name;
                    }

                    SkillData data2 = Singleton<SkillDataBase>.Instance.GetSkillData(CardGrowthWindow.m_cardinfo.LockSkill2);
                    if (data2 != null && !string.IsNullOrEmpty(data2.Name))
                    {
                        m_skill2.SetActive(true);
                        m_skill2.transform.Find("name").GetComponent<UILabel>().text = data2.Name;
                        return;
                    }

                }
                else
                {
                    m_skill1.SetActive(false);
                    m_skill2.SetActive(false);
                }
            }
            else if (Level >= 5 && Level < 10)
            {

                if (_addLv >= 10)
                {
                    SkillData data2 = Singleton<SkillDataBase>.Instance.GetSkillData(CardGrowthWindow.m_cardinfo.LockSkill2);
                    if (data2 != null && !string.IsNullOrEmpty(data2.Name))
                    {
                        m_skill1.SetActive(true);
                        m_skill1.transform.Find("name").GetComponent<UILabel>().text = data2.Name;
                        return;
                    }

                }
                else
                {
                    m_skill1.SetActive(false);
                    m_skill2.SetActive(false);
                }
            }
            else
            {
                m_skill1.SetActive(false);
                m_skill2.SetActive(false);
            }
        }
        else
        {
            m_skill1.SetActive(false);
            m_skill2.SetActive(false);
        }
    }
    /// <summary>
    /// Shows the upgrade panel below the cap and the maxed panel at the cap; confirm appears only
    /// below the cap and when a real user card is shown.
    /// </summary>
    private void SetStrengthenPageState()
    {
        m_state1.SetActive(Level < CurrentMaxLevel);
        m_state2.SetActive(Level >= CurrentMaxLevel);
        m_confirmBtn.gameObject.SetActive(Level < CurrentMaxLevel && CardGrowthWindow.m_fromUserCardInfo);
    }
}
