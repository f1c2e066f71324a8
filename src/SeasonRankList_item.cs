/*
 * One ranking list row with two layouts: with isFirst it shows a podium of three
 * SeasonRankList_Item_head clones for the One, Two and Three entries, otherwise a plain row for a
 * single player. Both sections are hidden at the start of each Init, so each path turns on only
 * its own section, and a row with no NickName or with rank 1 to 3 stays empty.
 */
using UnityEngine;
using System.Security.Cryptography;
using LitJson;

public class SeasonRankList_item : MonoBehaviour
{
    public GameObject m_objHead;
    public GameObject m_objList;
    public UILabel m_labRank;
    public UILabel m_labName;
    public UILabel m_labValue;
    public UITexture m_txtHeader;
    JsonData data;
    public SeasonRankList_Item_head head;
    public SeasonRankList_Item_head head1;
    public SeasonRankList_Item_head head2;
    public SeasonRankList_Item_head head3;
    // Use this for initialization
    public void Init(JsonData _data, bool isFirst=false)
    {
        m_objHead.gameObject.SetActive(false);
        m_objList.gameObject.SetActive(false);

        data = _data;
        if (isFirst)
        {
            m_objHead.gameObject.SetActive(true);

            //第一名
            head1 = Instantiate(head);
            head1.transform.parent = m_objHead.transform;
            head1.transform.localScale = Vector3.one;
            head1.transform.localPosition = new Vector3(-22, -56, 0);
            head1.name = "head1";
            head1.GetComponent<SeasonRankList_Item_head>().Init(_data["One"]);

            //第二名
            head2 = Instantiate(head);
            head2.transform.parent = m_objHead.transform;
            head2.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
            head2.transform.localPosition = new Vector3(-252, -60, 0);
            head2.name = "head2";
            head2.GetComponent<SeasonRankList_Item_head>().Init(_data["Two"]);

            //第三名
            head3 = Instantiate(head);
            head3.transform.parent = m_objHead.transform;
            head3.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            head3.transform.localPosition = new Vector3(208, -60, 0);
            head3.name = "head3";
            head3.GetComponent<SeasonRankList_Item_head>().Init(_data["Three"]);

            // The podium item never fills the plain row.
            return;
        }

        if (data["NickName"] == null)
        {
            return ;
        }

        // Only ranks above 3 fill the plain row; ranks 1 to 3 leave the item hidden.
        if (int.Parse(_data["Rank"].ToString()) > 3)
        {
            m_objList.gameObject.SetActive(true);
            if (data["Score"]== null)
            {
                m_labValue.text = "";
            }
            else
            {
                m_labValue.text = data["Score"].ToString();
            }
            m_labRank.text = data["Rank"].ToString();
            m_labName.text = data["NickName"].ToString();


            // The avatar path is built from Avatar and Sex, and the texture is set when the async
            // load completes.
            ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["Avatar"].ToString(), data["Sex"].ToString()), asset =>
            {
                m_txtHeader.mainTexture = asset as Texture;
                
            });
        }
    }

    void OnHeadClick()
    {
        PlayerInfo.ShowOther(data["Uid"].ToString(),true);
    }
}
