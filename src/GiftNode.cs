/*
 * Shows one threshold marker: its count label and either the reached or the unreached icon, chosen
 * by whether the current count has met the threshold.
 */
using UnityEngine;

public class GiftNode : MonoBehaviour {

    // 次数文本
    public UILabel m_times;
    // 未达到的钻石
    public GameObject m_null;
    // 达到的钻石
    public GameObject m_full;

    public void Init(int _times, int _curTimes)
    {
        m_times.text = _times.ToString();
        if (_curTimes >= _times)
        {
            m_null.gameObject.SetActive(false);
            m_full.gameObject.SetActive(true);
        }
        else
        {
            m_null.gameObject.SetActive(true);
            m_full.gameObject.SetActive(false);
        }
    }
}
