/*
 * Shows a set of runes, given as an underscore-separated id string, in a CardLoop grid. Clicking a
 * rune opens its details using the season of the open UIArenakingEnterGame window.
 */
using Newtonsoft.Json;
using UnityEngine;
using System;
using LitJson;
using DG.Tweening;

public class ArenakingRunes : UIWindow
{
    public CardLoop m_parentGrid;

    public GameObject m_objRuneElement;
    //功能函数

    protected override void OnLoad(UISystem.Navigation op)
    {

    }

    public void Init(string ids)
    {
        // The grid is reset before the empty check, so an empty id string also goes through this
        // reset.
        m_parentGrid.onFinished = null;
        m_parentGrid.Init(null, null);

        if (string.IsNullOrEmpty(ids))
        {
            return;
        }

        // "12_34_56" adds three elements; consecutive underscores produce empty ids, which are
        // still passed on.
        string[] rarray = ids.Split('_');
        for (int i = 0; i < rarray.Length; ++i)
        {
            m_parentGrid.addCardElement(rarray[i], 4, false, true);
        }
        m_parentGrid.Recenter(false);

    }

    void OnClickCard(Transform tsform)
    {
        UIRuneElement element = tsform.GetComponent<UIRuneElement>();

        CardRuneDetailsWindow.Options opt = new CardRuneDetailsWindow.Options()
        {
            seasonSpecific = UISystem.Instance.FindWindow<UIArenakingEnterGame>().Season,
            spellDescSpecialMode = true,
        };

        CardRuneDetailsWindow.ShowUserRune(element.runeId, opt);

    }

    void OnGUICancel()
    {
        UISystem.Instance.Backward(gameObject, null);
    }
}
