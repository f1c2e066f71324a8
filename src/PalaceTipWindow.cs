/*
 * Two-button prompt. Init fills in the texts and stores a callback, which receives 0 for the left
 * button or 1 for the right one before Confirm runs.
 */
using System;
using UnityEngine;

public class PalaceTipWindow : UIMessageBox
{
    public UILabel mLabTitle;

    public UILabel mLabInfo;

    public UILabel mLabLeftbtn;

    public UILabel mLabRightbtn;

    public GameObject mLine;

    public Action<int> callBack;

    /// <summary>
    /// A null or empty title hides both the title label and the line under it.
    /// </summary>
    public void Init(string title, string info, string leftbtn, string rightbtn, Action<int> callback = null)
    {
        bool hasTitle = !string.IsNullOrEmpty(title);
        mLine.gameObject.SetActive(hasTitle);
        mLabTitle.gameObject.SetActive(hasTitle);
        mLabTitle.text = title;
        mLabInfo.text = info;
        mLabLeftbtn.text = leftbtn;
        mLabRightbtn.text = rightbtn;
        callBack = callback;
    }

    public void OnClickedLeftButton()
    {
        if (callBack != null)
        {
            callBack(0);
        }
        Confirm();
    }

    public void OnClickedRightButton()
    {
        if (callBack != null)
        {
            callBack(1);
        }
        Confirm();
    }
}
