/*
 * On click, opens the chat with z and Mode, then sends CloseCampaign to the root window, which may
 * have no receiver.
 */
using UnityEngine;

public class ChatHints : MonoBehaviour
{
    public string Mode = "";
    public float z = -100f;
    void OnClick()
    {
        ChatUI.Instance.Open(z, Mode);

        UISystem.Instance.RootWindow.SendMessage("CloseCampaign", SendMessageOptions.DontRequireReceiver);
    }
}
