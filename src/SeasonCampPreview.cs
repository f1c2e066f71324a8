/*
 * Preview popup that lists every entry of one camp-gain group as CampResonance rows, each row
 * receiving the caller's active index and its own position in CampDate.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class SeasonCampPreview : UIMessageBox
{
    public GameObject m_pobjCampResonance;
    public UIGrid m_gridItem;
    public UIDraggablePanel m_drgpanelItems;
    public void Init(int curActiveid, List<CooperactPower> CampDate, List<DictionaryEntry> camplist)
    {
        //清楚包里全部内容
        Transform content = m_gridItem.transform;
        // Children are detached first because Destroy is deferred, so childCount drops and the
        // loop ends.
        while (content.transform.childCount > 0)
        {
            Transform child = content.transform.GetChild(0);
            child.parent = null;
            GameObject.Destroy(child.gameObject);
        }
        for (int i = 0; i < CampDate.Count; i++)
        {
            string cName = CampDate[i].cName;
            string cGroup = CampDate[i].cGroup;
            string cContext = CampDate[i].cContext;
            string cCamp = CampDate[i].cCamp;
            string cPriority = CampDate[i].cPriority;
            string cGroupnum = CampDate[i].cGroupnum;
            GameObject tempcCoper = GameObject.Instantiate(m_pobjCampResonance);
            tempcCoper.transform.parent = m_gridItem.transform;
            tempcCoper.transform.localScale = Vector3.one;
            tempcCoper.transform.localPosition = new Vector3(0, 0, 0);
            // Rows are named and identified by their position in CampDate.
            tempcCoper.name = i.ToString();
            var id = i;
            tempcCoper.GetComponent<CampResonance>().PreviewInit(curActiveid,id, cName, cContext, cPriority, cGroupnum, cCamp, camplist);
        }
    }
    public void CloseSelf()
    {
        Confirm();
    }
}
