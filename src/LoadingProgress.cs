/*
 * Drives a loading bar in one of two modes. After Init(infoId) the bar takes Value as a fraction.
 * After Init(infoId, total) Value is a completed count that is shown as text and divided by Total.
 */
using UnityEngine;

public class LoadingProgress : MonoBehaviour
{
    public StringIDLabel m_pobjInfo; // 信息
    public SlicedProgressBar m_pobjProgress; // 进度条
    public UILabel m_pobjNumCurrent; // 当前数量信息
    public UILabel m_pobjNumTotal; // 总数量信息

    public int Total { get; protected set; }

    public float Value
    {
        set
        {
            // Example: with Total 20, setting Value to 5 shows "5" and fills the bar to 0.25.
            if (this.Total == 0)
            {
                // 直接设置进度条
                m_pobjProgress.value = value;
            }
            else
            {
                // 显示当前完成数量
                m_pobjNumCurrent.text = ((int)value).ToString();

                // 设置进度条
                m_pobjProgress.value = value / this.Total;
            }
        }
    }

    // called by UI class
    public void Init(string infoId)
    {
        // 信息
        m_pobjInfo.stringID = infoId;
        // An empty id hides the info label.
        if (string.IsNullOrEmpty(infoId))
        {
            m_pobjInfo.gameObject.SetActive(false);
        }

        // 重置进度条
        m_pobjNumCurrent.transform.parent.gameObject.SetActive(false);
        // Total is set before Value because the Value setter reads it to pick its mode.
        this.Total = 0;
        this.Value = 0;
    }

    // called by UI class
    public void Init(string infoId, int total)
    {
        // 信息
        m_pobjInfo.stringID = infoId;
        if (string.IsNullOrEmpty(infoId))
        {
            m_pobjInfo.gameObject.SetActive(false);
        }

        // 重置进度条
        m_pobjNumCurrent.transform.parent.gameObject.SetActive(true);
        m_pobjNumTotal.text = total.ToString();
        m_pobjNumCurrent.text = "0";
        this.Total = total;
        this.Value = 0;
    }
}
