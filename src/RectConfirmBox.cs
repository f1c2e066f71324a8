/*
 * A confirmation box with an info label and a button-hint label, both set from string IDs. Show
 * creates it and, when format parameters are given, formats the info text after Init. CloseSelf
 * calls the inherited Confirm.
 */
using UnityEngine;

public class RectConfirmBox : UIMessageBox
{
    public GameObject hints;
    public GameObject info;
    
    public static void Show (string infoStringID, string hintStringId = "agree", params string[] infoStringParam)
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/RectConfirmBoxPrefab",(box)=>{
            (box as RectConfirmBox).Init(infoStringID,hintStringId);
            // When no extra arguments are passed, params supplies an empty array, so a Length of 0
            // skips formatting.
            if(infoStringParam.Length>0)
                (box as RectConfirmBox).setFormatInfo(infoStringParam);
        });
    }

    public void Init(string infoStringID, string hintStringId)
    {
        info.GetComponent<StringIDLabel>().stringID = infoStringID;
        hints.GetComponent<StringIDLabel>().stringID = hintStringId;
    }

    public void setFormatInfo(string[] format)
    {
        info.GetComponent<StringIDLabel>().Format(format);
    }
    
    public void setInfoText(string text)
    {
        info.GetComponent<StringIDLabel>().text = text;
    }

    public void setHintsID(string id)
    {
        hints.GetComponent<StringIDLabel>().stringID = id;
    }
    
    void CloseSelf()
    {
        Confirm();
    }
}
