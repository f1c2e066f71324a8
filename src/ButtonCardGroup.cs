/*
 * Clicking opens the card group window through UISystem.
 */
using UnityEngine;

public class ButtonCardGroup : MonoBehaviour {
    void OnClick()
    {
        UISystem.Instance.CreateWindow("GUI/CardGroup/CardGroup");
    }
}
