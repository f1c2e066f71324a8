/*
 * Shows a message box listing how award entries raise or lower named trend values. ShowTrendValues
 * opens the box from its prefab path, calls Init with the entries, and registers the caller's
 * callback on the box. An empty list skips the box and runs the callback straight away.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class EvilWaveTrendValues : UIMessageBox
{
    [SerializeField]
    private GameObject ItemPrefab;
    [SerializeField]
    private UIGrid ContentGrid;
    [SerializeField]
    private UIDraggablePanel ContentPanel;

    public void Init(List<JsonData> datas)
    {
        int id;
        int value;
        string text;
        GameObject item;
        // Entries whose AwardValue is not a key of TrendValues, or whose AwardNum is 0, produce no
        // row. Example: AwardNum -2 gives a Decrement line filled with that trend's name, and the
        // number itself is not shown.
        foreach (var data in datas)
        {
            id = int.Parse(data["AwardValue"].ToString());
            if (Singleton<EvilWaveDataCenter>.Instance.TrendValues.ContainsKey(id))
            {
                value = int.Parse(data["AwardNum"].ToString());
                if (value != 0)
                {
                    text = value > 0 ? Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("EvilWave_TrendValue_Increment"), new string[] { Singleton<EvilWaveDataCenter>.Instance.TrendValues[id] })
                         : Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("EvilWave_TrendValue_Decrement"), new string[] { Singleton<EvilWaveDataCenter>.Instance.TrendValues[id] });
                    item = Instantiate(ItemPrefab, ContentGrid.transform);
                    SetItemInfo(item, value > 0, text);
                }
            }
        }
        // The template is hidden only after cloning, so the clones are created from it while it is
        // still active.
        ItemPrefab.SetActive(false);
        // The grid is repositioned one tick after the rows are added. One tick later, if the panel
        // cannot scroll horizontally, its drag amount is set to 0 horizontally and 0.5 vertically.
        GameClient.Instance.NextTick(() =>
        {
            ContentGrid.Reposition();
            GameClient.Instance.NextTick(() =>
            {
                if (!ContentPanel.shouldMoveHorizontally)
                {
                    ContentPanel.SetDragAmount(0, 0.5f, false);
                }
            });
        });
    }


    private void SetItemInfo(GameObject obj, bool isInc, string text)
    {
        UILabel txtLabel = obj.GetComponent<UILabel>();
        if (txtLabel != null)
        {
            txtLabel.text = text;
        }
    }

    private void OnClick()
    {
        Confirm();
    }

    public static void ShowTrendValues(List<JsonData> TrendValues, UILayer.ZOrder zorder, System.Action FinishedCallback)
    {        
        if (TrendValues.Count <= 0)
        {
            FinishedCallback?.Invoke();
            return;
        }

        UISystem.Instance.CreateMessageBox("GUI/EvilWave/EvilWaveTrendValues", zorder, (layer) => {
            var evilWaveTrendValues = layer.GetComponent<EvilWaveTrendValues>();
            evilWaveTrendValues.Init(TrendValues);
            evilWaveTrendValues.SetCallback((_) => FinishedCallback?.Invoke());
        });
    }
}
