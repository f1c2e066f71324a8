/*
 * Pop-up that lists the rewards of one milestone gift. Init instantiates one award head per JSON
 * entry under mItemParent and makes the heads draggable when there are more than four. It then
 * shifts the row by the item count before the grid repositions it. OnConfirm closes the box.
 */
using UnityEngine;
using LitJson;

public class DailytasksAward : UIMessageBox
{
    public Transform mItemParent;

    public void Init(JsonData _data)
    {
        if(_data == null || _data.Count == 0)
        {
            return;
        }
        int total = _data.Count;
        // Beyond four items each head's collider drives the parent draggable panel, so the row can
        // scroll.
        bool hasScroller = total > 4;
        for (int i = 0; i < total; i++)
        {
            JsonData data = _data[i];
            GameObject awardInfo = Instantiate(SimpleAwardHead.CreatAwardHead(), mItemParent);
            awardInfo.GetComponent<SimpleAwardHead>().Init(data); ;
            if(hasScroller)
                awardInfo.transform.Find("Collider").gameObject.AddComponent<UIDragPanelContents>().draggablePanel = mItemParent.parent.GetComponent<UIDraggablePanel>();
        }
        SetItemParentPos(total);
        mItemParent.GetComponent<UIGrid>().Reposition();
    }
    // 根据件数设置位置
    private void SetItemParentPos(int total)
    {
        Vector3 supposedPos = mItemParent.localPosition;
        if (total == 1)
            supposedPos.x = 0;
        else if (total == 2)
            supposedPos.x = -65;
        else if (total == 3)
            supposedPos.x = -130;
        else
            supposedPos.x = -195;
        mItemParent.localPosition = supposedPos;
    }
    private void OnConfirm()
    {
        Cancel();
    }
}
