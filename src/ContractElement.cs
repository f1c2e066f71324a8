/*
 * Shows one contract card slot that can be locked, empty or holding a card, and opens the card
 * details window when tapped. setLock and setCardID switch the lock overlay, the add icon and a
 * lazily created small CardObject. setCardID resolves the card's UserCardInfo from passed JSON or
 * from the user data stores. OnClick either hands the card to an assigned onClick callback or
 * opens CardRuneDetailsWindow with buttons chosen from isSetContract, m_bShowLockBtn and isBattle,
 * then forwards the button the window closed with to ancestors through SendMessageUpwards.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class ContractElement : MonoBehaviour
{
    public string cardId { get; protected set; }

    /// <summary>
    /// UI の配置順。
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public int Pos { get; set; }

    /// <summary>
    /// カードがセットされているかどうか
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public bool isEquiped { get { return !string.IsNullOrEmpty(cardId); } }

    /// <summary>
    /// ロックされているかどうか
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public bool isLock { get; protected set; }

    /// <summary>
    /// 合成設定中かどうか
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public bool isSetContract { get; protected set; }

    public GameObject m_objStaticBG;//背景底圖
    public GameObject m_objCardLock;//原來是卡片鎖，會用到

    public GameObject m_objCardLock_sprite;//改成用"NOT AVAILABLE"文字來顯示
    public StringIDLabel m_labelNextLevel;

    public Transform m_transCardParent;
    public UITexture m_objAdd;
    UserCardInfo usercardInfo;
	public bool isBattle;
    public void setLock(bool bLock, bool isSetCon = false)
    {
        isSetContract = isSetCon;
        isLock = bLock;

         // m_objCardLock stays active for both locked and unlocked empty slots; only the sprite
         // and the add icon swap.
         m_objCardLock.SetActive(true);
         m_labelNextLevel.gameObject.SetActive(false);

        m_objCardLock_sprite.SetActive(isLock);//改成用"NOT AVAILABLE"文字來顯示
         m_objAdd.gameObject.SetActive(!isLock);

        // Locking or unlocking also empties the slot, so isEquiped becomes false.
        cardId = null;

        Common.setGrayColor(m_objStaticBG, bLock);

        if (cardObject)
        {
            cardObject.gameObject.SetActive(false);
        }
        // In contract setup mode the add icon stays hidden even for an unlocked slot.
        if (isSetContract) 
        {
            m_objAdd.gameObject.SetActive(false);
        }
    }
	public bool m_bShowLockBtn=true;

    public void SetNextLevel(int level)
    {
        m_labelNextLevel.gameObject.SetActive(true);
        m_labelNextLevel.Format(new string[] { level.ToString() });
    }

    public void setCardID(string id, bool isBattle = false, bool isSetCon = false, JsonData data = null)
    {
        // Unlocking first resets the slot to an empty unlocked state before the new card is
        // applied.
        if (isLock)
        {
            setLock(false);
        }

        isSetContract = isSetCon;

        // A null or empty id clears the slot and returns without changing isBattle.
        if (string.IsNullOrEmpty(id))
        {
            m_objCardLock.SetActive(true);
            m_labelNextLevel.gameObject.SetActive(false);
            m_objCardLock_sprite.SetActive(false);
            cardId = null;
            usercardInfo = null;
            if (cardObject)
            {
                cardObject.gameObject.SetActive(false);
            }

            return;
        }

        m_objCardLock.SetActive(false);

        cardId = id;

        if (data != null)
        {
            string UserCardId = data["UserCardId"].ToString();
            string CardId = data["CardId"].ToString();
            int Level = int.Parse(data["Level"].ToString());
            // Optional keys default when absent: Evolution is true only when present and not "0",
            // the wash counters fall back to 0 and ContractCondition to "0"; UserCardId, CardId,
            // Level and SkillNew are read without a presence check.
            bool Evolution = data.Contains("Evolution") ? (data["Evolution"].ToString().Equals("0") ? false : true) : false;
            string Skill = data["SkillNew"].ToString();          
            int WashTime = data.Contains("WashTime") ? int.Parse(data["WashTime"].ToString()) : 0;
            int SuperWashTime = data.Contains("SuperWashTime") ? int.Parse(data["SuperWashTime"].ToString()) : 0;
			int SeniorWashTime = data.Contains("SeniorWashTimes") ? int.Parse(data["SeniorWashTimes"].ToString()): 0;
            string ContractCondition;
            if (data.Contains("ContractCondition"))
            {
                ContractCondition = data["ContractCondition"].ToString();
            }
            else
            {
                ContractCondition = "0";
            }

            usercardInfo = new UserCardInfo(UserCardId, CardId, Level, Evolution, Skill, WashTime, SuperWashTime, SeniorWashTime, 0, 0, ContractCondition);
        }
        else
        {
            usercardInfo = UserData.Instance.Cards.GetUserCardInfo(cardId.ToString());
        }

        // Without JSON the card is looked up in Cards, then CardGroup, then Cards again; if none
        // has it, the method returns before the card object and isBattle are updated.
        if (usercardInfo == null)
        {
            usercardInfo = UserData.Instance.CardGroup.GetUserCardInfo(cardId.ToString());//hasContract contract
        }

        if (usercardInfo == null)
        {
            usercardInfo = UserData.Instance.Cards.GetUserCardInfo(cardId.ToString());
        }

        if (usercardInfo == null) { return; }

        // Created on first use and reused for later cards.
        if (!cardObject)
        {
            cardObject = CardObject.Create(CardObject.Type.Small, m_transCardParent);
        }
        cardObject.gameObject.SetActive(true);
        cardObject.Init(usercardInfo, 0);


        // Set last, so the early returns above keep the previous isBattle.
        this.isBattle = isBattle;

    }

    public System.Action<string, UserCardInfo> onClick;
    CardObject cardObject;

    private async void OnClick()
    {
        // An assigned callback replaces the details window entirely and is called even for an
        // empty slot, with a null cardId.
        if (onClick != null)
        {
            onClick(cardId, usercardInfo);
            return;
        }
        if (string.IsNullOrEmpty(cardId))
        {
            return;
        }

        var options = new CardRuneDetailsWindow.Options();

        if (isSetContract)
        {
			options.btnUp = CardRuneDetailsWindow.ButtonType.ConfigureDeck;
			options.btnDown = m_bShowLockBtn ? CardRuneDetailsWindow.ButtonType.Lock: CardRuneDetailsWindow.ButtonType.None;
		}
		else
        {
            options.btnUp = CardRuneDetailsWindow.ButtonType.Unequip;
        }

        // Battle mode overrides both choices above and shows no action buttons.
        if(isBattle)
        {
            options.btnUp = CardRuneDetailsWindow.ButtonType.None;
            options.btnDown = CardRuneDetailsWindow.ButtonType.None;
        }

        CardRuneDetailsWindow window;

        // Prefers the resolved info, which also covers cards built from passed JSON; otherwise the
        // id overload is used.
        if (usercardInfo != null)
        {
            window = await CardRuneDetailsWindow.ShowUserCard(usercardInfo, options);
        }
        else
        {
            window = await CardRuneDetailsWindow.ShowUserCard(cardId, options);
        }

        // cardId is read when the window closes, so the unequip message carries the slot's card at
        // that moment.
        window.onClosed += (btn) =>
        {
            if (btn == CardRuneDetailsWindow.ButtonType.ConfigureDeck)
            {
                SendMessageUpwards("OnGUIShowGroupSet"); //open the select
            }
            else if (btn == CardRuneDetailsWindow.ButtonType.Unequip)
            {
                SendMessageUpwards("OnGUIUnEquipCard", cardId);
            }
        };
    }


}
