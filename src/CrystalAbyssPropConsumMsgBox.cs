/*
 * A prop-cost confirmation box. Init sets the text and loads the same prop icon into both icon
 * slots. The left button reports 1 and the right button reports 2 to the optional callback, and
 * both close the box. The image id "00" hides the second icon.
 */
using UnityEngine;
using System;

//消耗道具面板
public class CrystalAbyssPropConsumMsgBox : UIMessageBox
{
    public UILabel m_labContent;
    public UITexture m_texPropIcon1;
    public UITexture m_texPropIcon2;

    private Action<int> Callback = null;   //外部回调

    public void Init(string _content, string _imgId, Action<int> _callback = null)
    {
        m_labContent.text = _content;
        if (_imgId == "00")
        {
            m_texPropIcon2.gameObject.SetActive(false);
        }
        // Both icons get the same texture once the asynchronous load finishes.
        ResourceSystem.LoadAsync("Imgs/props/ICON" + _imgId, (asset) =>
        {
            m_texPropIcon1.mainTexture = asset as Texture;
            m_texPropIcon2.mainTexture = asset as Texture;
        });

        Callback = _callback;
    }

    private void OnClickLeft()
    {
        if (Callback != null)
        {
            Callback(1);
        }
        Cancel();
    }

    private void OnClickRight()
    {
        if (Callback != null)
        {
            Callback(2);
        }
        Cancel();
    }
}
