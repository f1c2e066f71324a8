/*
 * Message box showing a text label that confirms when closed.
 */
using LitJson;

public class PalaceMsgBox : UIMessageBox
{
    public UILabel mLabInfo;
    public void Init(string info)
    {
        mLabInfo.text = info;
    }

    public void OnClose()
    {
        Confirm();
    }
}
