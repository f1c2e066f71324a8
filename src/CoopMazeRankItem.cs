/*
 * Fills one ranking row with up to three member nicknames, the time used and the rank.
 */
using UnityEngine;
using LitJson;

public class CoopMazeRankItem : MonoBehaviour
{
    public UILabel m_labelName01;
	public UILabel m_labelName02;
	public UILabel m_labelName03;
    public UILabel m_labelTime;
    public UILabel m_labelRank;

    JsonData m_JsData;

    public void Init(JsonData data)
    {
        m_JsData = data;
        // Labels are cleared first so a row filled earlier keeps no leftover names when this entry
        // has fewer than three members; members past the third are not shown.
        m_labelName01.text = "";
        m_labelName02.text = "";
        m_labelName03.text = "";
        if(data["Member"].Count >= 1)
            m_labelName01.text = data["Member"][0]["NickName"].ToString();
        if (data["Member"].Count >= 2)
            m_labelName02.text = data["Member"][1]["NickName"].ToString();
        if (data["Member"].Count >= 3)
            m_labelName03.text = data["Member"][2]["NickName"].ToString();
        m_labelTime.text = Common.SecondToStrTime(int.Parse(data["UseTime"].ToString()));
        m_labelRank.text = data["Rank"].ToString();
    }
}
