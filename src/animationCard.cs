/*
 * Shows one card that flies into place and lets the player pick or inspect it. Init removes any
 * earlier card and, after the given delay, creates a new one that tweens from the "from" child to
 * the "to" child. The first valid select reports the card upward with OnSelectCard. MoveCardEndpos
 * later sends the matching card to the parent's "endTo" point and removes cards that do not match.
 */
using UnityEngine;
using System;

public class animationCard : MonoBehaviour
{
    private float m_speed = 0.3f;//飞行速度
    /// <summary>
    /// A value of -1 means the card is matched and reported by id alone; any other value pairs the
    /// id with this index.
    /// </summary>
    private int m_index = -1;
    CardObject cardObject;
    string cardId;
    bool isMoving;
    bool isCanClick;

    public void Init(string id,float time,int index = -1)
    {
        CardObject.Destroy(cardObject);
        cardId = id;
        m_index = index;
        // The delay passed as time runs before the card is created, so cardObject stays null and
        // clicks are ignored until then.
        GameClient.Instance.NextTick(() =>
        {
            cardObject = CardObject.Create(CardObject.Type.Middle, transform);
            cardObject.Init(Singleton<CardDataBase>.Instance.GetCardForID(id), 0);
            cardObject.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            var tweenPos = cardObject.gameObject.AddComponent<TweenPosition>();
            tweenPos.from = transform.Find("from").localPosition;
            tweenPos.to = transform.Find("to").localPosition;
            tweenPos.duration = m_speed;
            tweenPos.Play(true);

            isCanClick = true;
            tweenPos.onFinished = delegate (UITweener tween)
            {
                Destroy(tweenPos);
                isMoving = false;
            };
        },time);
    }
    void OnSelectBtn()
    {
        if (isCanClick)
        {
            if (cardObject == null) return;
            if (string.IsNullOrEmpty(cardId)) return;
            if (isMoving) return;

            if (m_index == -1)
            {
                SendMessageUpwards("OnSelectCard", cardId);
            }
            else
            {
                // With an index, the message carries a tuple of id and index instead of the bare
                // id.
                SendMessageUpwards("OnSelectCard", (cardId, m_index));
            }
            // A selection is accepted once per Init.
            isCanClick = false;
        }
    }

    void OnClick()
    {
        if (cardObject == null) return;
        if (string.IsNullOrEmpty(cardId)) return;
        if (isMoving) return;

        // The detail view uses a fixed level-15, evolved copy of the base card rather than the
        // player's own card.
        UserCardInfo userCardInfo = new UserCardInfo(
               userCardId: "0",//玩家卡牌的PK ID
               baseCardId: cardId, //玩家卡牌的ID
               level: 15,//玩家卡牌的等级
               isEvolution: true,
               newSkill: null,
               washTime: 0,
               superWashTime: 0,
               superHighWashTime: 0,
               addatk: 0,
               addhp: 0,
               contractSkill: null,
               SoulMark: 0,
               GodGraceCamp: 0,
               ExtraSkills: null,
               NewSkill1: null,
               NewSkill2: null,
               NewSkill3: null,
               SkinId: 0);
        // The season comes from an open UIArenakingEnterGame window, or 0 when none is open.
        CardRuneDetailsWindow.Options options = new CardRuneDetailsWindow.Options()
        {
            seasonSpecific = UISystem.Instance.FindWindow<UIArenakingEnterGame>() == null ? 0 : UISystem.Instance.FindWindow<UIArenakingEnterGame>().Season,
            spellDescSpecialMode = true
        };
        CardRuneDetailsWindow.ShowUserCard(userCardInfo, options);
    }

    bool checkThis(string id,int index)
    {
        if (m_index == -1)
        {
            return id == cardId;
        }
        else
        {
            return id == cardId && m_index == index;
        }
    }

    public void MoveCardEndpos(string id,int index = -1)
    {
        if (cardObject == null) return;
        if (checkThis(id, index))
        {
            var tweenPos = cardObject.gameObject.AddComponent<TweenPosition>();
            tweenPos.from = transform.Find("to").localPosition;
            // The end point is the parent's "endTo" position minus this object's local position,
            // so it is expressed in this object's space.
            tweenPos.to = transform.parent.Find("endTo").localPosition - transform.localPosition;
            tweenPos.duration = m_speed;
            // The id is copied because cardId is cleared below before the tween finishes.
            string temID = cardId;
            isMoving = true;
            tweenPos.onFinished = delegate (UITweener tween)
            {
                CardObject.Destroy(cardObject);
                isMoving = false;
                SendMessageUpwards("OnMoveCardEnd", temID);
            };

            tweenPos.Play(true);
        }
        else
        {
            // Cards that do not match are removed at once, without a tween.
            CardObject.Destroy(cardObject);
        }
        // Clearing the id makes later clicks and selects return early.
        cardId = "";
    }
}
