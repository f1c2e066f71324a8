/*
 * Turns a form input field on or off, showing a gray cover and graying both labels while it is
 * disabled.
 */
using UnityEngine;

public class PlayerFormInputController : MonoBehaviour
{
    public UISprite spriteGrayCover;
    public UILabel labelInput;
    public UILabel labelTitle;

    public bool Enabled { get; protected set; }

    public void Set(bool enabled)
    {
        Enabled = enabled;
        // Uses the first UIInput found on this object or its children.
        GetComponentInChildren<UIInput>().enabled = Enabled;
        spriteGrayCover.gameObject.SetActive(!Enabled);
        labelInput.color = labelTitle.color = Enabled ? Color.white : Color.gray;
    }
}
