/*
 * Holds one card slot that shows a small card object for the current card id, creating it once and
 * hiding it when the id is cleared. A click goes to a parent UICardMain handler when one exists,
 * and otherwise opens the card details.
 */
using System;
using UnityEngine;

public class CrystalAbyssCardElement : MonoBehaviour
{
    public Transform m_transCardParent;

    private CardObject cardObject;

    /// <summary>
    /// 当前卡牌ID
    /// </summary>
    public string cardId { get; protected set; }

    /// <summary>
    /// 装配位置
    /// </summary>
    public int Pos { get; set; }

    /// <summary>
    /// 是否有装配
    /// </summary>
    public bool isEquiped { get { return !string.IsNullOrEmpty(cardId); } }

    /// <summary>
    /// 是否锁定
    /// </summary>
    public bool isLock { get; protected set; }

    public void setCardID(string id)
    {
        // An empty id marks the slot as unequipped and hides the card object.
        if (string.IsNullOrEmpty(id))
        {
            cardId = null;
            if (cardObject)
            {
                cardObject.gameObject.SetActive(false);
            }
            return;
        }
        cardId = id;
        CardData data = Singleton<CardDataBase>.Instance.GetCardForID(cardId);
        // An unknown id still sets cardId, so isEquiped is true, but the displayed card is left as
        // it was.
        if (data == null)
        {
            return;
        }
        if (!cardObject)
        {
            // 创建小卡牌对象
            cardObject = CardObject.Create(CardObject.Type.Small, m_transCardParent);
            // The created card's own UIPanel is removed, so it renders under the slot's panel.
            UnityEngine.Object.Destroy(cardObject.GetComponent<UIPanel>());
        }
        cardObject.gameObject.SetActive(true);
        // 初始化小卡牌
        cardObject.Init(data, 0);
    }

    private void OnClick()
    {
        UICardMain um = GetComponentInParent<UICardMain>();
        // The parent handler is called even when cardId is null. Details open only when an id is
        // set.
        if (um != null && um.onClick != null)
        {
            um.onClick(cardId);
        }
        else
        {
            if (string.IsNullOrEmpty(cardId))
            {
                return;
            }

            CardRuneDetailsWindow.ShowBaseCard(cardId);
        }
    }
}
