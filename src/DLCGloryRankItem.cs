/*
 * One row in a rank list, with two ways to fill it. ShowGloryPeakItemData and ShowEmptySeat switch
 * between a filled glory-peak seat and a dimmed empty one by changing the background sprite's
 * alpha. ShowTimeLimitedRankItem fills a ranking row, picks a rank badge, and falls back to the
 * player's own profile for missing fields. Head icons load asynchronously, so the texture appears
 * after the call returns.
 */
using System;
using UnityEngine;
using Spine.Unity;
using System.Security.Cryptography;
using System.Linq;
using Newtonsoft.Json;
using Spine;
using AnimationState = Spine.AnimationState;
using Vector3 = UnityEngine.Vector3;
using UnityEngine.SceneManagement;
using Spine.Unity.Modules;
using LitJson;
using UnityEngine.Networking;

public class DLCGloryRankItem : MonoBehaviour
{
    public GameObject m_info;
    public UILabel m_name;//玩家名字
    public UILabel m_title;//称号
    public UILabel m_creattime;//获得称号时间
    public UITexture m_head_icon;

    public UILabel m_point;
    public UILabel m_level;
    public UILabel m_rank_label;
    /// <summary>
    /// Only set when isSelf is false. A self row keeps whatever value and badge state it had
    /// before.
    /// </summary>
    private int m_rank;
    /// <summary>
    /// Badge objects: indexes 0 to 2 are for ranks 1 to 3, and index 3 is for every higher rank.
    /// </summary>
    public GameObject[] m_rank_type;

    Transform m_ItemBg;

    public void ShowGloryPeakItemData(JsonData data)
    {
        // The background is optional and looked up on each call. Alpha 1 here undoes the 0.4
        // dimming that ShowEmptySeat applies.
        m_ItemBg = transform.Find("itembg");
        if (m_ItemBg)
        {
            Color color = m_ItemBg.gameObject.GetComponent<UISprite>().color;
            m_ItemBg.gameObject.GetComponent<UISprite>().color = new Color(color.r, color.g, color.b, 1f);
        }
        if (m_name)
        {
            m_name.text = data["NickName"].ToString();
            // The top three ranks get a warm opaque tint; others use 70% white.
            m_name.color = int.Parse(data["Rank"].ToString()) <= 3 ? new Color(1, 0.9529412f, 0.7019608f, 1) : new Color(1f, 1, 1, 0.7f);
        }
        if (m_title)
        {
            m_title.text = data["Glory"].ToString();
        }
        if (m_creattime)
        {
            m_creattime.text = data["Time"].ToString();
        }

        if (m_head_icon)
        {
            // The head path is built from Avatar and Sex, so the entry needs both keys.
            ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["Avatar"].ToString(),data["Sex"].ToString()), delegate (UnityEngine.Object texture)
            {
                m_head_icon.mainTexture = texture as UnityEngine.Texture;
            });
        }
    }

    public void ShowTimeLimitedRankItem(JsonData data, bool isSelf)
    {
        // The player's own row skips badge selection, so its badges are not changed here.
        if (!isSelf)
        {
            for (int i = 0; i < m_rank_type.Length; i++)
            {
                m_rank_type[i].SetActive(false);
            }
            m_rank = int.Parse(data["Rank"].ToString());
            if (m_rank <= 3)
            {
                m_rank_type[m_rank - 1].SetActive(true);
            }
            else
            {
                m_rank_type[3].SetActive(true);
            }
        }

        if (m_rank_label)
        {
            // A missing, null or "0" rank shows the no-rank text; for example, Rank 12 shows "12".
            if (data.Contains("Rank") && data["Rank"] != null && data["Rank"].ToString() != "0")
            {
                m_rank_label.text = !string.IsNullOrEmpty(data["Rank"].ToString()) ? data["Rank"].ToString() : LanguageSystem.Instance.IDTable.GetUIString("DLC_NoRnak");
            }
            else
            {
                m_rank_label.text = LanguageSystem.Instance.IDTable.GetUIString("DLC_NoRnak");
            }
        }

        if (m_name)
        {
            // A missing name or level falls back to the logged-in user's own profile.
            m_name.text = data.Contains("NickName") && data["NickName"] != null ? data["NickName"].ToString() : UserData.Instance.Info.NickName;
        }

        // The label is left untouched when Score exists but is null. When Score is absent or
        // empty, it shows "0".
        if (m_point && (!data.Contains("Score") || data["Score"] != null))
        {
            m_point.text = (data.Contains("Score") && !string.IsNullOrEmpty(data["Score"].ToString())) ? data["Score"].ToString() : "0";
        }

        if (m_level)
        {
            m_level.text = "Lv." + ((data.Contains("Level") && data["Level"] != null) ? data["Level"].ToString() : UserData.Instance.Info.Level.ToString());
        }

        //个人头像
        if (m_head_icon && data.Contains("Avatar") && data["Avatar"] != null)
        {
            // The icon is loaded only when Avatar is present and non-null; otherwise the previous
            // texture stays.
            ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["Avatar"].ToString(), data["Sex"].ToString()), delegate (UnityEngine.Object texture)
            {
                m_head_icon.mainTexture = texture as UnityEngine.Texture;
            });
        }
    }

    public void ShowEmptySeat()
    {
        m_ItemBg = transform.Find("itembg");
        if (m_ItemBg)
        {
            Color color = m_ItemBg.gameObject.GetComponent<UISprite>().color;
            // Empty seats are dimmed to 40% alpha and show a placeholder name. Title and time are
            // cleared, but the head icon is not reset.
            m_ItemBg.gameObject.GetComponent<UISprite>().color = new Color(color.r, color.g, color.b, 0.4f);
        }
        if (m_name)
        {
            m_name.text = LanguageSystem.Instance.IDTable.GetUIString("DLC_PeakSeat"); 

        }
        if (m_title)
        {
            m_title.text = "";
        }
        if (m_creattime)
        {
            m_creattime.text = "";
        }
    }
}
