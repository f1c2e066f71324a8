/*
 * Runs a card window with three tabs (compose, decompose, sell) that share one coin balance from
 * UserData. OnLoad fills the compose coin label, starts the chip fetch for compose, resets the
 * decompose selection, and sends the decomposition info request whose reply goes to
 * FragDecompose.NetDecCards. It then initialises the sell panel and opens the compose tab. Each
 * tab handler sets the visible state of all three tabs at once. OnRefresh refreshes the sell coin
 * label, rebuilds the cards of whichever list panel is showing, and recomputes the sell price.
 */
using UnityEngine;

public class CardExchange : UIWindow
{
    public CardCompose FragCompose;
    public CardDecompose FragDecompose;
    public SellMsg SellInterface;
    public UILabel composeselect;
    public UILabel decomposeselect;
    public UILabel sellselect;
    public UILabel comnotposeselect;
    public UILabel decomposenotselect;
    public UILabel sellnotselect;
    public UISprite m_sprFragCompose;
    public UISprite m_sprFragDecompose;
    public UISprite m_sprSellInterface;
    public UISprite m_sprXian1;
    public UISprite m_sprXian2;
    public UISprite m_sprXian3;
    public UILabel m_labelCoins;
    
    public bool iscard;
    protected override void OnLoad(UISystem.Navigation op)
    {
        iscard = true;
        op.startLoading = true;
        FragCompose.m_objMyCoin.text = UserData.Instance.Info.Coins.ToString();
        FragCompose.NetSGetCardChip();
        FragDecompose.m_pobjCanGet.text = LanguageSystem.Instance.IDTable.GetUIString("UI_FragDecompose_CanGet");
        FragDecompose.setSelectNum(0);
        UISystem.Instance.StartLoading(this.gameObject);
        // The decompose list's object-creation callback is wired before the request on the next
        // lines is sent.
        FragDecompose.m_DynamisObj_Card.m_CreateObjCallback = FragDecompose.AddObjCallBack_Card;
        WWWForm form = new WWWForm();
        GameServer.Instance.Request("cardchip.php?do=GetDecInfo", form, FragDecompose.NetDecCards);
        SellInterface.Init();
        // Runs last, so the decompose and sell panels have already had their setup calls before
        // this hides them and shows compose.
        OnClickCompose();
    }

    /// <summary>
    /// Only one of the decompose and sell panels rebuilds its cards, whichever is active. When
    /// compose is showing, neither rebuilds. SetPrice runs on every refresh.
    /// </summary>
    protected override void OnRefresh(UISystem.Navigation op)
    {
        SellInterface.m_uilabCoin.text = UserData.Instance.Info.Coins.ToString();
        if (FragDecompose.gameObject.activeInHierarchy)
        {
            FragDecompose.DynamisAddCards();
        }
        else if (SellInterface.gameObject.activeInHierarchy)
        {
            SellInterface.DynamisAddCards();
        }
        SellInterface.SetPrice();
    }

    /// <summary>
    /// Each tab handler writes the full state of all three tabs. The chosen tab gets alpha 1 on its
    /// highlight sprite and its m_sprXian sprite, and only its panel is active. It shows its
    /// selected label while the other two tabs show their not-selected labels. Changing one tab's
    /// look means editing all three handlers.
    /// </summary>
    void OnClickCompose()
    {
        m_sprFragCompose.alpha = 1.0f;
        m_sprFragDecompose.alpha = 0.0f;
        m_sprSellInterface.alpha = 0.0f;
        m_sprXian1.alpha = 1.0f;
        m_sprXian2.alpha = 0.0f;
        m_sprXian3.alpha = 0.0f;
        FragCompose.gameObject.SetActive(true);
        FragDecompose.gameObject.SetActive(false);
        SellInterface.gameObject.SetActive(false);
        composeselect.gameObject.SetActive(true);
        decomposeselect.gameObject.SetActive(false);
        sellselect.gameObject.SetActive(false);
        comnotposeselect.gameObject.SetActive(false);
        decomposenotselect.gameObject.SetActive(true);
        sellnotselect.gameObject.SetActive(true);
    }

    void OnClickDecompose()
    {
        m_sprFragCompose.alpha = 0.0f;
        m_sprFragDecompose.alpha = 1.0f;
        m_sprSellInterface.alpha = 0.0f;
        m_sprXian1.alpha = 0.0f;
        m_sprXian2.alpha = 1.0f;
        m_sprXian3.alpha = 0.0f;
        FragCompose.gameObject.SetActive(false);
        FragDecompose.gameObject.SetActive(true);
        SellInterface.gameObject.SetActive(false);
        composeselect.gameObject.SetActive(false);
        decomposeselect.gameObject.SetActive(true);
        sellselect.gameObject.SetActive(false);
        comnotposeselect.gameObject.SetActive(true);
        decomposenotselect.gameObject.SetActive(false);
        sellnotselect.gameObject.SetActive(true);
    }

    void OnClickSellInterface()
    {
        m_sprFragCompose.alpha = 0.0f;
        m_sprFragDecompose.alpha = 0.0f;
        m_sprSellInterface.alpha = 1.0f;
        m_sprXian1.alpha = 0.0f;
        m_sprXian2.alpha = 0.0f;
        m_sprXian3.alpha = 1.0f;
        FragCompose.gameObject.SetActive(false);
        FragDecompose.gameObject.SetActive(false);
        SellInterface.gameObject.SetActive(true);
        composeselect.gameObject.SetActive(false);
        decomposeselect.gameObject.SetActive(false);
        sellselect.gameObject.SetActive(true);
        comnotposeselect.gameObject.SetActive(true);
        decomposenotselect.gameObject.SetActive(true);
        sellnotselect.gameObject.SetActive(false);
    }

    void OnBackButton()
    {
        UISystem.Instance.Backward(this.gameObject, null);
    }

    void OnComposeOver()
    {
        FragCompose.OnComposeOver();
    }

    /// <summary>
    /// Updates m_labelCoins, which is separate from the compose and sell coin labels set in OnLoad
    /// and OnRefresh.
    /// </summary>
    public void OnRefreshCoin()
    {
        m_labelCoins.text = UserData.Instance.Info.Coins.ToString();
    }
}
