/*
 * Page for the server-wide battle pass bonuses. InitPage caches GlobalAward, then fills the
 * condition and purchase-count labels, the stage widgets and four progress segments from it, so it
 * must run again after that data changes. The participate-server button fetches the server group
 * before opening the list box that reads it.
 */
using LitJson;
using UnityEngine;

public class fullServiceBonusPage : MonoBehaviour
{
    public UILabel m_lable_condition;
    public UILabel m_lable_peopleNum;
    public BuyPeopleNumStage[] m_buyPeopleNumStages;
    public UISprite[] slider;
    public UILabel[] sliderLable;
    public UISprite[] sliderArrows;
    private GlobalAward globalAward;

    public void InitPage()
    {
        globalAward = UserBattlePassData.Instance.BattlePassAllInfo.GlobalAward;
        InitTop();
        InitStaegs();
        InitSlider();
    }

    private void InitTop()
    {
        m_lable_condition.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("BattlePass_condition"),
            new string[]
            {
                globalAward.BpassLevelLimit.ToString()
            });
        m_lable_peopleNum.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("BattlePass_people"),
            new string[]
            {
                globalAward.VipPurchased.ToString()
            });
    }

    private void InitStaegs()
    {
        for (int i = 0; i < globalAward.AwardStages.Length && i < m_buyPeopleNumStages.Length; i++)
        {
            // Stages beyond the page's slots are not shown.
            m_buyPeopleNumStages[i].Init(globalAward.AwardStages[i], i);
        }
    }
    
    private void InitSlider()
    {
        long beforeUpgCum = 0;
        // Segment i covers purchases from the previous stage's threshold up to stage i's. This
        // needs at least four stages and four entries in each slider array.
        for (int i = 0; i < 4; i++)
        {
            // With thresholds 100, 300, 600 and 1000 and 400 purchases, segments 0 and 1 are
            // completed. Segment 2 shows 200 remaining and fills (400-300)/(600-300), about 0.33.
            // Segment 3 is not yet open, with fill 0.
            if (beforeUpgCum <= globalAward.VipPurchased && globalAward.VipPurchased <  globalAward.AwardStages[i].UpgCum)
            {
                sliderLable[i].text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("BattlePass_peopleBonus"),
                    new string[]
                    {
                        (globalAward.AwardStages[i].UpgCum - globalAward.VipPurchased).ToString()
                    });
                sliderArrows[i].color = new Color(91 / 255f, 91 / 255f, 93 / 255f);
                slider[i].fillAmount = (globalAward.VipPurchased - beforeUpgCum) / (float)(globalAward.AwardStages[i].UpgCum - beforeUpgCum);
            }
            else if (globalAward.VipPurchased >= globalAward.AwardStages[i].UpgCum)
            {
                sliderLable[i].text = LanguageSystem.Instance.IDTable.GetUIString("HD_dungeon_completed");
                sliderArrows[i].color = new Color(253 / 255f, 203 / 255f, 101 / 255f);
                slider[i].fillAmount = 1;
            }
            else if (globalAward.VipPurchased < beforeUpgCum)
            {
                sliderLable[i].text = LanguageSystem.Instance.IDTable.GetUIString("BattlePass_notYetOpen");
                sliderArrows[i].color = new Color(91 / 255f, 91 / 255f, 93 / 255f);
                slider[i].fillAmount = 0;
            }

            // This threshold becomes the next segment's lower bound.
            beforeUpgCum = globalAward.AwardStages[i].UpgCum;
        }
    }
    
    public async void OnClickParticipateServerBtn()
    {
        // Awaited first, so ParticipateServer is loaded before the box's Init reads it.
        await BattlePassController.GetParticipateServerGroup();
        UISystem.Instance.CreateMessageBox("GUI/BattlePass/ParticipateServerMessageBox", layer =>
        {
            layer.gameObject.GetComponent<ParticipateServerMessageBox>().Init();
        });
    }
}
