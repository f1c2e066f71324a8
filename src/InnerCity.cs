/*
 * Runs a town screen where clickable 3D buttons sit in a world scene and 2D name labels float over
 * them on the UI layer. EnterUI wires each InnerItem's press, release and click callbacks back to
 * this window and creates one label per button, named after the button's enum value. UpdadeUI,
 * HideLabel and OnEnterUpBtn later find labels by parsing that name back with Enum.Parse, so each
 * label's name must stay a valid InnerBtnType name. A click is routed through OnClickBtn to a
 * handler that opens the matching window, some of them only above a player level.
 */
using System;
using UnityEngine;

public enum InnerBtnType
{
    /// <summary>
    /// Null is the "no button" value, and OnClickBtn returns at once when given it.
    /// </summary>
    Null = 0,
    Btn_CardRuneUI = 1,
    Btn_ContractUI = 2,
    Btn_SellStoryUI = 4,
    Btn_ArenaUI = 5,
    Btn_ChopShopUI = 6,
    Btn_WorshipUI = 7,
    Btn_RuneStrengUI = 13,
    Btn_LegionUI = 14,
    Btn_EquipUI = 15
}

public class InnerCity : UIWindow
{
    /// <summary>
    /// Copied into every InnerItem by EnterUI, so buttons and labels shrink by the same factor
    /// while pressed: 0.9 × 1.05 = 0.945, back to 1.05 on release.
    /// </summary>
    public float ratio = 0.9f;
    public float normalScale = 1.05f;
    public Transform btn_parent;

    /// <summary>
    /// The label prefab used when the language code is "chs"; the next field is the one used for
    /// "en".
    /// </summary>
    public GameObject _prefabLabel;
    public GameObject _pregabLabel_en;
    /// <summary>
    /// Parent of the generated labels; every child is expected to be named after an InnerBtnType
    /// value, or Enum.Parse throws when its name is read back.
    /// </summary>
    public Transform btn_namelist;

    public Camera _worldCamera;

    public GameObject _Scenes;

    private Vector3 _child_label;
    private Vector3 _child_tex;
    private bool ClickScenes = false;
    private InnerBtnType _currentType = InnerBtnType.Null;
    /// <summary>
    /// The world camera starts disabled here and is enabled again in OnAtop.
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op)
    {
        Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.CilckMainMenu);
        Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterStrengthRoom);
        _worldCamera.enabled = false;
        EnterUI();
    }

    protected override void OnAtop(UISystem.Navigation op)
    {
        base.OnAtop(op);
        _worldCamera.enabled = true;
    }

    /// <summary>
    /// When the window is hidden, scene colliders, labels and the world camera are all switched off
    /// together, so the scene cannot be hit while another window is on top.
    /// </summary>
    protected override void OnIndexChanged(bool isShow)
    {
        EnableBtn(isShow);
        HideLabel(isShow);
        _worldCamera.enabled = isShow;
    }

    /// <summary>
    /// Turning off every MeshCollider under btn_parent stops the 3D buttons from receiving hits;
    /// the camera's whole GameObject is also deactivated or reactivated.
    /// </summary>
    void EnableBtn(bool isEnable)
    {
        foreach (MeshCollider item in btn_parent.GetComponentsInChildren<MeshCollider>())
        {
            item.enabled = isEnable;
        }
        _worldCamera.gameObject.SetActive(isEnable);
    }

    public void EnterUI()
    {
        // Registers UpdadeUI with the scene's InnerCameraMotion, so label positions are recomputed
        // whenever that callback is invoked.
        _Scenes.GetComponent<InnerCameraMotion>().updateUI = UpdadeUI;
        foreach (var item in btn_parent.GetComponentsInChildren<InnerItem>())
        {
            item.OnBtnClick = OnClickBtn;
            item.OnBtnEnterClick = OnBtnEnterClick;
            item.OnBtnClickUp = OnBtnClickUp;
            item.normalScale = normalScale;
            item.ratio = ratio;
            // Labels are created only for "chs" and "en"; for any other code the button gets no
            // label, but its first child is still scaled below.
            if (GameClient.Instance.m_strLanguage == "chs")
            {
                GameObject instantiateObj = GameObject.Instantiate(_prefabLabel);
                instantiateObj.transform.SetParent(btn_namelist);
                instantiateObj.transform.localScale = Vector3.one;
                // The pivot's world position is projected to screen space by the world camera,
                // then back into world space by the UI camera, so the label lands over the 3D
                // button on screen.
                Vector3 NGTempTrans = item.transform.Find("pivot").transform.position;
                Vector3 NGTemp = this._worldCamera.WorldToScreenPoint(NGTempTrans);
                Vector3 NGTemp2 = UICamera.currentCamera.ScreenToWorldPoint(NGTemp);
                instantiateObj.transform.position = new Vector3(NGTemp2.x, NGTemp2.y, 0);
                // Z is zeroed twice, first in world space and then in local space under
                // btn_namelist, so the label stays flat on the UI plane.
                Vector3 NgTempF = instantiateObj.transform.localPosition;
                instantiateObj.transform.localPosition = new Vector3(NgTempF.x, NgTempF.y,0);
                instantiateObj.SetActive(true);
                instantiateObj.GetComponentInChildren<UILabel>().text = GetTypeName(item._type);
                // The name is what later lookups parse, so it must match the enum name exactly.
                instantiateObj.transform.name = item._type.ToString();
            }
            else if (GameClient.Instance.m_strLanguage == "en")
            {
                GameObject instantiateObj = GameObject.Instantiate(_pregabLabel_en);
                instantiateObj.transform.SetParent(btn_namelist);
                instantiateObj.transform.localScale = Vector3.one;
                // English labels are placed at a separate "pivot_en" child, so each button needs
                // both pivots for the two languages.
                Vector3 NGTempTrans = item.transform.Find("pivot_en").transform.position;
                Vector3 NGTemp = this._worldCamera.WorldToScreenPoint(NGTempTrans);
                Vector3 NGTemp2 = UICamera.currentCamera.ScreenToWorldPoint(NGTemp);
                instantiateObj.transform.position = new Vector3(NGTemp2.x, NGTemp2.y, 0);
                Vector3 NgTempF = instantiateObj.transform.localPosition;
                instantiateObj.transform.localPosition = new Vector3(NgTempF.x, NgTempF.y, 0);
                instantiateObj.SetActive(true);
                instantiateObj.GetComponentInChildren<UILabel>().text = GetTypeName(item._type);
                instantiateObj.transform.name = item._type.ToString();
            }
            
            item.transform.GetChild(0).localScale = Vector3.one* normalScale;
        }
    }

    /// <summary>
    /// For each label, finds the button with the same parsed type and moves the label to that
    /// button's current projected pivot, using the same two-camera projection as EnterUI.
    /// </summary>
    void UpdadeUI()
    {
        for (int i = 0; i < btn_namelist.childCount; i++)
        {
            Transform _child = btn_namelist.GetChild(i);
            string _childName = _child.name;
            InnerBtnType _childType = (InnerBtnType)Enum.Parse(typeof(InnerBtnType), _childName);
            foreach (var item in btn_parent.GetComponentsInChildren<InnerItem>())
            {
                if (item._type == _childType)
                {
                    // If the language is neither "chs" nor "en", Vector3.zero is projected;
                    // EnterUI creates no labels in that case.
                    Vector3 NGTempTrans = Vector3.zero;
                    if (GameClient.Instance.m_strLanguage == "chs")
                    {
                        NGTempTrans = item.transform.Find("pivot").transform.position;
                    }
                    else if (GameClient.Instance.m_strLanguage == "en")
                    {
                        NGTempTrans = item.transform.Find("pivot_en").transform.position;
                    }
                    Vector3 NGTemp = this._worldCamera.WorldToScreenPoint(NGTempTrans);
                    Vector3 NGTemp2 = UICamera.currentCamera.ScreenToWorldPoint(NGTemp);
                    _child.position = new Vector3(NGTemp2.x, NGTemp2.y, 0);
                }
            }
        }
    }

    /// <summary>
    /// Returns an empty string for Null, for any value without a case, and for any language other
    /// than "chs" or "en".
    /// </summary>
    public string GetTypeName(InnerBtnType _type)
    {
        string typeName = "";
        if (GameClient.Instance.m_strLanguage == "chs")
        {
            switch (_type) 
            {
                case InnerBtnType.Btn_CardRuneUI: typeName = "强化学院"; break;
                case InnerBtnType.Btn_ContractUI: typeName = "契约公会"; break;
                case InnerBtnType.Btn_SellStoryUI: typeName = "卡牌交易所"; break;
                case InnerBtnType.Btn_ArenaUI: typeName = "竞技场"; break;
                case InnerBtnType.Btn_ChopShopUI: typeName = "兽人商店"; break;
                case InnerBtnType.Btn_WorshipUI: typeName = "荣耀排行"; break;
                case InnerBtnType.Btn_RuneStrengUI: typeName = "符文尖塔"; break;
                case InnerBtnType.Btn_LegionUI: typeName = "军团"; break;
                case InnerBtnType.Btn_EquipUI: typeName = "装备锻冶所"; break;
            }
        }
        else if (GameClient.Instance.m_strLanguage == "en")
        {
            switch (_type)
            {
                case InnerBtnType.Btn_CardRuneUI: typeName = "Enchant Card"; break;
                case InnerBtnType.Btn_ContractUI: typeName = "Contract Card"; break;
                case InnerBtnType.Btn_SellStoryUI: typeName = "Card Exchange"; break;
                case InnerBtnType.Btn_ArenaUI: typeName = "Arena"; break;
                case InnerBtnType.Btn_ChopShopUI: typeName = "Chop Shop"; break;
                case InnerBtnType.Btn_WorshipUI: typeName = "Merit"; break;
                case InnerBtnType.Btn_RuneStrengUI: typeName = "Temple"; break;
                case InnerBtnType.Btn_LegionUI: typeName = "Clan"; break;
                case InnerBtnType.Btn_EquipUI: typeName = "Heroines Gears"; break;
            }
        }
        return typeName;
    }

    /// <summary>
    /// Labels are set active by HideLabel(true) before the chosen window opens.
    /// </summary>
    public void OnClickBtn(InnerBtnType _type = InnerBtnType.Null)
    {
        if (_type == InnerBtnType.Null) return;
        HideLabel(true);
        ClickScenes = false;
        switch (_type)
        {
            case InnerBtnType.Btn_CardRuneUI: OnClickCardRune(); break;
            case InnerBtnType.Btn_ContractUI: OnClickContract(); break;
            case InnerBtnType.Btn_SellStoryUI: OnClickSell(); break;
            case InnerBtnType.Btn_ArenaUI: OnClickArenan(); break;
            case InnerBtnType.Btn_ChopShopUI: OnClickChopShopBtn(); break;
            case InnerBtnType.Btn_WorshipUI: OnClickWorship(); break;
            case InnerBtnType.Btn_RuneStrengUI: OnClickRuneStrengthen(); break;
            case InnerBtnType.Btn_LegionUI: OnClickLegionButton(); break;
            case InnerBtnType.Btn_EquipUI: OnGetUserEquips(); break;
        }
        _currentType = InnerBtnType.Null;
    }

    /// <summary>
    /// Each label's active state is set to the argument, so passing true makes labels visible and
    /// false hides them.
    /// </summary>
    public void HideLabel(bool ishide)
    {
        for (int i = 0; i < btn_namelist.childCount; i++)
        {
            Transform _child = btn_namelist.GetChild(i);
            _child.gameObject.SetActive(ishide);
        }
    }

    public void OnBtnEnterClick(InnerBtnType _type = InnerBtnType.Null)
    {
        OnEnterUpBtn(true, _type);
    }

    public void OnBtnClickUp(InnerBtnType _type = InnerBtnType.Null)
    {
        OnEnterUpBtn(false, _type);
    }

    /// <summary>
    /// Rescales only the label whose parsed name equals _type: pressed gives ratio × normalScale,
    /// released gives normalScale.
    /// </summary>
    public void OnEnterUpBtn(bool isEnter, InnerBtnType _type)
    {
        for (int i = 0; i < btn_namelist.childCount; i++)
        {
            Transform _child = btn_namelist.GetChild(i);
            string _childName = _child.name;
            InnerBtnType _childType = (InnerBtnType)Enum.Parse(typeof(InnerBtnType), _childName);
            if (_type == _childType)
            {
                if (isEnter)
                {
                    _child.localScale = Vector3.one * ratio * normalScale;
                }
                else
                {
                    _child.localScale = Vector3.one * normalScale;
                }
            }
        }
    }

    /// <summary>
    /// Level gate: for example a level 6 player gets the "openGrowthByLevel" message and no window,
    /// while level 7 or higher passes.
    /// </summary>
    public void OnClickCardRune()
    {
        if (UserData.Instance.Info.Level < 7)
        {
            GeneralMessageBoxController.Pop("openGrowthByLevel");
            return;
        }
        Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterStrengthCard);
        UISystem.Instance.CreateWindow("GUI/CardAwake/UISelectCardWindow");
    }

    public void OnClickSell()
    {
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/CardExchangeAll");
    }

    /// <summary>
    /// Opens only at level 21 or higher; below that a message is shown and the method returns.
    /// </summary>
    public void OnClickRuneStrengthen()
    {
        if (UserData.Instance.Info.Level < 21) {
            GeneralMessageBoxController.Pop ("openTempleByLevel");
            return;
        }
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/Rune/RuneTowerWindowPrefab", delegate(UIWindow layer)
        {
            return;
        });
    }

    /// <summary>
    /// Opens only at level 11 or higher, so a level 10 player can open the card rune window but not
    /// the arena.
    /// </summary>
    public void OnClickArenan()
    {
        if (UserData.Instance.Info.Level < 11)
        {
            GeneralMessageBoxController.Pop("openArenaByLevel");
            return;
        }
        UISystem.Instance.CreateWindow("GUI/Arena/Arena");
    }

    public void OnClickWorship()
    {
        UISystem.Instance.CreateWindow("GUI/RankList/RankMain");
    }

    public void OnClickLegionButton()
    {
        UISystem.Instance.CreateWindow("GUI/Society/legion/LegionTab");
    }

    public void OnClickChopShopBtn()
    {
        UISystem.Instance.CreateWindow ("GUI/ChopShop/ChopShop");
    }

    public void OnClickContract()
    {
        UISystem.Instance.CreateWindow ("GUI/StrengthenRoom/ContractCard");
    }

    public void OnGetUserEquips()
    {
        // Loading indicator is cleared in OnAckUserEquip on success and on failure.
        UISystem.Instance.StartLoading(gameObject);
        GameServer.Instance.Request("equip.php?do=UserEquip", null, OnAckUserEquip);
    }

    private void OnAckUserEquip(GameServer.Response ret)
    {
        // On failure only the loading indicator is cleared.
        if (ret.Success)
        {
            // The equipment data is stored in UserData before the loading indicator is cleared and
            // the HeroEquip window is created.
            UserData.Instance.Equips = new UserEquips(ret.Body["info"]);
            UISystem.Instance.OnLoadOK(gameObject);
            UISystem.Instance.CreateWindow("GUI/StrengthenRoom/HeroEquip");
        }
        else
        {
            UISystem.Instance.OnLoadOK(gameObject);
        }
    }

    public void OnClickClose()
    {
        UISystem.Instance.Backward(this.gameObject, null);
    }

    /// <summary>
    /// Forwards _currentType to OnClickBtn, which does nothing when that value is Null.
    /// </summary>
    public void onClickScenes()
    {
         ClickScenes = true; 
        OnClickBtn(_currentType);
    }
}
