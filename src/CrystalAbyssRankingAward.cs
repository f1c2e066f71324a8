/*
 * Fetches the rank reward list when the window loads and fills a scrollable grid with one item per
 * rank bracket. Each item also receives the player's own rank. The window closes itself if the
 * request fails. After a successful load it shows the challenge end time in the realm time zone.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

public class CrystalAbyssRankingAward : UIWindow
{
    //==list相关==
    public GameObject m_prefabList;
    public UIGrid m_gridList;
    public UIDraggablePanel m_drgpanelItems;

    public UILabel m_myrank_txt;

    //倒计时
    public UILabel m_DaysRemaining;

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.transparent = true;
        op.startTransferEffect = false;
        GetRankAwards();
    }

    async public void GetRankAwards()
    {
        // A loading indicator stays up while the request is awaited and is removed before the
        // success check.
        UISystem.Instance.StartLoading(gameObject);
        var rsp = await AbyssServiceController.GetRankAwards();
        UISystem.Instance.OnLoadOK(gameObject);
        if (rsp.success != true)
        {
            OnClickClose();
            return;
        }
        AbyssServiceController.AbyssRankAwardsData item = rsp.body.ParseData<AbyssServiceController.AbyssRankAwardsData>();
        Init(item);
        DateTime d = TimeProc.ToRealmTimeZone(UserAbyssData.abyssData.challenge_end_time);
        // For example, the end time is shown as "2024/06/30 18:00".
        string str = d.ToString("yyyy/MM/dd HH:mm");
        m_DaysRemaining.text = str;
    }

    public void Init(AbyssServiceController.AbyssRankAwardsData data)
    {
        if (data == null)
        {
            return;
        }
        //先删除子节点
        Transform parentTrans = m_gridList.transform;
        while (parentTrans.childCount > 0)
        {
            // Each child is detached before Destroy, which runs only at frame end. Without the
            // detach, childCount would never drop and the loop would not end.
            Transform child = parentTrans.GetChild(0);
            child.parent = null;
            GameObject.Destroy(child.gameObject);
        }
        m_gridList.Reposition();
        m_drgpanelItems.ResetPosition();
        m_gridList.transform.localPosition = new Vector3(0, 0, 0);
        //处理"我的排行"
        int myrank = data.my;
        // A rank of zero or below shows the no-rank text instead of a number.
        if (myrank <= 0)
        {
            m_myrank_txt.text = LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_NoRnak");
        }
        else
        {
            m_myrank_txt.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_MyRank"), myrank.ToString());
        }

        List<AbyssServiceController.AbyssRankAwardData> csr_chapterData = data.rank_awards;
        for (int i = 0; i < csr_chapterData.Count; i++)
        {
            GameObject item = GameObject.Instantiate(m_prefabList);
            item.transform.parent = m_gridList.transform;
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = new Vector3(0, 0, 0);
            item.GetComponent<RankingAwardItem>().SetRankAwardData(csr_chapterData[i], myrank);
        }

        // The list is laid out again and scrolled back to the start after the new items are added.
        m_gridList.Reposition();
        m_drgpanelItems.ResetPosition();
    }

    public void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
