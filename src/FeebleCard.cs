/*
 * Shows one card head in a slot by card id and opens that card's base details when clicked.
 */
using UnityEngine;

public class FeebleCard : MonoBehaviour 
{
	public UILabel m_labelName;
    public Transform m_tranCardParent;
    private string m_strID;

    private CardObject cardObject;

	public void SetCard(string id)
	{
        // The previous head object is destroyed first, so repeated SetCard calls keep only one
        // head under the parent.
        CardObject.Destroy(cardObject);
        CardData data = Singleton<CardDataBase>.Instance.GetCardForID(id);
        cardObject = CardObject.Create(CardObject.Type.Head, m_tranCardParent);
        cardObject.Init(data);
        cardObject.showWait = false;

        // The name and stored id change only when the card is found; otherwise the label and the
        // id used by OnClick keep their earlier values.
        if(data != null)
        {
            m_strID = id;
            m_labelName.text = data.CardName;
        }
    }
    private void OnClick()
    {
        if (!string.IsNullOrEmpty(m_strID))
        {
            CardRuneDetailsWindow.ShowBaseCard(m_strID);
        }
    }
}
