/*
 * Shows the rewards for a settled abyss period and claims them. Init fills the tip label from the
 * settlement rank and adds one reward item to the grid per award. The receive button sends the
 * settlement request and then fetches the abyss state again. It stores that state in
 * UserAbyssData, closes the window, and passes the new data, or null, to the callback given to
 * Init.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using LitJson;
using RO;
using P31RestKit;

public class CrystalAbyssReceiveReward : UIWindow
{
    public GameObject m_awardPrefab;
    public UIGridCenterSort m_awardGrid;
    public UILabel m_tips;
    public Action<UserAbyssData.AbyssData> m_funCall;

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.transparent = true;
        op.startTransferEffect = false;
    }

    public void Init(AbyssServiceController.AbyssSettleData data, Action<UserAbyssData.AbyssData> call)
    {
        m_funCall = call;

        m_tips.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_EffectTips"),
                      new string[] { data.rank.level.ToString(), data.rank.group_name.ToString(), data.rank.rank.ToString() });

        // Converts the awards to JSON text and parses it back, so each element can be indexed as
        // JsonData and passed to CommonReward.SetData.
        JsonData list = JsonMapper.ToObject(JsonMapper.ToJson(data.awards.awards));

        for (int i = 0; i < list.Count; i++)
        {
            CreateAwardItem(list[i]);
        }
    }

    public void CreateAwardItem(JsonData data)
    {
        GameObject item = UnityEngine.GameObject.Instantiate(m_awardPrefab);

        item.transform.parent = m_awardGrid.transform;
        item.transform.localScale = Vector3.one;
        item.transform.localPosition = new Vector3(0, 0, 0);

        // A null element still gets an instantiated item; only its SetData call is skipped.
        if (data != null)
        {
            item.GetComponent<CommonReward>().SetData(data, true);
        }

        // The grid is repositioned after every item, so N awards cause N repositions.
        m_awardGrid.Reposition();
    }

    public void OnClickReceive()
    {
        Settlement();
    }

    /// <summary>
    /// Loading stops only after the second request, so both calls stay behind one loading overlay.
    /// On a failed settlement the overlay is closed but the window stays open.
    /// </summary>
    private async void Settlement()
    {
        UISystem.Instance.StartLoading(gameObject);

        RestServiceClient.Response resp = await AbyssServiceController.Settlement();

        if (resp.success)
        {
            RestServiceClient.Response abyssResp = await AbyssServiceController.GetAbyss();

            UISystem.Instance.OnLoadOK(gameObject);

            if (abyssResp.success)
            {


                var obj = abyssResp.body.ParseData<AbyssServiceController.AbyssGetAbysseResp>();
                UserAbyssData.ResetAbyssData(obj.abyss);

                // The window is closed before the callback runs, so the callback acts with this
                // window already popped.
                OnClickClose();

                m_funCall?.Invoke(obj.abyss);
            }
            else
            {
                // If the second request fails, the cached abyss data is cleared and the callback
                // receives null instead of stale data.
                UserAbyssData.ResetAbyssData(null);

                OnClickClose();


                m_funCall?.Invoke(null);
            }


        }
        else
        {
            UISystem.Instance.OnLoadOK(gameObject);
        }
    }

    public void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
