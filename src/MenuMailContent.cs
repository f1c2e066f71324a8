/*
 * Opens a clicked NGUILinkText's link in a browser through WebPlugin, and ignores empty or null
 * link text.
 */
using UnityEngine;

/// <summary>
/// UI响应。
/// </summary>
public class MenuMailContent : MonoBehaviour
{
    private void onLinkClicked(GameObject sender)
    {
        NGUILinkText nGUILinkText = sender.GetComponent<NGUILinkText>();
        if (string.IsNullOrEmpty(nGUILinkText.linkText))
        {
            return;
        }
		WebPlugin.OpenWebBrowser (nGUILinkText.linkText);
    }
}
