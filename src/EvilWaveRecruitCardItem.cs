/*
 * Drives one card slot in the recruit list. Init fills the slot from a server entry and switches
 * its widgets by status. SupportSelectCard reuses the same slot as a selectable card that carries
 * a skill. The button handlers only raise events: OnClickCardRecruit passes the slot itself, and
 * OnClickCardSelect passes the stored selection id, so the owning window decides what to send.
 * OnClickTip opens the card detail window from the cached card id.
 */
using System;
using LitJson;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 招募卡片
/// </summary>
public class EvilWaveRecruitCardItem : MonoBehaviour
{
    [SerializeField] private GameObject TipIconObj;
    [SerializeField] private UITexture CardBgTexture;
    [SerializeField] private GameObject MysticalCardBgObj;
    [SerializeField] private UILabel ConsAmountLabel;
    [SerializeField] private GameObject RecruitButton;
    [SerializeField] private GameObject MysticalButton;
    [SerializeField] private GameObject RecruitedIconObj;
    public GameObject SelectButton;
    public GameObject CoinObj;

    /// <summary>
    /// Position of this entry in the server's RecruitInfo array; the recruit window posts it back
    /// as ChooseId.
    /// </summary>
    public int Index
    {
        get;
        private set;
    }

    /// <summary>  
    /// 卡牌状态(0:神秘，1；不神秘)
    /// </summary>
    public string Status
    {
        // Init also handles "2", which shows the card face with the recruited icon, and OnClickTip
        // treats both "1" and "2" as cards whose details can be shown.
        get;
        private set;
    }
    /// <summary>
    /// 价格
    /// </summary>
    public int Price
    {
        // The recruit window subtracts this from the map's Tokens once the server accepts the
        // recruit.
        get;
        private set;
    }
  /// <summary>
  /// 卡牌编号
  /// </summary>
    public string cardid
    {
        get;
        private set;
    }
    public string skillnew
    {
        // Set only by SupportSelectCard; OnClickTip passes it to the detail view when supportCard
        // is true.
        get;
        private set;
    }

    /// <summary>
    /// Raised by OnClickRecruit with this slot; the recruit window subscribes on each instance
    /// right after Init.
    /// </summary>
    public event Action<EvilWaveRecruitCardItem> OnClickCardRecruit;
    /// <summary>
    /// Carries selectCardId rather than Index, so listeners receive the id given to
    /// SupportSelectCard.
    /// </summary>
    public event Action<int> OnClickCardSelect;

    private LitJson.JsonData m_sectionData;
    /// <summary>
    /// Stays false unless SupportSelectCard sets it, and decides whether OnClickTip opens the
    /// skill-bearing detail view.
    /// </summary>
    private bool supportCard = false ;
    /// <summary>
    /// 矩阵之核心选择的卡编号
    /// </summary>
    int selectCardId;
    /// <summary>
    /// 初始化卡片生成UI
    /// </summary>
    /// <param name="data">具体的数据</param>
    /// <param name="index">这是第几项</param>
    /// <param name="cardId">卡片编号</param>
    /// <param name="price">售价</param>
    /// <param name="cardStatus">卡片状态</param>
    public void Init(JsonData data, int index, string cardId, int price, string cardStatus)
    {
        // Every argument is cached before widgets change, so later clicks read this slot's values;
        // a status other than "0", "1" or "2" leaves widget visibility as it was but still sets
        // the price label.
        Index = index;
        cardid = cardId;
        Price = price;
        Status = cardStatus;
        m_sectionData = data;

        switch (cardStatus)
        {
            case "1":
                // The mystical case does not load the face image, because the face stays hidden
                // there.
                Common.LoadCardImg(cardid, CardBgTexture);
                RecruitButton.SetActive(true);//显示购买按钮
                MysticalButton.SetActive(false);//隐藏神秘
                MysticalCardBgObj.SetActive(false);//隐藏神秘卡背
                RecruitedIconObj.SetActive(false);//隐藏已购买图标
                break;
            case "0":
                RecruitButton.SetActive(false);//隐藏购买按钮
                MysticalButton.SetActive(true);//显示神秘
                MysticalCardBgObj.SetActive(true);//显示神秘卡背
                RecruitedIconObj.SetActive(false);//隐藏已购买图标
                // Only the mystical case changes the face texture's active state; the "1" and "2"
                // cases leave it as it is.
                CardBgTexture.gameObject.SetActive(false);
                break;
            case "2":
                Common.LoadCardImg(cardid, CardBgTexture);
                RecruitButton.SetActive(false);
                MysticalButton.SetActive(false);//隐藏神秘
                MysticalCardBgObj.SetActive(false);//隐藏神秘卡背
                RecruitedIconObj.SetActive(true);//显示已购买图标
                break;
        }
        // The price label is set for every status, recruited cards included.
        ConsAmountLabel.text = price.ToString();
    }
    /// <summary>
    /// 矩阵之核心选择的初始化
    /// </summary>
    /// <param name="cardId">卡片编号</param>
    /// <param name="skillNew">技能</param>
    /// <param name="selectId">选择的卡编号</param>
    /// <param name="issupportCard">是否支援卡</param>
    public void SupportSelectCard(string cardId, string skillNew, int selectId, bool issupportCard)
    {
        // Hides the coins and the recruit button and shows the select button; Index, Price and
        // Status are left as they were.
        this.CoinObj.SetActive(false);
        supportCard = issupportCard;
        this.cardid = cardId;
        this.skillnew = skillNew;
        SelectButton.SetActive(true);
        RecruitButton.SetActive(false);
        selectCardId = selectId;
        Common.LoadCardImg(cardid, CardBgTexture);
    }
    public void OnClickRecruit()
    {
        // With no subscriber, a click does nothing.
        if (OnClickCardRecruit != null)
        {
            OnClickCardRecruit(this);
        }
    }
    /// <summary>
    ///  矩阵之核心娜多襄支选卡的点击响应
    /// </summary>
    public void OnClickSelect()
    {
        if (OnClickCardSelect != null)
        {
            OnClickCardSelect(selectCardId);
        }
    }
    public void OnClickTip()
    {
        // Status "1" or "2" opens the plain detail view and supportCard opens one that includes
        // skillnew; a mystical card that is not a support card opens nothing.
        if (Status == "1" || Status == "2")
        {

            CardRuneDetailsWindow.ShowUserCard(new UserCardInfo("0", cardid, 15, true), CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);

        }
        if (supportCard == true)
        {
            CardRuneDetailsWindow.ShowUserCard(new UserCardInfo("0", cardid, 15, true, skillnew), CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
        }

    }

   
}
