/*
 * A toggleable shop cell for one holy item, built from its id through the data singleton and
 * showing a price. Init spawns the keyword labels and applies the starting selection. Each click
 * flips the flag, redraws the cell and reports the id and the new state to the handler, which the
 * shop uses to keep its selected list and cost in step.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShengwuItem2 : MonoBehaviour
{
    public UIGrid mGird;
    public UISprite mBottom;
    public GameObject mSelectIcon;
    public UITexture mHeadIcon;
    public UILabel mLabName;
    public UILabel mLabPrice;
    public GameObject mkeywordPre;

    private System.Action<string, bool> ClickedHandle;
    private string ID;
    private bool IsSel;
    private List<Keyword2> keywords;

    /// <summary>
    /// An empty id returns after storing the handler and flag, leaving the name, price and keyword
    /// labels unset.
    /// </summary>
    public void Init(string id, int price, bool issel, System.Action<string, bool> clickedhandle)
    {
        ID = id;
        ClickedHandle = clickedhandle;
        IsSel = issel;
        if (string.IsNullOrEmpty(ID)) return;
        HolyModel model = Singleton<EndlessPalaceData>.Instance.GetHolyModelData(ID);
        mLabName.text = model.Name;
        mLabPrice.text = price.ToString();
        Common.LoadPropImg(model.PropId, mHeadIcon);
        keywords = new List<Keyword2>();
        for (int i = 0; model.KeyWords != null && i < model.KeyWords.Count; i++)
        {
            Keyword2 keyitem = Instantiate(mkeywordPre, mGird.transform).GetComponent<Keyword2>();
            keyitem.Init(model.KeyWords[i]);
            keyitem.SetBottomStatus(0);
            keywords.Add(keyitem);
        }
        mGird.Reposition();
        SetStatus();
    }
    /// <summary>
    /// Both branches set the bottom sprite, the marker and keyword alpha (1 or 0.75), so calling
    /// this again after a flip fully redraws the cell.
    /// </summary>
    private void SetStatus()
    {
        if (IsSel)
        {
            mBottom.spriteName = "xuanzhong_di";
            mSelectIcon.gameObject.SetActive(true);
            for (int i = 0; i < keywords.Count; i++)
            {
                keywords[i].SetLabAlpha(1);
            }
        }
        else
        {
            mBottom.spriteName = "kuang_dicengkuang";
            mSelectIcon.gameObject.SetActive(false);
            for (int i = 0; i < keywords.Count; i++)
            {
                keywords[i].SetLabAlpha(0.75f);
            }
        }
    }
    public void OnClickedSelf()
    {
        IsSel = !IsSel;
        SetStatus();
        ClickedHandle?.Invoke(ID, IsSel);
    }
}
