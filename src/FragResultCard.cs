/*
 * Fills one result slot with a fragment card. Unknown IDs leave the slot hidden. Otherwise it
 * shows a middle-size card marked as a fragment, with the localized name and "x" plus the count
 * below.
 */
using UnityEngine;

public class FragResultCard : MonoBehaviour {

	public UILabel m_CardFragTxt;
    CardObject cardObject;
    public void Init(string id, string num)
	{
		CardData cardData = CardDataBase.Instance.GetCardForID(id);
		if(cardData == null)
		{			
			return;
		}

		gameObject.SetActive(true);
        cardObject = CardObject.Create(CardObject.Type.Middle, transform);
        cardObject.Init(cardData);     
       
        cardObject.isFragment = true;
        cardObject.gameObject.name = "CardElement_" + id;
        string cardname = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("cardFragment"), cardData.CardName);
        m_CardFragTxt.text = cardname + "\n" + "x" + num;
    }
}
