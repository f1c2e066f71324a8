/*
 * Fills one arena ranking row from a JSON record: name, rank badge, score, win rate, avatar, and a
 * war-zone label with an up or down arrow that compares the next zone with the current one. Init
 * must run before GetNickName, GetUid or GetRank, because those read the record that Init stores.
 * Every frame, Update resizes the two click colliders to follow the background's scale. When the
 * record carries an opponent id, clicking the row sends that id up the hierarchy, and
 * OnCancelSelect compares broadcast ids against it to switch the row between Active and Cancel.
 */
using LitJson;
using Newtonsoft.Json;
using System;
using UnityEngine;

public class ArenakingRankItem : MonoBehaviour
{
    public UISprite m_objBackground;
    public UISprite m_sprLeftBG;
    public UILabel m_labelName;
    public UILabel m_labelLevel;
    public UILabel m_labelPoints;
    public UILabel m_labelRank;
    public UILabel m_labelWinRate;
    public UITexture m_objHeaderTex;
    public BoxCollider m_objBigCollider;
    public BoxCollider m_objSmallCollider;

    public UISprite m_objWarZoneUp;
    public StringIDLabel m_labelWarZone;        //战区

    /// <summary>
    /// Record passed to Init; it is null until then, so the getters throw if called first.
    /// </summary>
    private LitJson.JsonData m_JsData;
    /// <summary>
    /// Opponent id from the record; it stays empty when the key is absent, and then OnClickRecord
    /// and OnCancelSelect do nothing.
    /// </summary>
    private string m_strID = "";
    private string m_strOUid = "";
    public string GetNickName()
    {
        return m_JsData["NickName"].ToString();
    }


    public void Init(int warzone, LitJson.JsonData data)
    {
        m_JsData = data;

        if (data.Contains("Opponent"))
        {
            m_strID = data["Opponent"].ToString();
        }

        m_labelName.text = data["NickName"].ToString();

        if (data.Contains("OUid"))
        {
            m_strOUid = data["OUid"].ToString();
        }

        m_labelRank.text = data["Rank"].ToString();

        string rank;
        rank = m_labelRank.text = data["Rank"].ToString();
        // Ranks 1 to 3 get their own badge, so "2" gives "icon_rank_2"; every other value, such as
        // "10", shares "icon_rank_4". The test compares strings, so "01" also falls to
        // icon_rank_4.
        if (rank == "1" || rank == "2" || rank == "3")
        {
            m_sprLeftBG.spriteName = "icon_rank_" + m_labelRank.text;
        }
        else
        {
            m_sprLeftBG.spriteName = "icon_rank_4";
        }

        // Without a NextWarZone key the next zone equals the current one, which hides the arrow.
        int nextWarzone = warzone;
        if (data.Contains("NextWarZone"))
        {
            nextWarzone = int.Parse(data["NextWarZone"].ToString());
        }

        // With warzone 3, a NextWarZone of 4 shows "top" and 2 shows "down"; int.Parse throws if
        // the value is not an integer.
        if (nextWarzone > warzone)
        {
            m_objWarZoneUp.spriteName = "top";
        }
        else if (nextWarzone < warzone)
        {
            m_objWarZoneUp.spriteName = "down";
        }
        else
        {
            m_objWarZoneUp.gameObject.SetActive(false);
        }

        // Clamping happens after the arrow comparison and only affects the label, so NextWarZone 9
        // from zone 6 still shows "top" but reads "warzone_6", and 0 reads "warzone_1".
        if (nextWarzone < 1) nextWarzone = 1;
        if (nextWarzone > 6) nextWarzone = 6;

        m_labelWarZone.stringID = "warzone_" + nextWarzone.ToString();

        m_labelPoints.text = data["Score"].ToString();
        m_labelWinRate.text = data["WinRate"].ToString() + "%";

        // The avatar arrives asynchronously; if the loaded object is not a Texture, the cast
        // leaves mainTexture null.
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["Avatar"].ToString(), data["Sex"].ToString()), delegate (UnityEngine.Object texture)
        {
            m_objHeaderTex.mainTexture = texture as Texture;
        });

        // Rows without an opponent id start active and rows with one start cancelled;
        // OnCancelSelect can switch this later.
        if (string.IsNullOrEmpty(m_strID))
        {
            Active();
        }
        else
        {
            Cancel();
        }
    }

    private void Update()
    {
        // The big collider's width follows the background's x scale and its height is the y scale
        // plus 20; centring x at half the width makes the box run from local x 0 to the full
        // width.
        m_objBigCollider.size = new Vector3(m_objBackground.transform.localScale.x, m_objBackground.transform.localScale.y + 20, m_objBigCollider.size.z);
        m_objBigCollider.center = new Vector3(m_objBackground.transform.localScale.x / 2, 10, m_objBigCollider.center.z);

        // Re-centring at half its own width keeps the small collider extending rightwards from
        // local x 0.
        m_objSmallCollider.center = new Vector3(m_objSmallCollider.size.x / 2, m_objSmallCollider.center.y, m_objSmallCollider.center.z);
    }

    public void Cancel()
    {

    }

    public void Active()
    {

    }

    public string GetUid()
    {
        return m_JsData["uid"].ToString();
    }

    /// <summary>
    /// Reads the same "Rank" key as Init.
    /// </summary>
    public string GetRank()
    {
        return m_JsData["Rank"].ToString();
    }

    public void OnClickRecord()
    {
        if (string.IsNullOrEmpty(m_strID))
        {
            return;
        }

        // SendMessageUpwards calls OnClickThieve on this object and its ancestors; with the
        // default options Unity reports an error if no component receives it.
        SendMessageUpwards("OnClickThieve", m_strID);
    }

    public void OnCancelSelect(string id)
    {
        // Rows without an opponent ignore the broadcast; the row whose id matches becomes active
        // and all others cancel, so at most one stays selected.
        if (!string.IsNullOrEmpty(m_strID))
        {
            if (m_strID == id)
            {
                Active();
            }
            else
            {
                Cancel();
            }
        }
    }
}
