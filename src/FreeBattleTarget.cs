/*
 * Fills one competitor row from its JSON entry and reports clicks to the owning FreeBattle window,
 * which tracks which row is highlighted.
 */
using UnityEngine;

public class FreeBattleTarget : MonoBehaviour {
    public UISprite m_objBackground;
    public UISprite m_sprLeftBG;
    public GameObject m_objHighlight;
    public UILabel m_labelName;
    public UILabel m_labelLevel;
    public UILabel m_labelRate;
    public UILabel m_labelCnt;
    public UILabel m_labelRank;
    public UITexture m_objHeaderTex;
    public UISprite m_objChip;

    LitJson.JsonData m_JsData;
    FreeBattle m_objInterfaceScript;

    public void Init(LitJson.JsonData data, FreeBattle script) {
        m_JsData = data;
        m_objInterfaceScript = script;
        m_labelName.text = data["NickName"].ToString();
        m_labelLevel.text = data["Level"].ToString()??"";
        // The win rate uses integer division: Win 1 and Lose 2 give cnt 3 and 100 / 3 = 33%. With
        // no games it shows -- rather than dividing by zero.
        int cnt = int.Parse(data["Win"].ToString()) + int.Parse(data["Lose"].ToString());
        if (int.Parse(data["Win"].ToString()) == 0 && int.Parse(data["Lose"].ToString()) == 0) {
            m_labelRate.text = "--";
        } else {
            m_labelRate.text = (int.Parse(data["Win"].ToString()) * 100 / cnt).ToString() + "%";
        }

        m_labelCnt.text = cnt.ToString();

        // The rank text is assigned and switched on in one step; ranks 1 to 3 get their own sprite
        // and every other value gets icon_rank_4.
        switch (m_labelRank.text = data["Rank"].ToString()) {
            case "1":
                m_sprLeftBG.spriteName = "icon_rank_1";
                break;
            case "2":
                m_sprLeftBG.spriteName = "icon_rank_2";
                break;
            case "3":
                m_sprLeftBG.spriteName = "icon_rank_3";
                break;
            default:
                m_sprLeftBG.spriteName = "icon_rank_4";
                break;
        }

        ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["Avatar"].ToString(), data["Sex"].ToString()), (Object texture) => {
            m_objHeaderTex.mainTexture = texture as Texture;
        });

        // Chip is only used to hide the icon, so when it is true the sprite keeps the prefab's
        // state.
        if ((bool)data["Chip"] == false) {
            m_objChip.gameObject.SetActive(false);
        }
    }

    public void Cancel() {
        m_objHighlight.SetActive(false);
    }

    public string GetUid() {
        // Returns null before Init has been called.
        if(m_JsData != null)
            return m_JsData["Uid"].ToString();
        return null;
    }

    public void OnClickRecord() {
        m_objHighlight.SetActive(true);
        m_objInterfaceScript.SelectRecord(this);
    }

    void OnClickAvatar() {
        PlayerInfo.ShowOther(GetUid(), true);
    }
}
