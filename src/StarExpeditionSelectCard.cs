/*
 * A card slot that shows either an empty frame (locked or normal) or one equipped card. setCardID
 * looks the id up in the user's card group and then in the card collection. It sets the cost from
 * the evolved or base cost and displays the card, while an empty id clears the slot. Clicking a
 * filled slot opens the card details window with an unequip button, plus a skill-configuration
 * button for arena-king cards. The chosen button is sent up the hierarchy as OnGUIUnEquipCard or
 * OnGUIEditSkill with the card id.
 */
using UnityEngine;

public class StarExpeditionSelectCard : MonoBehaviour
{
    public GameObject m_objLock;

    public GameObject m_objNornalFrame;

    public UILabel m_labelNextLevel;

    public GameObject BG;

    public CardElement cardObject;

    /// <summary>
    /// Slots start out locked.
    /// </summary>
    private bool m_bIsLock = true;

    private bool m_bEquipCard;

    private string cardId;

    /// <summary>
    /// Cost of the equipped card. It is 0 when the slot is empty or the card data is not found.
    /// </summary>
    private int m_n32Cost;

    /// <summary>
    /// With clean false, this only records the flag and leaves the visuals alone. With clean true,
    /// it resets the slot to empty and shows the lock frame or the normal frame to match the flag.
    /// </summary>
    public void setLock(bool bLock, bool clean)
    {
        m_bIsLock = bLock;
        if (clean)
        {
            m_objLock.SetActive(m_bIsLock);
            m_objNornalFrame.SetActive(!m_bIsLock);
            if ((bool)cardObject)
            {
                cardObject.gameObject.SetActive(value: false);
            }
            m_labelNextLevel.gameObject.SetActive(value: false);
            m_bEquipCard = false;
            cardId = null;
            m_n32Cost = 0;
            BG.SetActive(value: true);
        }
    }

    public void setCardID(string id)
    {
        // A null or empty id clears the slot and keeps its current lock state.
        if (string.IsNullOrEmpty(id))
        {
            setLock(m_bIsLock, clean: true);
        }
        if (string.IsNullOrEmpty(id))
        {
            if ((bool)cardObject)
            {
                cardObject.gameObject.SetActive(value: false);
            }
            m_bEquipCard = false;
            cardId = null;
            m_n32Cost = 0;
            BG.SetActive(value: true);
            return;
        }
        // If both card sources are null, it returns with no changes and any previously shown card
        // stays.
        if (UserData.Instance.CardGroup == null && UserData.Instance.Cards == null)
        {
            return;
        }
        // From here on the slot counts as equipped. If neither source knows the id, the error is
        // logged and the slot keeps this state, with the card display left as it was.
        BG.SetActive(value: false);
        m_bEquipCard = true;
        cardId = id;
        m_n32Cost = 0;
        UserCardInfo userCardInfo = null;
        if (UserData.Instance.CardGroup != null)
        {
            userCardInfo = UserData.Instance.CardGroup.GetUserCardInfo(cardId);
        }
        if (userCardInfo == null && UserData.Instance.Cards != null)
        {
            userCardInfo = UserData.Instance.Cards.GetUserCardInfo(cardId.ToString());
        }
        if (userCardInfo == null)
        {
            DebugLog.LogError("usercardInfo == null---: " + cardId.ToString());
            return;
        }
        CardData cardForID = Singleton<CardDataBase>.Instance.GetCardForID(userCardInfo.CardId);
        if (cardForID != null)
        {
            // Evolved cards use EvoCost. If the card data is missing, the cost stays 0.
            if (userCardInfo.Evolution)
            {
                m_n32Cost = cardForID.EvoCost;
            }
            else
            {
                m_n32Cost = cardForID.Cost;
            }
        }
        cardObject.gameObject.SetActive(value: true);
        cardObject.Init(cardForID);
        // The user's worn skin id is passed so the card is drawn with it.
        cardObject.Active(cardForID, (userCardInfo != null) ? userCardInfo.UserWearSkinId : 0);
    }

    /// <summary>
    /// Looks in Cards before CardGroup, the reverse of setCardID's order. It awaits the details
    /// window before attaching the close handler.
    /// </summary>
    private async void OnClick()
    {
        if (string.IsNullOrEmpty(cardId))
        {
            return;
        }
        UserCardInfo userCardInfo = null;
        if (UserData.Instance.Cards != null)
        {
            userCardInfo = UserData.Instance.Cards.GetUserCardInfo(cardId.ToString());
        }
        if (userCardInfo == null && UserData.Instance.CardGroup != null)
        {
            userCardInfo = UserData.Instance.CardGroup.GetUserCardInfo(cardId.ToString());
        }
        if (userCardInfo != null)
        {
            CardRuneDetailsWindow.Options options = new CardRuneDetailsWindow.Options();
            options.btnUp = CardRuneDetailsWindow.ButtonType.Unequip;
            // Season is read from the open StarExpeditionInterface window.
            options.seasonSpecific = UISystem.Instance.FindWindow<StarExpeditionInterface>().Season;
            options.spellDescSpecialMode = true;
            CardRuneDetailsWindow.Options option = options;
            if (userCardInfo.IsArenaking)
            {
                option.btnDown = CardRuneDetailsWindow.ButtonType.ConfigureSkill;
            }
            CardRuneDetailsWindow window = await CardRuneDetailsWindow.ShowUserCard(cardId, option);
            // Handles the button the window was closed with. Other buttons do nothing.
            window.onClosed += delegate (CardRuneDetailsWindow.ButtonType btn)
            {
                if (btn == CardRuneDetailsWindow.ButtonType.Unequip)
                {
                    // SendMessageUpwards reaches this object and its ancestors, so a parent
                    // component handles the unequip.
                    SendMessageUpwards("OnGUIUnEquipCard", cardId);
                }
                else if (userCardInfo.IsArenaking && btn == CardRuneDetailsWindow.ButtonType.ConfigureSkill)
                {
                    SendMessageUpwards("OnGUIEditSkill", cardId);
                }
            };
        }
    }
}
