/*
 * Shows one card slot. Init stores the slot's group and owner, then displays the card with the
 * given user card id or hides the card when the id is empty. The card view is created on first
 * need and reused afterwards. Clicking a filled slot opens that card's details with no action
 * buttons.
 */
using System;
using UnityEngine;


public class DevilCheckItem : MonoBehaviour
{
    public Transform m_transCardParent;
    int m_group = -1;

    public bool bEquiped { get; protected set; }

    string userCardId;

 
    DevilTrialsConfigure m_interface;

    CardObject cardObject;

    public void Init(bool bLock, string userId, int group, DevilTrialsConfigure script)
    {
        m_group = group;
        m_interface = script;
        setCardID(userId);

    }

    void setCardID(string id)
    {
        // An empty id marks the slot unequipped and hides any existing card view without
        // destroying it.
        if (string.IsNullOrEmpty(id))
        {
            if (cardObject)
            {
                cardObject.gameObject.SetActive(false);
            }

            bEquiped = false;
            userCardId = null;
            return;
        }
        bEquiped = true;
        userCardId = id;
        UserCardInfo info = UserData.Instance.Cards.GetUserCardInfo(this.userCardId);

        // The id is looked up in the card list first, then in the card group. If both miss, the
        // slot stays marked equipped but shows nothing new.
        if (info == null)
        {
            info = UserData.Instance.CardGroup.GetUserCardInfo(this.userCardId);
        }
        if (info == null)
        {
            return;
        }
        CardData card = Singleton<CardDataBase>.Instance.GetCardForID(info.CardId);

        if (!cardObject)
            cardObject = CardObject.Create(CardObject.Type.Small, m_transCardParent);
        cardObject.gameObject.SetActive(true);
        cardObject.Init(info, 0);
    }
    private void OnClick()
    {
        if (!string.IsNullOrEmpty(userCardId))
            CardRuneDetailsWindow.ShowUserCard(this.userCardId, CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
    }
}
