/*
 * Shows one server-wide bonus stage: the purchase count it needs, its rewards, and a button that
 * is claimable, already claimed or still in progress. Init stores the stage and its index, fills
 * the reward slots and calls SetBtnStage. After a successful claim, OnClickReceive reloads the
 * stage from the shared battle pass data, raises the local battle pass coin balance, fires refresh
 * events and opens the reward popup.
 */
using LitJson;
using UnityEngine;

public class BuyPeopleNumStage : MonoBehaviour
{
    public UILabel m_buyPeopleNum;
    public CommonReward[] m_awardItems;
    public UILabel[] m_awardItemNames;
    public UIButton m_receiveBtn;
    public UIButton m_underwayBtn;
    public UILabel m_btnStateName;
    public UISprite m_btnStateSprite;

    private AwardStage awardStage;
    private int stage;
    public void Init(AwardStage _awardStage, int _stage)
    {
        awardStage = _awardStage;
        stage = _stage;

        m_buyPeopleNum.text = awardStage.UpgCum.ToString();
        // Each award needs a matching entry in m_awardItems and m_awardItemNames. The JSON round
        // trip turns the typed award into the JsonData that SetData takes.
        for (int i = 0; i < awardStage.Awards.Length; i++)
        {
            var awardItem = awardStage.Awards[i];
            m_awardItems[i].SetData(JsonMapper.ToObject(JsonMapper.ToJson(awardItem)), true);
            m_awardItemNames[i].text = Common.GetAwardNameByAwardType(awardItem.AwardType.ToString(), awardItem.AwardValue.ToString(),awardItem.AwardNum.ToString());
            m_awardItems[i].gameObject.SetActive(true);
            m_awardItemNames[i].gameObject.SetActive(true);
        }

        SetBtnStage();
    }

    public void SetBtnStage()
    {
        // Both buttons are reset first, so a repeat call after a claim starts from a clean state.
        m_receiveBtn.isEnabled = true;
        m_receiveBtn.gameObject.SetActive(false);
        m_underwayBtn.gameObject.SetActive(false);

        long[] awardReceived = UserBattlePassData.Instance.BattlePassAllInfo.GlobalAward.AwardReceived;
        // The stage is claimable only when the server-wide purchase count has reached its
        // threshold and the player's level meets BpassLevelLimit. Otherwise the in-progress button
        // is shown.
        if (UserBattlePassData.Instance.BattlePassAllInfo.GlobalAward.VipPurchased >= awardStage.UpgCum && UserBattlePassData.Instance.BattlePassAllInfo.Roleinfo.Level >= UserBattlePassData.Instance.BattlePassAllInfo.GlobalAward.BpassLevelLimit)
        {
            m_receiveBtn.gameObject.SetActive(true);
            // A null received list means nothing has been claimed, so the button stays claimable.
            if (awardReceived == null)
            {
                m_btnStateName.text = LanguageSystem.Instance.IDTable.GetUIString("firewar_getprice");
                return;
            }

            for (int i = 0; i < awardReceived.Length; i++)
            {
                // Claimed stage indices are compared with this stage's index. A match shows the
                // claimed label and disables the button.
                if (awardReceived[i] == stage)
                {
                    m_btnStateName.text = LanguageSystem.Instance.IDTable.GetUIString("lastinglogin_yilingqu");
                    m_receiveBtn.isEnabled = false;
                    return;
                }
            }

            m_btnStateName.text = LanguageSystem.Instance.IDTable.GetUIString("firewar_getprice");
            return;
        }
        
        m_underwayBtn.gameObject.SetActive(true);

    }

    public async void OnClickReceive()
    {
        var resp = await BattlePassController.ReceiveFullServiceBonus(stage);
        if (resp.success)
        {
            awardStage = UserBattlePassData.Instance.BattlePassAllInfo.GlobalAward.AwardStages[stage];
            SetBtnStage();

            for (int i = 0; i < awardStage.Awards.Length; i++)
            {
                if (awardStage.Awards[i].AwardType == 2002L) //《通行证货币》
                {
                    // Coin awards are added to the cached balance, so the updateCurrency event
                    // below shows the new amount.
                    UserBattlePassData.Instance.BattlePassAllInfo.Roleinfo.Bpcoins += awardStage.Awards[i].AwardValue;
                }
            }
            
            BattlePassController.Trigger(eventName.updateCurrency);
            BattlePassController.Trigger(eventName.checkRedPointForFullServiceBonus);
            UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/SeasonReceiveAward",
                box => box.GetComponent<SeasonReceiveAward>().Init(JsonMapper.ToObject(JsonMapper.ToJson(awardStage.Awards))));
        }
        else
        {
            BattlePassController.OpenMessageBox(resp.error);
        }
    }
}
