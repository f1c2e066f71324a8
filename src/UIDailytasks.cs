/*
 * Window for daily tasks. OnLoad and OnRefresh fetch the daily data and pass it to
 * UpdateInterface, which is also called by the task rows after their own requests. UpdateInterface
 * stores the JSON in Data, where NowPoint and MaxPoint are parsed on each access. It then draws
 * the point total as digit images, places milestone gifts along the progress bar, and fills the
 * task list. Gift and task objects are pooled: every rebuild hides them all, then reactivates or
 * instantiates as many as needed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class UIDailytasks : UIWindow
{
    private JsonData Data;
    private int NowPoint { get { return int.Parse(Data["UserPoint"]["Now"].ToString()); } }
    private int MaxPoint { get { return int.Parse(Data["UserPoint"]["Max"].ToString()); } }

    // Label
    public UILabel mLabCoin;
    public UILabel mLabCash;
    // Process
    public GameObject[] mActivePoint;
    public SimpleProcessBar mActiveProcess;
    // Gift Position
    public float[] giftPosRange = new float[] { 0f, 820f };
    // Gameobject
    public Transform mProcessGiftParent;
    public UIGrid mTaskParent;
    // Prefab
    public GameObject processGiftPre;
    public GameObject taskItemPre;
    // Save GameObject
    private List<GameObject> giftList = new List<GameObject>();
    private List<GameObject> taskList = new List<GameObject>();
    // 存储tasklist 预制件起始位置和裁剪范围
    private Vector3 startPos;
    private Vector4 clipPos;

    /// <summary>
    /// Once true, rows are built with receiving disabled.
    /// </summary>
    private bool isGetMaxPoint;

    override protected void OnLoad(UISystem.Navigation op)
    {
        // The panel position and clip are saved only on first load. OnRefresh and later rebuilds
        // restore these saved values.
        op.startLoading = true;
        Singleton<DailytasksControl>.Instance.GetDailytaskData((GameServer.Response res) =>
        {
            UISystem.Instance.OnLoadOK(this.gameObject);
            if (!res.Success)
            {
                UISystem.Instance.Backward(this.gameObject);
                return;
            }
            // 因为task的预制件是mTaskParent的子物体，会在UpdateInterface里关闭和打开预制件，关闭时activeSelf为false，
            // 打开时activeSelf会更改mTaskParent的位置和裁剪范围,所以保存预制件打开后的mTaskParent的位置和裁剪范围
            startPos = mTaskParent.transform.parent.GetComponent<UIPanel>().transform.localPosition;
            clipPos = mTaskParent.transform.parent.GetComponent<UIPanel>().clipRange;
            UpdateInterface(res.Data);
        });
    }

    override protected void OnRefresh(UISystem.Navigation op)
    {
        op.startLoading = true;
        Singleton<DailytasksControl>.Instance.GetDailytaskData((GameServer.Response res) =>
        {
            UISystem.Instance.OnLoadOK(this.gameObject);
            if (!res.Success)
            {
                UISystem.Instance.Backward(this.gameObject);
                return;
            }
            UpdateInterface(res.Data);
        });
    }

    public void UpdateInterface(JsonData _data)
    {
        Data = _data;
        isGetMaxPoint = NowPoint >= MaxPoint;   // 是否已获取完所有礼物

        mLabCash.text = UserData.Instance.Info.Cash.ToString();
        mLabCoin.text = UserData.Instance.Info.Coins.ToString();

        SetActivePoint();
        SetProcessGift();
        SetTaskList();

        // Reaching the maximum stores ActiveNum "1" both in UserData and in PlayerPrefs under
        // "Active".
        if (NowPoint >= MaxPoint)
        {
            UserData.Instance.ActiveNum = "1";
            PlayerPrefs.SetString("Active", UserData.Instance.ActiveNum);
        }
    }
    // 计算活力值总数，并转换为各位数的数字，根据各位数的数字设置对应数字图片
    private void SetActivePoint()
    {
        int digitCount = 0;
        int[] digits = new int[3];
        if (NowPoint < 10)
        {
            digitCount = 1;
            digits[0] = NowPoint;
        }
        else if (NowPoint >= 10 && NowPoint <= 99)
        {
            digitCount = 2;
            digits[0] = NowPoint % 10;
            digits[1] = NowPoint / 10;
        }
        else if (NowPoint >= 100 && NowPoint <= 999)
        {
            digitCount = 3;
            digits[0] = NowPoint % 10;
            digits[1] = (NowPoint - digits[0]) / 10 % 10;
            digits[2] = NowPoint / 100;
        }
        for (int i = 0; i < mActivePoint.Length; i++)
        {
            if (i == (digitCount - 1))
            {
                mActivePoint[i].gameObject.SetActive(true);
                for (int j = 0; j < digitCount; j++)
                {
                    mActivePoint[i].transform.Find("num" + j).GetComponent<UITexture>().mainTexture = ResourceSystem.Load("UIAtlas/Dailytasks/num/" + digits[j]) as Texture;
                }
            }
            else
            {
                mActivePoint[i].gameObject.SetActive(false);
            }
        }
    }
    // 设置礼物队列
    private void SetProcessGift()
    {
        // 设置之前全部关闭
        for (int i = 0; i < giftList.Count; i++)
        {
            giftList[i].SetActive(false);
        }
        JsonData giftData = Data["PointInfo"];
        if (giftData == null)
        {
            return;
        }
        // PointInfo is read as an object whose keys are numeric thresholds and whose values are
        // gift data. The interpolation treats consecutive keys as ascending thresholds.
        IDictionary gifts = giftData;

        float processLength = 0;
        int giftIndex = 0;
        int threshold = 0, lastThreshold = 0;
        bool pushPoint = false;
        foreach (var key in gifts.Keys)
        {
            if (giftIndex == 0)
            {
                threshold = int.Parse(key.ToString());
            }
            else
            {
                lastThreshold = threshold;
                threshold = int.Parse(key.ToString());
            }
            // 第一次进度点超过玩家活跃点
            if (!pushPoint && NowPoint < threshold)
            {
                pushPoint = true;
                if (giftIndex == 0)
                {
                    processLength = (1f / gifts.Count) * (NowPoint / (float)threshold);
                }
                else
                {
                    processLength = (1f / gifts.Count) * (giftIndex + ((NowPoint - lastThreshold) / (float)(threshold - lastThreshold)));
                }
            }
            GameObject gift = GetOneGift();
            JsonData giftInfo = (JsonData)gifts[key];
            Vector3 pos = Vector3.zero;
            // With range 0 to 820 and four gifts, the positions come out as 205, 410, 615 and 820.
            pos.x = (giftPosRange[1] - giftPosRange[0]) / gifts.Count * (giftIndex + 1) + giftPosRange[0];
            gift.transform.localPosition = pos;
            // Init may send a claim request at once for a reached, unclaimed gift.
            gift.GetComponent<DailyGiftItem>().Init(threshold, NowPoint, giftInfo);
            giftIndex++;
        }
        // Points at or above every threshold fill the bar completely.
        if (!pushPoint)
        {
            processLength = 1;
        }
        mActiveProcess.SetProcess(processLength);
    }
    // 设置任务列表
    private void SetTaskList()
    {
        for (int i = 0; i < taskList.Count; i++)
        {
            taskList[i].SetActive(false);
        }
        JsonData taskData = Data["UserActivity"];
        if (taskData == null)
        {
            return;
        }
        if (!taskData.IsArray || taskData.Count == 0)
        {
            return;
        }
        for (int i = 0; i < taskData.Count; i++)
        {
            JsonData task = taskData[i];
            GetOneTask().GetComponent<DailytaskItem>().Init(!isGetMaxPoint, task);
        }
        // The grid is repositioned first, then the saved clip and position are put back, so a
        // rebuilt list starts from its top.
        mTaskParent.Reposition();
        mTaskParent.transform.parent.GetComponent<UIPanel>().clipRange = clipPos;
        mTaskParent.transform.parent.transform.localPosition = startPos;
    }
    
    // 获取每日任务进度点预制件
    private GameObject GetOneGift()
    {
        for (int i = 0; i < giftList.Count; i++)
        {
            if (giftList[i].activeInHierarchy == false)
            {
                giftList[i].SetActive(true);
                return giftList[i];
            }
        }

        GameObject gift = Instantiate(processGiftPre, mProcessGiftParent);
        giftList.Add(gift);
        return gift;
    }
    // 获取每个 task 任务预制件
    private GameObject GetOneTask()
    {
        for (int i = 0; i < taskList.Count; i++)
        {
            if (taskList[i].activeInHierarchy == false)
            {
                taskList[i].SetActive(true);
                return taskList[i];
            }
        }

        GameObject task = Instantiate(taskItemPre, mTaskParent.transform);
        taskList.Add(task);
        return task;
    }

    // 点击返回
    private void OnClickReturn()
    {
        UISystem.Instance.Backward(this.gameObject);
    }
    // 点击添加钻石
    private void OnClickAddCash()
    {
        UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", (layer) =>
        {
            // Opens the store on the tab reached through OnClickJinnzhuan, the same target as the
            // recharge choice in the row reset box.
            layer.GetComponent<UIStoreNew>().OnClickJinnzhuan();    
        });
    }
}
