/*
 * A cell for one exchange good. Init looks up the prop by PropId and fills the hint
 * "1<Name>=<point>Point" and the count. When the prop is missing it logs the id, shows the hint
 * without a name and returns false. Clear zeroes the count after an exchange, and clicking the
 * texture opens card details when a card with cardid exists.
 */
using UnityEngine;

public class GoodPrefab : MonoBehaviour
{
    public StringIDLabel m_strlabelHint;
    public UILabel m_labelCount;
    public UITexture m_tex;

    private string cardid;
    public bool Init(LitJson.JsonData data)
    {
        PropData objProp = Singleton<PropDataBase>.Instance.GetPropDataForID(data["PropId"].ToString());
        if (objProp == null)
        {
            // Even without prop data the cell shows point and count, but no image loads.
            DebugLog.LogError("don't find Prop  " + data["PropId"].ToString());
            m_strlabelHint.text = "1=" + data["point"].ToString() + "Point";
            m_labelCount.text = data["num"].ToString();
            return false;
        }

        m_strlabelHint.text = "1" + objProp.Name + "=" + data["point"].ToString() + "Point";
        m_labelCount.text = data["num"].ToString();
        Common.LoadPropImg(objProp.PropId, m_tex);
        return true;
    }

    public void Clear()
    {
        m_labelCount.text = "0";
    }

    void OnClickTex()
    {
        CardData pobjCard = Singleton<CardDataBase>.Instance.GetCardForID(cardid);
        // No card found for cardid: the click does nothing.
        if (pobjCard == null)
        {
            return;
        }

        CardRuneDetailsWindow.ShowBaseCard(pobjCard.CardId, 0);
    }
}
