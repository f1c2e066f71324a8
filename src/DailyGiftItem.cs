/*
 * Shows one milestone gift on the daily-task progress bar. Init stores the threshold and the gift
 * JSON, then switches the circle, mask and mGou by whether the player's points reach the
 * threshold. If the threshold is reached but the gift is not yet claimed, Init asks
 * DailytasksControl to claim it at once. Clicking the gift later opens the award list built from
 * the stored Goods data.
 */
using UnityEngine;
using LitJson;

public class DailyGiftItem : MonoBehaviour
{
    /// <summary>
    /// Index 0 is shown while the threshold is unreached and index 1 once it is reached, so Init
    /// needs at least two entries.
    /// </summary>
    public GameObject[] mCircle;
    public GameObject mMask;
    public GameObject mGou;
    public UILabel mLabPoint;

    private int Point;
    private JsonData Data;

    private bool isGet;
    private bool canGet;


    public void Init(int point, int nowPoint, JsonData _data)
    {
        // Null data leaves the item as it was, so OnClickGift keeps using any Data stored by an
        // earlier call.
        if(_data == null)
        {
            return;
        }
        Data = _data;

        Point = point;
        mLabPoint.text = Point.ToString();
        canGet = nowPoint >= Point;
        if(canGet)
        {
            mCircle[0].SetActive(false);
            mCircle[1].SetActive(true);
        }
        else
        {
            mCircle[0].SetActive(true);
            mCircle[1].SetActive(false);
        }

        // Only the string "1" counts as claimed. With enough points, any other value starts the
        // claim request below, once per Init call.
        isGet = Data["IsGet"].ToString() == "1";
        if(canGet && !isGet)
        {
            UISystem.Instance.StartLoading(null);
            Singleton<DailytasksControl>.Instance.ReceiveGift(Point, (GameServer.Response res) =>
            {
                UISystem.Instance.OnLoadOK(null);
                // A failed claim closes the whole UIDailytasks window, not just this item.
                if(!res.Success)
                {
                    var Dailytasks = UISystem.Instance.FindWindow<UIDailytasks>();
                    UISystem.Instance.Backward(Dailytasks.gameObject);
                    return;
                }
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) =>
                {
                    AlphaBox alpha = layer.GetComponent<AlphaBox>();
                    alpha.setInfoText(LanguageSystem.Instance.IDTable.GetUIString("Daily_RewardTip"));
                    alpha.setHintsID("dialog_sclose");
                });
            });
        }
        // Mask and mGou follow reachability only, so a claimed gift and a freshly reached one look
        // the same here.
        mMask.gameObject.SetActive(canGet);
        mGou.gameObject.SetActive(canGet);
    }

    // 点击宝箱弹出可获得奖励窗口
    public void OnClickGift()
    {
        UISystem.Instance.CreateMessageBox("GUI/Dailytasks/DailytaskAward", (UIMessageBox layer) =>
        {
            layer.GetComponent<DailytasksAward>().Init(Data["Goods"]);
        });
    }
}
