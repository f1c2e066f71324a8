/*
 * Lays out a purchase-count progress bar. Init moves a store item into this panel, then reads the
 * purchase counts and award thresholds from JSON to size the bar and place one gift marker per
 * threshold.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;


/*
 * 抽抽乐活动界面
 */
public class BuyGiftAct : MonoBehaviour {

    // 物品的父节点
    public Transform m_itemParent;
    // 购买次数文本
    public UILabel m_buyTimes;
    // 钻石节点预制
    public GameObject m_giftNode;
    // 进度条的前景
    public UISprite m_sliderForeground;
    // 钻石节点的父节点
    public Transform m_nodeParent;

    // 进度条的最大宽度
    const float MAX_ForegroundWidth = 187f;
    // 进度条上钻石节点最大的坐标
    const float MAX_NodePosX = 182f;

    public void Init(UIStoreNewItem item, LitJson.JsonData data)
    {
        item.transform.parent = m_itemParent;
        item.transform.localPosition = Vector3.zero;
        item.transform.localScale = Vector3.one;
        item.transform.Find("background").gameObject.SetActive(false);
        int times = int.Parse(data["buyTimes"].ToString());
        int value = int.Parse(data["currTimes"].ToString());
        m_buyTimes.text = times.ToString();
        IDictionary dic = (data["awards"]);
        // The largest award key becomes the bar's full scale. With keys 5, 10 and 20 it is 20, so
        // a current count of 8 gives a percent of 0.4.
        int key = 0;
        foreach (DictionaryEntry de in dic)
        {
            int temp = int.Parse(de.Key.ToString());
            if (temp > key)
                key = temp;
        }
        float percent = value / (float)key;
        if (percent >= 1)
            percent = 1;
        // Width is applied through localScale.x rather than the sprite's size; a percent of 0.4
        // yields 74.8.
        float foregroundWidth = MAX_ForegroundWidth * percent;
        Vector3 temps = m_sliderForeground.transform.localScale;
        temps.x = foregroundWidth;
        m_sliderForeground.transform.localScale = temps;
        foreach (DictionaryEntry de in dic)
        {
            int temp = int.Parse(de.Key.ToString());
            GameObject go = Instantiate(m_giftNode, m_nodeParent);
            // Markers use the same scale against 182, so a threshold of 10 out of 20 sits at x =
            // 91.
            float posX = MAX_NodePosX * temp / key;
            go.transform.localPosition = new Vector3(posX, 0, 0);
            go.gameObject.SetActive(true);
            go.GetComponent<GiftNode>().Init(temp, value);
        }
    }
}
