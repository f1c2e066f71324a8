/*
 * Shows one small card under this object for a given card id and opens the card details on click.
 * Setting a new id first destroys the card shown before, and an empty id leaves the element blank
 * and not clickable.
 */
using UnityEngine;
using LitJson;

public class UISingleCardElement : MonoBehaviour
{
    private string cardId;
    private CardObject cardObject;

    public void setCardID(string id, bool isChip)
    {
        CardObject.Destroy(cardObject);
        if (string.IsNullOrEmpty(id))
        {
            cardId = null;
            return;
        }
        cardId = id;

        var itemData = Singleton<CardDataBase>.Instance.GetCardForID(id);

        cardObject = CardObject.Create(CardObject.Type.Small, transform);
        // The database lookup is not checked, so an unknown id passes null to Init.
        cardObject.Init(itemData);
        cardObject.isFragment = isChip;
    }

    void OnClick()
    {
        if (!string.IsNullOrEmpty(cardId))
            CardRuneDetailsWindow.ShowBaseCard(cardId, 0);
    }
}
