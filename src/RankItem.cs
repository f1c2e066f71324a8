/*
 * Fills one leaderboard row from RankData, for other players or for the local player's own row
 * (isSelf). Rows for other players show a badge: ranks 1 to 3 have their own badge, and all others
 * use entry 3. Each label is optional and skipped when unassigned. When data is null or a field is
 * empty, the local player's name, avatar and sex, or placeholder texts, are used. The head icon
 * loads asynchronously.
 */
using UnityEngine;
using System.Text;

public class RankItem : MonoBehaviour 
{
    public UILabel m_rank_label;
    public UITexture m_head_icon;

    public UILabel m_name;
    public UILabel m_title;
    public UILabel m_deep;
    public UILabel m_server;

    private int m_rank;
    public GameObject[] m_rank_type;

    public void ShowRankItem(AbyssServiceController.RankData data, bool isSelf)
    {
        // The badge branch reads data.rank directly, so these rows need data with a rank of at
        // least 1. m_rank_type needs at least four entries.
        if (!isSelf)
        {
            for (int i = 0; i < m_rank_type.Length; i++)
            {
                m_rank_type[i].SetActive(false);
            }

            m_rank = data.rank;

            if (m_rank <= 3)
            {
                m_rank_type[m_rank - 1].SetActive(true);
            }
            else 
            {
                m_rank_type[3].SetActive(true);
            }
        }


        // Unity's object truth test skips labels that were not assigned.
        if (m_rank_label)
        {
            // A null record or a rank of 0 or below shows the "no rank" text.
            m_rank_label.text = (data != null && data.rank > 0) ? data.rank.ToString() : LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_NoRnak");
        }

        if (m_name)
        {
            // An empty nickname falls back to the local player's nickname.
            m_name.text = (data != null && string.IsNullOrEmpty(data.nickname) == false) ? data.nickname : UserData.Instance.Info.NickName;
        }

        if (m_title)
        {
            m_title.text = (data != null) ? data.glory : "";
        }

        if (m_deep)
        {
            // A level of 0 or below counts as no record.
            if (data == null || data.level <= 0)
            {
                var no_record = LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_no_record");
                m_deep.text = no_record;
            }
            else
            {
                // Builds "level(number/limit)"; for example, level 12, number 3 and limit 10 give
                // "12(3/10)" inside the depth text.
                StringBuilder builder = new StringBuilder();
                builder.Append(data.level.ToString());
                builder.Append("(");
                builder.Append(data.number.ToString());
                builder.Append("/");
                builder.Append(data.limit.ToString());
                builder.Append(")");

                m_deep.text = Common.FillString(
                     LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_Depth"),
                     builder.ToString());
            }

            
        }

        if (m_server)
        {
            // The server rank suffix is added only when it is positive. Null data shows "-" with
            // no suffix.
            string serve_rank_str = (data != null && data.serve_rank > 0) ? "(" + Common.FillString(
                                                                                LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_ServerRank"),
                                                                                data.serve_rank.ToString()) + ")"
                                                                        : "";
            m_server.text = ((data != null) ? data.serve_name : "-") + serve_rank_str;
        }

        if (m_head_icon)
        {
            // Avatar and sex fall back to the local user independently of each other.
            ResourceSystem.LoadAsync(Common.GetCardHeadPath(
                (data != null && string.IsNullOrEmpty(data.avatar) == false) ? data.avatar : UserData.Instance.Info.Avatar,
                data != null && string.IsNullOrEmpty(data.sex) == false ? data.sex : UserData.Instance.Info.Sex.ToString()),
                delegate(Object texture)
                {
                    m_head_icon.mainTexture = texture as Texture;
                }
            );
        }
    }
}
