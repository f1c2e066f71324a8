/*
 * Shows a battle result dialog that the caller fills after creating it. One of the Init methods
 * picks which of six award groups is visible, sets the win or lose mark, and passes !win to
 * Common.setGrayColor for the effect image. The setters then write rewards, points and hints into
 * labels. SetHint, SetHintPve, SetCondition and SetHornor all write the same hint label, so the
 * last one called decides what it shows. The buttons either confirm the box, switch to a fail-tips
 * page, or close the battle ground window and open another window chosen by its UIid.
 */
using UnityEngine;
using LitJson;

public class BattleResultBox : UIMessageBox
{
    public GameObject m_pobjWinMark;
    public GameObject m_pobjLoseMark;

    public UILabel m_pobjLabelCoins;
    public UILabel m_pobjLabelCoins2;
    public UILabel m_pobjLabelExp2;
    public UILabel m_pobjLabelExp;

    public UILabel m_pobjLabelCoin3;
    public UILabel m_pobjLabelExp3;
    public UILabel m_pobjLabelCoin4;
    public UILabel m_pobjLabelExp4;

    public UILabel m_pobjAnger;
    public UILabel m_pobjSlzz;
    public UILabel m_pobjRyzz;

    public UILabel m_pobjMaterial;
    public UILabel m_pobjMaterial_X;

	public UILabel m_pobjPoint_X;

    /// <summary>
    /// Shared by every hint-style setter below, which either give it a string id with format
    /// arguments or clear the id and set text directly.
    /// </summary>
    public StringIDLabel m_pobjLabelHint;
    public StringIDLabel m_pobjThiefScore;

    public GameObject m_objAwards2;
    public GameObject m_objAwards1;
    public GameObject m_objAwards3;
    public GameObject m_objAwards4;
    public GameObject m_objAwards5;
    public GameObject m_objAwards6;
    public GameObject m_objt;
    public UILabel m_labelTimeTxt; 

    public UILabel m_labelPoints;
    public UILabel m_labelBP;

    public UITexture SlzzIcon;
    public UITexture RyzzIcon;
    public UITexture m_textureMaterialIcon;
    public UITexture m_textureSlzsIcon;
    public UILabel m_pobjSlzs_X;
    public UILabel m_pobjSlzs;

    public GameObject effectImage;
    public GameObject finishedIcon;
    public GameObject m_pobjFailTips;
    public UITexture texturetips;
    public UILabel bannertips;

    /// <summary>
    /// When true, the sure button shows the fail-tips page in place of the result panel and frame,
    /// and does not confirm.
    /// </summary>
    public bool hasFailTips = false;
    public GameObject m_pobjPanel;
    public GameObject m_pobjFrame;

    /// <summary>
    /// Shows either the Slzz icon and label or the Ryzz pair. Ryzz shows only when
    /// MainInterface.Instace exists and isOldDevil is false. A missing MainInterface falls through
    /// to Slzz.
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op)
    {
        if (MainInterface.Instace != null && !MainInterface.Instace.isOldDevil)
        {
            SlzzIcon.gameObject.SetActive(false);
            RyzzIcon.gameObject.SetActive(true);

            m_pobjSlzz.gameObject.SetActive(false);
            m_pobjRyzz.gameObject.SetActive(true);
        }
        else
        {
            SlzzIcon.gameObject.SetActive(true);
            RyzzIcon.gameObject.SetActive(false);

            m_pobjSlzz.gameObject.SetActive(true);
            m_pobjRyzz.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each of Init through Init6 makes exactly one award group active. Init shows group 1, and
    /// InitN shows group N for N from 2 to 6. With win false the lose mark shows and setGrayColor
    /// receives true.
    /// </summary>
    public void Init(bool win)
    {
        m_objAwards1.SetActive(true);
        m_objAwards2.SetActive(false);
        m_objAwards3.SetActive(false);
        m_objAwards4.SetActive(false);
        m_objAwards5.SetActive(false);
        m_objAwards6.SetActive(false);
    
        m_pobjWinMark.SetActive(win);
        m_pobjLoseMark.SetActive(!win);

        Common.setGrayColor(effectImage, !win);
    }

    public void Init2(bool win)
    {
        m_objAwards1.SetActive(false);
        m_objAwards2.SetActive(true);
        m_objAwards3.SetActive(false);
        m_objAwards4.SetActive(false);
        m_objAwards5.SetActive(false);
        m_objAwards6.SetActive(false);

        m_pobjWinMark.SetActive(win);
        m_pobjLoseMark.SetActive(!win);

        Common.setGrayColor(effectImage, !win);
    }

    public void Init3(bool win)
    {
        m_objAwards1.SetActive(false);
        m_objAwards2.SetActive(false);
        m_objAwards3.SetActive(true);
        m_objAwards4.SetActive(false);
        m_objAwards5.SetActive(false);
        m_objAwards6.SetActive(false);

        m_pobjWinMark.SetActive(win);
        m_pobjLoseMark.SetActive(!win);

        Common.setGrayColor(effectImage, !win);
    }

    public void Init4(bool win)
    {
        m_objAwards1.SetActive(false);
        m_objAwards2.SetActive(false);
        m_objAwards3.SetActive(false);
        m_objAwards4.SetActive(true);
        m_objAwards5.SetActive(false);
        m_objAwards6.SetActive(false);

        m_pobjWinMark.SetActive(win);
        m_pobjLoseMark.SetActive(!win);

        Common.setGrayColor(effectImage, !win);
    }

    public void Init5(bool win)
    {
        m_objAwards1.SetActive(false);
        m_objAwards2.SetActive(false);
        m_objAwards3.SetActive(false);
        m_objAwards4.SetActive(false);
        m_objAwards5.SetActive(true);
        m_objAwards6.SetActive(false);

        m_pobjWinMark.SetActive(win);
        m_pobjLoseMark.SetActive(!win);

        Common.setGrayColor(effectImage, !win);
    }
    public void Init6(bool win)
    {
        m_objAwards1.SetActive(false);
        m_objAwards2.SetActive(false);
        m_objAwards3.SetActive(false);
        m_objAwards4.SetActive(false);
        m_objAwards5.SetActive(false);
        m_objAwards6.SetActive(true);

        m_pobjWinMark.SetActive(win);
        m_pobjLoseMark.SetActive(!win);

        Common.setGrayColor(effectImage, !win);
    }


    /// <summary>
    /// The text is shown as given, with no formatting.
    /// </summary>
    public void SetPveBP(string bp) 
    {
        m_labelBP.text = bp;
    }

    /// <summary>
    /// All four coin labels get the same text, whichever award group is active.
    /// </summary>
    public void SetCoins(int n32Coins)
    {
        m_pobjLabelCoins.text = n32Coins.ToString();
        m_pobjLabelCoins2.text = n32Coins.ToString();
        m_pobjLabelCoin3.text = n32Coins.ToString();
        m_pobjLabelCoin4.text = n32Coins.ToString();
    }

    public void SetPoint(string point)
    { 
        this.m_pobjPoint_X.text= point;
    }

    /// <summary>
    /// As with SetCoins, all four experience labels get the same text.
    /// </summary>
    public void SetExp(int n32Exp)
    {
        m_pobjLabelExp.text = n32Exp.ToString();
        m_pobjLabelExp2.text = n32Exp.ToString();
        m_pobjLabelExp3.text = n32Exp.ToString();
        m_pobjLabelExp4.text = n32Exp.ToString();
    }

    /// <summary>
    /// Range(1, 40) on ints excludes 40, so a hint id of "0" becomes a random id from 1 to 39. The
    /// text joins two UI strings: id "7" shows the "hint" string, a space, then the "hint7" string.
    /// </summary>
    public void SetHint(string hintID)
    {
        if (hintID == "0")
        {
            hintID = UnityEngine.Random.Range(1, 40).ToString();
        }
        m_pobjLabelHint.stringID = "";
        m_pobjLabelHint.text = LanguageSystem.Instance.IDTable.GetUIString("hint") + " " + LanguageSystem.Instance.IDTable.GetUIString("hint" + hintID);
    }

    /// <summary>
    /// The random replacement of "0" also happens in the PVE branch. There the id is passed as the
    /// format argument of the "stageUnFinished" string, not used to build a "hint" key.
    /// </summary>
    public void SetHintPve(string hintID, bool isPve = false)
    {
        Debug.Log("hintID = " + hintID);
        if (hintID == "0")
        {
            hintID = UnityEngine.Random.Range(1, 40).ToString();
        }
        m_pobjLabelHint.stringID = "";
        
        if (!isPve)
            m_pobjLabelHint.text = LanguageSystem.Instance.IDTable.GetUIString("hint") + " " + LanguageSystem.Instance.IDTable.GetUIString("hint" + hintID);
        else
        {
            m_pobjLabelHint.stringID = "stageUnFinished";
            m_pobjLabelHint.Format(new string[] { hintID });
        }
    }

    /// <summary>
    /// The condition text fills the "stageFinished" or "stageUnFinished" string. finishedIcon is
    /// hidden in both cases.
    /// </summary>
    public void SetCondition(string condition, bool finished)
    {
        if (finished)
        {
            m_pobjLabelHint.stringID = "stageFinished";
        }
        else
        {
            m_pobjLabelHint.stringID = "stageUnFinished";
        }
        finishedIcon.SetActive(false);
        m_pobjLabelHint.Format(new string[] { condition });
    }

    /// <summary>
    /// The stringID is cleared before literal text is set. For example, 25 shows the "honor" UI
    /// string followed by ": +25".
    /// </summary>
    public void SetHornor(int hornor)
    {
        m_pobjLabelHint.stringID = null;
        m_pobjLabelHint.text = LanguageSystem.Instance.IDTable.GetUIString("honor") + ": +" + hornor.ToString();
    }

    /// <summary>
    /// The hint label's id is cleared but its text is left as it was. The score goes to the
    /// separate thief label, which is activated here. The bracketed hex codes are NGUI colour tags,
    /// and they colour the title, the X and the number.
    /// </summary>
    public void SetThiefScore(int hornor)
    {
        m_pobjLabelHint.stringID = null;
        m_pobjThiefScore.gameObject.SetActive(true);
        m_pobjThiefScore.text = "[FFCD00]" + LanguageSystem.Instance.IDTable.GetUIString("ThiefScore") + "[FFFFFF]X [E7E47C]" + hornor.ToString();
    }

    /// <summary>
    /// Hides the fail-tips page and then closes the box through Confirm.
    /// </summary>
    public void OnNexyTimeButton()
    {
        m_pobjFailTips.gameObject.SetActive(false);
        Confirm();
    }

    /// <summary>
    /// Routes by BattleGroundWindow's UIid. Ids "1" to "5" each close that window, confirm this box
    /// and open another window, and for three of them a store tab is selected once the store layer
    /// exists. Any other id does nothing.
    /// </summary>
    public void OnToTryButton()
    {
        Debug.LogWarning("UIid" + BattleGroundWindow.Instace.UIid);

        var id = BattleGroundWindow.Instace.UIid;
        switch (id)
        {
            case "1":
                BattleGroundWindow.Instace.OnClose();
                Confirm();
                UISystem.Instance.CreateWindow("GUI/CardAwake/UISelectCardWindow");
                break;
            case "2":
                BattleGroundWindow.Instace.OnClose();
                Confirm();
                // The store tab is chosen inside the creation callback, because the UIStoreNew
                // component is reachable only after the layer exists.
                UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", (layer) =>
                {
                    var store = layer.GetComponent<UIStoreNew>();
                    store.OnClickKapai();
                });
                break;
            case "3":
                BattleGroundWindow.Instace.OnClose();
                Confirm();
                UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", (layer) =>
                {
                    var store = layer.GetComponent<UIStoreNew>();
                    store.OnClickMibao();
                });
                break;
            case "4":
                BattleGroundWindow.Instace.OnClose();
                Confirm();
                UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", (layer) =>
                {
                    var store = layer.GetComponent<UIStoreNew>();
                    store.OnClickHeishi();
                });
                break;
            case "5":
                BattleGroundWindow.Instace.OnClose();
                Confirm();
                // The card group window opens with its tips object made active.
                UISystem.Instance.CreateWindow("GUI/CardGroup/CardGroup", (layer) =>
                {
                    var cardg = layer.GetComponent<UICardGroup>();
                    cardg.m_pobj_Tips.SetActive(true);
                });
                break;

        }
    }

    /// <summary>
    /// Hiding the panel and frame leaves only the fail-tips page. Its buttons, OnNexyTimeButton and
    /// OnToTryButton, then close the box.
    /// </summary>
    private void OnSureButton()
    {
        if (hasFailTips)
        {
            m_pobjFailTips.SetActive(true);
            m_pobjPanel.SetActive(false);
            m_pobjFrame.SetActive(false);
        }
        else
        {
            Confirm();
        }
    }

    public void SetPoints(string points)
    {
        m_labelPoints.text = points;
    }

    /// <summary>
    /// Reveals the time block and shows t seconds through Common.SecondToStrTime with the
    /// "HH:mm:ss" pattern.
    /// </summary>
    public void SetT(int t)
    {
        m_objt.SetActive(true);
        m_labelTimeTxt.text = Common.SecondToStrTime(t, "HH:mm:ss");
    }

    public void SetAnger(string anger)
    {
        m_pobjAnger.text = anger;
    }
    public void SetSlzz(string num)
    {
        m_pobjSlzz.text = num;
    }
    public void SetRyzz(string num)
    {
        m_pobjRyzz.text = num;
    }

    /// <summary>
    /// The texture loads asynchronously from "Imgs/props/ICON" plus the id. The icon is activated
    /// in the callback, so it shows even if SetMaterial(false) ran before the load finished.
    /// </summary>
    public void SetMaterialIcon(string id)
    {
        ResourceSystem.LoadAsync("Imgs/props/ICON" + id, (texture) =>
        {
            m_textureMaterialIcon.mainTexture = texture as Texture;
            m_textureMaterialIcon.gameObject.SetActive(true);
        });
    }

    public void SetMaterialNum(string num)
    {
        m_pobjMaterial.text = num;
    }

    /// <summary>
    /// Shows or hides the material icon, count and "X" label together.
    /// </summary>
    public void SetMaterial(bool bl)
    {
        m_textureMaterialIcon.gameObject.SetActive(bl);
        m_pobjMaterial.gameObject.SetActive(bl);
        m_pobjMaterial_X.gameObject.SetActive(bl);
    }

    public void SetSlzsNum(string num)
    {
        m_pobjSlzs.text = num;
    }

    /// <summary>
    /// Shows or hides the Slzs icon, count and "X" label together.
    /// </summary>
    public void SetSlzs(bool bl)
    {
        m_textureSlzsIcon.gameObject.SetActive(bl);
        m_pobjSlzs.gameObject.SetActive(bl);
        m_pobjSlzs_X.gameObject.SetActive(bl);
    }
}
