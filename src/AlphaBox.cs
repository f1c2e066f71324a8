/*
 * A single-button notice box with an info label and a hint label, both driven by string IDs. The
 * hint defaults to "dialog_sclose", an extra hint object is shown only in console mode, and
 * clicking the box confirms it.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
public class AlphaBox : UIMessageBox
{
    public GameObject hints;
    public GameObject info;
    public GameObject hint_hd;
    
    public void Init(string strInfo_id , string strHints_id = "dialog_sclose")
    {
        info.GetComponent<StringIDLabel>().stringID = strInfo_id;
        hints.GetComponent<StringIDLabel>().stringID = strHints_id;
        if (GameClient.Instance.ConsoleMode)
        {
            hint_hd.SetActive(true);
        }
    }

    public void setFormatInfo(params string[] format)
    {
        info.GetComponent<StringIDLabel>().Format(format);
    }

    /// <summary>
    /// Sets the label's text directly instead of through a string ID, for messages that have none.
    /// </summary>
    public void setInfoText(string text)
    {
        info.GetComponent<StringIDLabel>().text = text;
    }

    public void setHintsID(string id)
    {
        hints.GetComponent<StringIDLabel>().stringID = id;
    }
    
    void OnClick()
    {
        Confirm();
    }
}
