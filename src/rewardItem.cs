/*
 * One row of the level reward track. InitItem reads the level's reward config by index, puts the
 * first free reward in slot 0 and the paid rewards in slots 1 onward. InitAwardItem sets each
 * slot's lock, claimed mark and red point from the player's level, paid status and claimed flags.
 * The two click handlers request the normal (0) or advanced (1) reward for this row's level and
 * show the returned awards.
 */
using LitJson;
using UnityEngine;

public class rewardItem : MonoBehaviour
{
    public UILabel m_level;
    public GameObject[] m_item;
    public CommonReward[] m_awardItem;
    public GameObject[] m_received;
    public GameObject[] m_renPoint;
    public GameObject[] m_lock;

    private LevelAward levelAward;
    private Awardscfg awardscfg;
    private int index;
    public void InitItem(int _index)
    {
        index = _index;
        levelAward = UserBattlePassData.Instance.BattlePassAllInfo.LevelAward;
        awardscfg = UserBattlePassData.Instance.BattlePassAllInfo.LevelAward.Awardscfg[index];

        m_level.text = awardscfg.Level.ToString() + LanguageSystem.Instance.IDTable.GetUIString("BattlePass_level");
        // All slots are hidden first, so a config with fewer rewards leaves no stale slots
        // showing.
        for (int i = 0; i < m_item.Length; i++)
        {
            m_item[i].gameObject.SetActive(false);
        }

        if (awardscfg.Vip0Awards != null && awardscfg.Vip0Awards.Length != 0)
        {
            // Only the first free award is shown, in slot 0.
            InitAwardItem(awardscfg.Vip0Awards[0],0);
        }
        
        if (awardscfg.Vip1Awards != null && awardscfg.Vip1Awards.Length != 0)
        {
            for (int i = 0; i < awardscfg.Vip1Awards.Length; i++)
            {
                // Paid awards start at slot 1, so m_item and the related arrays need one more
                // entry than the paid award count.
                InitAwardItem(awardscfg.Vip1Awards[i],i+1);
            }
        }
    }

    private void InitAwardItem(Award vipAward,int awardType)
    {
        m_item[awardType].gameObject.SetActive(true);
        m_awardItem[awardType].SetData(JsonMapper.ToObject(JsonMapper.ToJson(vipAward)), true);
        // A level above the player's current level locks the slot whatever the paid status.
        if (awardscfg.Level > UserBattlePassData.Instance.BattlePassAllInfo.Roleinfo.Level)
        {
            m_lock[awardType].gameObject.SetActive(true);
            m_received[awardType].gameObject.SetActive(false);
            m_renPoint[awardType].gameObject.SetActive(false);
        }
        else
        {
            m_lock[awardType].gameObject.SetActive(false);
            m_received[awardType].gameObject.SetActive(false);
            m_renPoint[awardType].gameObject.SetActive(true);
            if (awardType == 0)
            {
                // Claimed flags are looked up by the config's level, not by the row index.
                if (UserBattlePassData.Instance.recNormal[awardscfg.Level].Equals(true))
                {
                    m_received[awardType].gameObject.SetActive(true);
                    m_renPoint[awardType].gameObject.SetActive(false);
                }
            }
            else
            {
                // Paid slots stay locked while the player's Vip value is 0, even when the level is
                // reached.
                if (UserBattlePassData.Instance.BattlePassAllInfo.Roleinfo.Vip == 0)
                {
                    m_lock[awardType].gameObject.SetActive(true);
                    m_received[awardType].gameObject.SetActive(false);
                    m_renPoint[awardType].gameObject.SetActive(false);
                    return;
                }
                
                if (UserBattlePassData.Instance.recAdvanced[awardscfg.Level].Equals(true))
                {
                    m_received[awardType].gameObject.SetActive(true);
                    m_renPoint[awardType].gameObject.SetActive(false);
                }
            }
        }
    }

    public async void OnClickReceiveAwardNormal()
    {
        // The second argument selects the track: 0 for the free reward here, 1 for the paid one in
        // OnClickReceiveAwardAdvanced.
        var resp = await BattlePassController.ReceiveLevelAward((int)awardscfg.Level, 0);
        if (resp.success)
        {
            UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/SeasonReceiveAward",
                box => box.GetComponent<SeasonReceiveAward>().Init(JsonMapper.ToObject(JsonMapper.ToJson(resp.body.ParseData<ReceiveLevelawardData>().Awards))));
        }
        else
        {
            BattlePassController.OpenMessageBox(resp.error);
        }
    }
    
    public async void OnClickReceiveAwardAdvanced()
    {
        var resp = await BattlePassController.ReceiveLevelAward((int)awardscfg.Level, 1);
        if (resp.success)
        {
            UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/SeasonReceiveAward",
                box => box.GetComponent<SeasonReceiveAward>().Init(JsonMapper.ToObject(JsonMapper.ToJson(resp.body.ParseData<ReceiveLevelawardData>().Awards))));
        }
        else
        {
            BattlePassController.OpenMessageBox(resp.error);
        }
    }
}
