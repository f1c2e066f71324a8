/*
 * Runs a card growth window with six tabs, numbered 0 to 5, that share one index field. The tab
 * click handlers all go through ChangeIndex. It hides every panel, dims every tab, and then shows
 * and initialises the component for the chosen index. Tabs 1 and 2 share one panel and one
 * component and differ only in the mode call. OnEnchantOver and OnRefresh use the stored index to
 * forward to the current tab's component, so they only reach the tab last chosen.
 */
using UnityEngine;

public class CardGrowth : UIWindow
{
    /// <summary>
    /// Both arrays are indexed by tab number 0 to 5. ChangeIndex loops over all six slots, so every
    /// slot must be assigned.
    /// </summary>
    public GameObject[] m_btn_Arr = new GameObject[6];
    public UILabel[] m_Lab_Arr = new UILabel[6];
    public UIButton m_btnQiangHua;
    public UIButton m_btnJinHua;
    public UIButton m_btnXiLian;
    public UIButton m_btnChaoxi;
    public UIButton m_btnErwei;
    public UIButton m_btnSoulRelease;
    public GameObject m_objQiangHua;
    public GameObject m_objJinHua;
    public GameObject m_objXiLia;
    public GameObject m_objChaoxi;
    public GameObject m_objErwei;
    public GameObject m_objSoulReleasei;
    public CardRuneMsg m_ObjCardRuneMsg;
    public CardEvolutionWash m_ObjCardEvolutionWash;
    public SuperClear m_ObjSuperClear;
    public EnhanceCard m_OBjEnhanceCard;
    public SoulRelease m_OBjSoulReleasei;
    
    private int idx;
    protected override void OnLoad(UISystem.Navigation op)
    {
        // Resetting to -1 lets ChangeIndex(0) pass its same-index guard. That way the first tab is
        // rebuilt on every load, even if index 0 was the last tab shown.
        idx = -1;
        ChangeIndex(0);
    }

    public void OnClickQiangHua()
    {
        ChangeIndex(0);
    }

    public void OnClickJinHua()
    {
        ChangeIndex(1);
    }

    public void OnClickXiLian()
    {
        ChangeIndex(2);
    }

    public void OnClickChaoxi()
    {
        ChangeIndex(3);
    }

    public void OnClickErwei()
    {
        ChangeIndex(4);
    }

    public void OnClickSoulReleasei()
    {
        ChangeIndex(5);
    }

    void ChangeIndex(int _idx)
    {
        // Clicking the tab that is already active returns at once, so its panel is not cleared or
        // reinitialised.
        if (idx == _idx)
        {
            return;
        }
        idx = _idx;
        m_objQiangHua.gameObject.SetActive(false);
        m_objJinHua.gameObject.SetActive(false);
        m_objXiLia.gameObject.SetActive(false);
        m_objChaoxi.gameObject.SetActive(false);
        m_objErwei.gameObject.SetActive(false);
        m_objSoulReleasei.gameObject.SetActive(false);
        // Every tab's button object is hidden and its label gets the unselected colour. The chosen
        // tab is then restored to active with a white label.
        for (int i = 0; i < 6; i++)
        {
            m_btn_Arr[i].SetActive(false);
            m_Lab_Arr[i].color = new Color(0.4745098f, 0.5254902f, 0.54901963f, 1.0f);
        }
        m_btn_Arr[idx].SetActive(true);
        m_Lab_Arr[idx].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        if (idx == 0)
        {
            m_objQiangHua.gameObject.SetActive(true);
            m_ObjCardRuneMsg.CleanView();
            m_ObjCardRuneMsg.init();
            m_ObjCardRuneMsg.Init(true);
        }
        else if (idx == 1)
        {
            m_objJinHua.gameObject.SetActive(true);
            m_ObjCardEvolutionWash.init();
            m_ObjCardEvolutionWash.OnEvolution();
        }
        else if (idx == 2)
        {
            m_objJinHua.gameObject.SetActive(true);
            m_ObjCardEvolutionWash.init();
            m_ObjCardEvolutionWash.OnWash();
        }
        else if (idx == 3)
        {
            m_objChaoxi.gameObject.SetActive(true);
            m_ObjSuperClear.init();
            m_ObjSuperClear.CleanView();
        }
        else if (idx == 4)
        {
            m_objErwei.gameObject.SetActive(true);
            m_OBjEnhanceCard.init();
            m_OBjEnhanceCard.CleanView();
        }
        else if (idx == 5)
        {
            m_objSoulReleasei.gameObject.SetActive(true);
            m_OBjSoulReleasei.init();
            m_OBjSoulReleasei.CleanView();
        }
    }

    void OnClickClose()
    {
        UISystem.Instance.Backward(this.gameObject, null);
    }

    /// <summary>
    /// Forwards to the component of the current tab, with tabs 1 and 2 going to the same component.
    /// An index outside 0 to 5, such as the initial -1, forwards nothing.
    /// </summary>
    void OnEnchantOver()
    {
        if (idx == 0)
        {
            m_ObjCardRuneMsg.OnEnchantOver();
        }
        else if (idx == 1)
        {
            m_ObjCardEvolutionWash.OnEnchantOver();
        }
        else if (idx == 2)
        {
            m_ObjCardEvolutionWash.OnEnchantOver();
        }
        else if (idx == 3)
        {
            m_ObjSuperClear.OnEnchantOver();
        }
        else if (idx == 4)
        {
            m_OBjEnhanceCard.OnEnchantOver();
        }
        else if (idx == 5)
        {
            m_OBjSoulReleasei.OnEnchantOver();
        }
    }

    /// <summary>
    /// Uses the same dispatch by idx as OnEnchantOver, so only the panel of the current tab is
    /// refreshed.
    /// </summary>
    protected override void OnRefresh(UISystem.Navigation op)
    {
        if (idx == 0)
        {
            m_ObjCardRuneMsg.Refresh();
        }
        else if (idx == 1)
        {
            m_ObjCardEvolutionWash.Refresh();
        }
        else if (idx == 2)
        {
            m_ObjCardEvolutionWash.Refresh();
        }
        else if (idx == 3)
        {
            m_ObjSuperClear.Refresh();
        }
        else if (idx == 4)
        {
            m_OBjEnhanceCard.Refresh();
        }
        else if(idx == 5)
        {
            m_OBjSoulReleasei.Refresh();
        }
    }
}
