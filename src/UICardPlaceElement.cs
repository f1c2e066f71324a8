/*
 * Holds one slot of a card strip that is locked, empty or holding a card. setLock swaps the lock
 * and normal frames and, when asked to clean, empties the slot. setCardID unlocks a locked slot,
 * looks up the player's card, works out its cost and shows it through a head-size CardObject
 * created once under m_transCardParent. A click passes the card id to the parent UICardPlaceMain's
 * onClick when one is set. Otherwise it opens a details window with an unequip button and sends
 * OnGUIUnEquipCard upwards if that button closes it.
 */
using UnityEngine;

public class UICardPlaceElement : MonoBehaviour {

	void Awake()
	{
		Common.setGrayColor(m_objLockFrame, true);
	}

	/// <summary>
	/// Index of the slot in its parent's array, set by UICardPlaceMain.Init; -1 until then.
	/// </summary>
	int m_n32Pos = -1;
	
	public int Pos
	{
		get{return m_n32Pos;}
		set{m_n32Pos = value;}
	}

	bool m_bIsLock = true;

	/// <summary>
	/// With clean false only the flag changes and no visuals are touched; with clean true the
	/// frames swap, any card and the next-level label are hidden, and id and cost are reset.
	/// </summary>
	public void 	setLock(bool bLock, bool clean)
	{
		m_bIsLock = bLock;

		if (clean) {
            m_objLock.SetActive(m_bIsLock);
            m_objNornalFrame.SetActive(!m_bIsLock);
            if (cardObject)
            {
                cardObject.gameObject.SetActive(false);
            }
            this.m_labelNextLevel.gameObject.SetActive(false);
            m_bEquipCard = false;
			cardId = null;
			m_n32Cost = 0;
		}
	}

	public void		SetNextLevel(int level)
	{
	}

	string cardId;
	
	public string CardID
	{
		get { return cardId; }
	}

	int m_n32Cost = 0;

	public int CardCost
	{
		get { return m_n32Cost; }
	}

	bool m_bEquipCard = false;
	public bool IsEquipCard
	{
		get { return m_bEquipCard; }
	}

	public bool IsLock
	{
		get{return m_bIsLock;}
	}

	public GameObject       m_objLock;
	public GameObject       m_objLockFrame;
	public GameObject       m_objNornalFrame;

	CardObject		cardObject;
	
	/// <summary>
	/// A null or empty id empties the slot; for a real id the method returns early when neither
	/// CardGroup nor Cards is loaded, leaving the previous card state.
	/// </summary>
	public void		setCardID(string id)
	{
        if( m_bIsLock )
        {
            setLock(false, true);
        }

        if ( string.IsNullOrEmpty(id) )
        {
            if ( cardObject )
            {
                cardObject.gameObject.SetActive(false);
            }

            m_bEquipCard = false;
            cardId = null;
            m_n32Cost = 0;
        }
        else
        {
            if( UserData.Instance.CardGroup == null && UserData.Instance.Cards == null)
                return;
            m_bEquipCard = true;
            cardId = id;
            m_n32Cost = 0;

            UserCardInfo usercardInfo = null;

            // CardGroup is tried first here, with Cards only as a fallback.
            if (UserData.Instance.CardGroup != null )
            {
                usercardInfo = UserData.Instance.CardGroup.GetUserCardInfo(cardId.ToString());
            }
            if( usercardInfo == null && UserData.Instance.Cards != null)
            	{
            	usercardInfo = UserData.Instance.Cards.GetUserCardInfo(cardId.ToString());
            }


            // An unknown id leaves the slot empty, with cost already 0 from above.
            if (usercardInfo == null)
            {
                DebugLog.LogError("usercardInfo == null---: " + cardId.ToString());
                if ( cardObject )
                {
                    cardObject.gameObject.SetActive(false);
                }
                m_bEquipCard = false;
                cardId = null;
                return;
            }

            CardData cradData = Singleton<CardDataBase>.Instance.GetCardForID(usercardInfo.CardId);

            // Cost is EvoCost for an evolved card and Cost otherwise; without CardData it stays 0,
            // and UICardPlaceMain adds that 0 to its total.
            if (cradData != null)
            {
                if (usercardInfo.Evolution)
                {
                    m_n32Cost = cradData.EvoCost;
                }
                else
                {
                    m_n32Cost = cradData.Cost;
                }
            }

            if (!this.cardObject)
            {
                this.cardObject = CardObject.Create(CardObject.Type.Head, this.m_transCardParent);
            }
            cardObject.gameObject.SetActive(true);
            cardObject.Init(usercardInfo, 0);
          }
	}

	public	Transform       m_transCardParent;




	public UILabel  m_labelNextLevel;



	/// <summary>
	/// async void lets the handler await the details window; this lookup tries Cards before
	/// CardGroup.
	/// </summary>
	async void OnClick()
	{
		UICardPlaceMain uiCardPlaceMain = GetComponentInParent<UICardPlaceMain> ();

		if (uiCardPlaceMain != null && uiCardPlaceMain.onClick != null)
        {
			uiCardPlaceMain.onClick (cardId);
		} 
		else if (!string.IsNullOrEmpty (cardId))
        {

			UserCardInfo usercardInfo = null;

			if( UserData.Instance.Cards != null )
			{
				usercardInfo = UserData.Instance.Cards.GetUserCardInfo(cardId.ToString());
			}
			else if( UserData.Instance.CardGroup != null )
			{
				usercardInfo = UserData.Instance.CardGroup.GetUserCardInfo(cardId.ToString());
			}

            if (usercardInfo != null)
            {
                var option = new CardRuneDetailsWindow.Options
                {
                    btnUp = CardRuneDetailsWindow.ButtonType.Unequip
                };
                var box =
                    await CardRuneDetailsWindow.ShowUserCard(cardId, option);
                // The lambda reads cardId when the window closes, not when it opened.
                box.onClosed += (btn) => {
                    if (btn == CardRuneDetailsWindow.ButtonType.Unequip) {
                        SendMessageUpwards("OnGUIUnEquipCard", cardId, SendMessageOptions.DontRequireReceiver);
                    }
                };
            }
		}
    }

}
