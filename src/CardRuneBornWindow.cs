/*
 * Plays the card or rune reveal effect for gacha draws, prayer draws, enchanting, composing and
 * contracts, and tells the previous window when it is done. Each Init method records the scene,
 * shows the effect camera and passes OnClick to it as the callback. Gacha and prayer draws take a
 * list of cards and play them one at a time from the front, removing each card as it starts.
 * OnClick either skips the running effect or moves on. OnClickSkipButton ends any scene at once.
 * Every ending sends a message named for the scene to the object returned by
 * UISystem.Instance.Backward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CardRuneBornWindow : UIWindow
{
    public enum Scene
    {
        Gatcha,
        PrayURDraw,
        Enchant,
        Compose,
        Contract,
    }

    /// <summary>
    /// The effect player; its playing flag decides whether OnClick skips the effect or advances.
    /// </summary>
    public CardBornEffect effectCamera;
    public GameObject m_pobjUrEffect;
    public GameObject m_pobjUr2Effect;
    public GameObject m_pobjSkip;
    public GameObject m_pobjConfirm;
    /// <summary>
    /// Set by the last Init call; OnClick and OnClickSkipButton branch on it.
    /// </summary>
    public Scene currentScene;
    /// <summary>
    /// Queue of cards still to reveal. It holds the caller's list itself, so removing cards here
    /// also empties the list that was passed in.
    /// </summary>
    public List<CardData> gatchaCards;
    UserCardInfo userCard;
    UserRuneInfo userRune;
    /// <summary>
    /// Card of the current prayer reveal, read when its effect is skipped so the overlay can show
    /// its name.
    /// </summary>
    CardData cardId;
    /// <summary>
    /// Starts at 1 and grows by one on each skipped prayer reveal. Only a value of 1 uses
    /// m_pobjUrEffect; any later value uses m_pobjUr2Effect. It is never reset here.
    /// </summary>
    private int PrayNum = 1;
    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = false;
        // Kept hidden until one of the Init methods starts an effect.
        effectCamera.gameObject.SetActive(false);
    }

    public void InitGatcha(List<CardData> cards)
    {
        currentScene = Scene.Gatcha;
        gatchaCards = cards;
        effectCamera.gameObject.SetActive(true);
        ShowGatcha();
    }

    public void PrayShowDrawCard(List<CardData> cards)
    {
        currentScene = Scene.PrayURDraw;
        gatchaCards = cards;
        Debug.LogWarning("gatchaCards" + gatchaCards.Count);
        effectCamera.gameObject.SetActive(true);
        PrayShowGatcha();
    }

    public void InitCompose(CardData card)
    {
        currentScene = Scene.Compose;
        effectCamera.gameObject.SetActive(true);
        effectCamera.InitCompose(card, OnClick);
    }

    public void InitEnchant(UserCardInfo userCard)
    {
        currentScene = Scene.Enchant;
        this.userCard = userCard;
        effectCamera.gameObject.SetActive(true);
        effectCamera.InitEnchant(userCard, OnClick);
    }

    public void InitEnchant(UserRuneInfo userRune)
    {
        currentScene = Scene.Enchant;
        this.userRune = userRune;
        effectCamera.gameObject.SetActive(true);
        effectCamera.InitEnchant(userRune, OnClick);
    }

    public void InitContract(UserCardInfo userCard)
    {
        currentScene = Scene.Contract;
        this.userCard = userCard;
        effectCamera.gameObject.SetActive(true);
        // Contracts use the enchant effect too; only the scene value differs, and that value picks
        // OnContractOver when the effect ends.
        effectCamera.InitEnchant(userCard, OnClick);
    }

    void ShowGatcha()
    {
        // An empty queue starts no effect, so no OnClick callback follows for this step.
        if (gatchaCards.Count <= 0)
        {
            return;
        }
        CardData card = gatchaCards[0];
        gatchaCards.RemoveAt(0);
        effectCamera.InitGatcha(card, OnClick);
    }
    void PrayShowGatcha()
    {
        if (gatchaCards.Count <= 0)
        {
            return;
        }
        CardData card = gatchaCards[0];
        cardId = gatchaCards[0];
        gatchaCards.RemoveAt(0);
        Debug.LogWarning("gatchaCards" + gatchaCards.Count);
        effectCamera.PrayInitGatcha(card, OnClick);

    }

    void OnClick()
    {

        // destroyed comes from UIWindow; a callback that arrives after the window is gone does
        // nothing.
        if (destroyed)
        {
            return;
        }

        // 播放中かどうか
        if (effectCamera.playing)
        {
            if (currentScene == Scene.Gatcha)
            {
                // ガチャなら飛ばす
                effectCamera.Skip();
            }
            else if (currentScene == Scene.PrayURDraw)//祈愿的抽卡效果
            {
                effectCamera.Skip();
                Debug.LogWarning("cardId" + cardId.CardName);
                // Example: the first skipped prayer card sees PrayNum 1 and fills m_pobjUrEffect,
                // then PrayNum becomes 2, so every later card uses m_pobjUr2Effect.
                if (PrayNum == 1)
                {
                    m_pobjUrEffect.SetActive(true);
                    //根据不同卡牌给名字进行赋值
                    m_pobjUrEffect.GetComponent<URDrawShow>().m_labName.text = cardId.CardName;
                    m_pobjUrEffect.GetComponent<URDrawShow>().OnSkip(PrayNum);
                }
                else
                {

                    m_pobjUr2Effect.SetActive(true);
                    //根据不同卡牌给名字进行赋值
                    m_pobjUr2Effect.GetComponent<URDrawShow>().m_labName.text = cardId.CardName;
                    m_pobjUr2Effect.GetComponent<URDrawShow>().OnSkip(PrayNum);
                }
                PrayNum += 1;
                // The confirm object stays visible until OnClickSuspend hides it and starts the
                // next card.
                m_pobjConfirm.SetActive(true);
            }
        }
        else
        {
            // The effect has finished, so a gacha draw shows the next card, or closes once the
            // queue is empty.
            if (currentScene == Scene.Gatcha)
            {
                // ガチャなら次の演出
                if (gatchaCards.Count <= 0)
                {
                    //祈愿套用抽卡界面的退出逻辑
                    UISystem.Instance.Backward(gameObject).SendMessage("OnGatchaOver", SendMessageOptions.DontRequireReceiver);
                }
                else
                {

                    ShowGatcha();
                }
            }
            else if ((currentScene == Scene.PrayURDraw) && gatchaCards.Count <= 0)//祈愿的抽卡效果
            {
            }

            else if (currentScene == Scene.Enchant)
            {
                UISystem.Instance.Backward(gameObject).SendMessage("OnEnchantOver", SendMessageOptions.DontRequireReceiver);
            }
            if (currentScene == Scene.Compose)
            {
                UISystem.Instance.Backward(gameObject).SendMessage("OnComposeOver", SendMessageOptions.DontRequireReceiver);
            }
            if (currentScene == Scene.Contract)
            {
                UISystem.Instance.Backward(gameObject).SendMessage("OnContractOver", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
    //祈愿抽卡表现效果视频确定响应方法
    void OnClickSuspend()
    {
        // The confirm object and both overlays are hidden before the next reveal. With no cards
        // left, the prayer draw closes with the same OnGatchaOver message as gacha.
        if (gatchaCards.Count > 0)
        {
            m_pobjConfirm.SetActive(false);
            // Both overlays are hidden here.
            m_pobjUrEffect.SetActive(false);
            m_pobjUr2Effect.SetActive(false);
            PrayShowGatcha();
        }
        else
        {
            UISystem.Instance.Backward(gameObject).SendMessage("OnGatchaOver", SendMessageOptions.DontRequireReceiver);
        }
    }
    //跳过按钮调用
    void OnClickSkipButton()
    {
        if (destroyed)
        {
            return;
        }

        // Each scene sends exactly one message; prayer draws close the same way as gacha.
        if (currentScene == Scene.Gatcha)
        {
            UISystem.Instance.Backward(gameObject).SendMessage("OnGatchaOver", SendMessageOptions.DontRequireReceiver);
        }
        if (currentScene == Scene.PrayURDraw)
        {
            UISystem.Instance.Backward(gameObject).SendMessage("OnGatchaOver", SendMessageOptions.DontRequireReceiver);
        }
        else if (currentScene == Scene.Enchant)
        {
            UISystem.Instance.Backward(gameObject).SendMessage("OnEnchantOver", SendMessageOptions.DontRequireReceiver);
        }
        if (currentScene == Scene.Compose)
        {
            UISystem.Instance.Backward(gameObject).SendMessage("OnComposeOver", SendMessageOptions.DontRequireReceiver);
        }
        if (currentScene == Scene.Contract)
        {
            UISystem.Instance.Backward(gameObject).SendMessage("OnContractOver", SendMessageOptions.DontRequireReceiver);
        }
    }
}
