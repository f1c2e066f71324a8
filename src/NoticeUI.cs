/*
 * Shows notices one at a time as a top bar that slides in, stays for m_fLifeTime and slides out.
 * Create waits until the player is out of battle, instantiates the notice under the UI camera and
 * puts it in a static queue. Each notice starts its begin sequence at once, but one queued behind
 * another is kept inactive until the one ahead finishes, removes itself from the queue and
 * activates the next.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZFramework.Utilities;

public class NoticeUI : MonoBehaviour
{
    /// <summary>
    /// The head of the queue is the notice currently on screen.
    /// </summary>
    private static Queue<NoticeUI> m_queNotices = new Queue<NoticeUI>();

    public StringIDLabel m_pobjNoticeLabel; // 标题
    public TweenPosition m_pobjTopBar; // 顶部Bar动画
    public float m_fLifeTime = 1; // 显示时间

    private Action onFinished;

    /// <summary>
    /// 显示公告
    /// </summary>
    private async void begin(string stringID, string[] paramList, Action onFinished)
    {
        // 标题文字
        m_pobjNoticeLabel.stringID = stringID;
        m_pobjNoticeLabel.Format(paramList);

        // 保存回调
        this.onFinished = onFinished;

        // 播放开场动画
        TaskCompletionSource<bool> tcOnEnter = new TaskCompletionSource<bool>();
        m_pobjTopBar.Reset();
        // The tween's finish callback completes the task, which lets the sequence await the enter
        // animation.
        m_pobjTopBar.onFinished = tweener =>
        {
            tcOnEnter.SetResult(true);
        };
        m_pobjTopBar.Play(true);
        await tcOnEnter.Task;

        // 等待放完广播
        await Loom.WaitForTime(m_fLifeTime);

        // 播放结束动画
        TaskCompletionSource<bool> tcOnLeave = new TaskCompletionSource<bool>();
        m_pobjTopBar.onFinished = tweener =>
        {
            tcOnLeave.SetResult(true);
        };
        // Playing backwards reverses the enter slide.
        m_pobjTopBar.Play(false);
        await tcOnLeave.Task;

        // 播放完毕，释放资源
        this.onFinished?.Invoke();
        this.onFinished = null;
        // Destroy takes effect at the end of the frame, so the queue handling below still runs on
        // this object.
        Destroy(this.gameObject);
        // 尝试播放下一个通知
        if (m_queNotices.Peek() == this)
        {
            m_queNotices.Dequeue();
            if (m_queNotices.Count > 0)
            {
                m_queNotices.Peek()?.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 启动公告
    /// </summary>
    public static async void Create(string stringID, string[] paramList, float lifeTime = 0, Action onFinished = null)
    {
        // 等到 离开战斗界面
        while (UserData.Instance.InBattle)
        {
            await Loom.WaitToNextFrame();
        }

        // 创建模块
        GameObject objNew = GameObject.Instantiate(await ResourceSystem.LoadAsync("GUI/Common/Notice/NoticeUI")) as GameObject;

        // 设置父对象
        objNew.transform.parent = UISystem.Instance.uiCamera.transform;
        objNew.transform.localScale = Vector3.one;
        objNew.transform.localPosition = new Vector3(0, 0, -700);
        objNew.transform.localEulerAngles = Vector3.zero;
        NoticeUI ui = objNew.GetComponent<NoticeUI>();

        // A lifeTime of 0 keeps the prefab's own display time.
        if (lifeTime > 0)
            ui.m_fLifeTime = lifeTime;

        // 加入播放队列，播放
        m_queNotices.Enqueue(ui);
        // Any notice after the first stays hidden until the one ahead activates it.
        if (m_queNotices.Count > 1)
        {
            objNew.SetActive(false);
        }
        ui.begin(stringID, paramList, onFinished);
    }
}
