/*
 * Shows one card as a head icon and opens its details on click. setCardID looks up the card,
 * records its EvoCost, replaces any previous card object with a new head under this transform and
 * must run before OnClick uses cardId.
 */
using UnityEngine;

public class UIArenakingCardPlaceElement : MonoBehaviour {

    private string cardId;
    private int m_n32Cost;
    private CardObject cardObject;

    public void setCardID(string id) {
        cardId = id;
        CardData data = Singleton<CardDataBase>.Instance.GetCardForID(id);
        if (data != null)
        {
            m_n32Cost = data.EvoCost;
        }
        CardObject.Destroy(cardObject);
        cardObject = CardObject.Create(CardObject.Type.Head, transform);
        cardObject.Init(data, 0);
        cardObject.independentPanel = false;
    }

    void OnClick()
    {
        var cardInfo = new UserCardInfo("0", cardId, 15, true);
        var options = new CardRuneDetailsWindow.Options
        {
            seasonSpecific = UISystem.Instance.FindWindow<UIArenakingEnterGame>().Season,
            spellDescSpecialMode = true
        };
        CardRuneDetailsWindow.ShowUserCard(cardInfo, options);
    }
}
