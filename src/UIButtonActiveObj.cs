/*
 * Shows m_objHighlight while the button is held down and hides it on release, driven by NGUI's
 * OnPress message.
 */
using UnityEngine;

public class UIButtonActiveObj : MonoBehaviour
{
    public GameObject m_objHighlight;
    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            m_objHighlight.SetActive(true);
        }
        else
        {
            m_objHighlight.SetActive(false);
        }
    }
}
