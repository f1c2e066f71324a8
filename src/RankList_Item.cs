/*
 * Draws one row of the rank list, in one of two forms. With isFirst it becomes the podium and
 * builds three RankList_Item_head copies from the "One", "Two" and "Three" entries, placing them
 * at fixed offsets in the head area. Otherwise it shows a plain row with rank, name, score and
 * avatar, but only for entries whose Rank is above 3. Any other entry leaves both parts hidden, so
 * the row is blank.
 */
using UnityEngine;
using LitJson;

public class RankList_Item : MonoBehaviour
{
    public GameObject m_objHead;
    public GameObject m_objList;

    public UILabel m_labRank;

    public UILabel m_labName;

    public UILabel m_labValue;

    public UITexture m_txtHeader;

    private LitJson.JsonData data;

    /// <summary>
    /// Prefab that the three podium heads are copied from; head1 to head3 are replaced with the new
    /// copies on each podium Init.
    /// </summary>
    public RankList_Item_head head;
    public RankList_Item_head head1;
    public RankList_Item_head head2;
    public RankList_Item_head head3;
    
    public void Init(LitJson.JsonData _data,bool isFirst=false)
    {

        // Both parts are hidden first, so only the branch that runs below turns one of them back
        // on.
        m_objHead.gameObject.SetActive(false);
        m_objList.gameObject.SetActive(false);
        data = _data;
        if (isFirst)
        {
            m_objHead.gameObject.SetActive(true);

            head1 = GameObject.Instantiate(head);
            head1.transform.parent = m_objHead.transform;
            head1.transform.localScale = Vector3.one;
            // First place sits in the middle at full scale, and second and third sit 227 units to
            // either side at 0.8 scale, slightly lower.
            head1.transform.localPosition = new Vector3(0f, -62f, 0f);
            head1.name = "head1";
            head1.GetComponent<RankList_Item_head>().Init(_data["One"]);

            head2 = GameObject.Instantiate(head);
            head2.transform.parent = m_objHead.transform;
            head2.transform.localScale = new Vector3(0.8f, 0.8f,0f);
            head2.transform.localPosition = new Vector3(-227f, -66f, 0f);
            head2.name = "head2";
            head2.GetComponent<RankList_Item_head>().Init(_data["Two"]);

            head3 = GameObject.Instantiate(head);
            head3.transform.parent = m_objHead.transform;
            head3.transform.localScale = new Vector3(0.8f, 0.8f, 0f);
            head3.transform.localPosition = new Vector3(227f, -66f, 0f);
            head3.name = "head3";
            head3.GetComponent<RankList_Item_head>().Init(_data["Three"]);
        }
        else
        {
            // A row whose NickName value is null is left blank.
            if (data["NickName"] == null) { return; }
            // Ranks 1 to 3 are drawn by the podium row, so a plain row with one of those ranks
            // stays hidden.
            if (int.Parse(_data["Rank"].ToString())>3) {
                m_objList.gameObject.SetActive(true);
                if (data["Score"] == null)
                {
                    m_labValue.text = "";
                }
                else {
                    m_labValue.text = data["Score"].ToString();
                }
                m_labRank.text = data["Rank"].ToString();
                m_labName.text = data["NickName"].ToString();
                
                ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["Avatar"].ToString(), data["Sex"].ToString()), asset =>
                {
                    m_txtHeader.mainTexture = asset as Texture;
                   
                });
            }
        }

    }

    /// <summary>
    /// Opens the profile of the player in data; on a podium row, data is the object holding the
    /// three entries.
    /// </summary>
    void OnHeadClick()
    {
        PlayerInfo.ShowOther(data["Uid"].ToString(),true);
    }
}
