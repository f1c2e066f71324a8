/*
 * Fills one battle-record row from a JSON entry and reports clicks back to the owning
 * BattleRecords list. Init stores the entry and the list. It then sets the time, name and level
 * labels, starts loading the head texture, shows the win marker and picks an arrow sprite and
 * colored label from the sign of Rank. Clicking the row highlights it and registers it with the
 * list, which clears the previous row through Cancel; playing also opens the battle-ground window
 * and replays the record from its Url.
 */
using UnityEngine;
using static UISystem;
using LitJson;

public class BattleRecordTarget : MonoBehaviour {

    public UISprite m_objBackground;
    public GameObject m_objHighlight;
    public UILabel m_labelTime;
    public UILabel m_labelName;
    public UILabel m_labelLevel;
    public UITexture m_objHeaderTex;
    public GameObject m_objWin;
    public GameObject m_objLost;
    public UISprite m_objChange;
    public UILabel m_labelChange;

    JsonData m_JsData;
    BattleRecords m_objInterfaceScript;

    public void Init(JsonData data,BattleRecords script)
    {
        // The entry is kept because OnClickPlay later reads its Url, and the list reference is
        // needed to report selection.
        m_JsData = data;
        m_objInterfaceScript = script;
        m_labelTime.text = Common.GetTime(data["Time"].ToString()).ToString();
        m_labelName.text = data["NickName"].ToString();
        m_labelLevel.text = "LV."+(data["Level"].ToString());
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["Avatar"].ToString(), data["Sex"].ToString()),(Object texture)=> {
            // The callback assigns whatever the load returns; a result that is not a Texture
            // becomes null through the as cast.
            m_objHeaderTex.mainTexture = texture as Texture;
        });
        // IsWin can arrive as a JSON boolean or as a value whose text is "1"; either form swaps
        // the lost marker for the win marker. Any other value leaves both objects as the prefab
        // set them.
        if (data["IsWin"].IsBoolean)
        {
            if ((bool)data["IsWin"])
            {
                m_objLost.SetActive(false);
                m_objWin.SetActive(true);
            }            
        }
        else if (data["IsWin"].ToString() == "1")
        {
            m_objLost.SetActive(false);
            m_objWin.SetActive(true);
        }

        // Rank is parsed from its text in each branch, so a non-integer value throws
        // FormatException before any sprite is set. Example: "-3" gives the down arrow and label
        // "-3", "0" the horizontal arrow, and "5" the up arrow with "5" and no plus sign.
        if (int.Parse(data["Rank"].ToString())<0)
        {
            m_objChange.spriteName = "icon_arrow_down";
            // The bracketed hex prefix is an NGUI color tag that tints the rank text.
            m_labelChange.text = "[BE1E00]"+data["Rank"].ToString();
        }
        else if (int.Parse(data["Rank"].ToString()) == 0)
        {
            m_objChange.spriteName = "icon_arrow_horiz";
            m_labelChange.text = "[F0B40A]"+data["Rank"].ToString();
        }
        else if (int.Parse(data["Rank"].ToString()) > 0)
        {
            m_objChange.spriteName = "icon_arrow_up";
            m_labelChange.text = "[32BE3C]"+data["Rank"].ToString();
        }

    }

    /// <summary>
    /// Called by BattleRecords when another row becomes selected; it only hides the highlight.
    /// </summary>
    public void Cancel()
    {
        m_objHighlight.SetActive(false);
    }

    void OnClickPlay()
    {
        OnClickRecord();
        UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", (UIWindow layer) =>
        {
            layer.GetComponent<BattleGroundBase>().StartStageRecord(m_JsData["Url"].ToString(), OnBattleResult);
        });
    }

    void OnBattleResult(bool bWin, JsonData result)
    {

    }

    /// <summary>
    /// The highlight is set before SelectRecord, so when this row is already selected the early
    /// return there leaves it highlighted.
    /// </summary>
    void OnClickRecord()
    {
        m_objHighlight.SetActive(true);
        m_objInterfaceScript.SelectRecord(this);
    }
}
