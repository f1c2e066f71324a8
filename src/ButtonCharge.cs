/*
 * A click sends a player with a bound ID card or phone to the store's OnClickJinnzhuan view. It
 * reuses the store if that is already the top window. Any other player gets a binding-choice
 * message box.
 */
using UnityEngine;

public class ButtonCharge : MonoBehaviour
{
    void OnClick()
    {
        if (UserPassportData.isIDCardBound || UserPassportData.isPhoneBound)
        {
            if (UISystem.Instance.TopWindow.name == "UIStoreNew") {
                UISystem.Instance.TopWindow.GetComponent<UIStoreNew>().OnClickJinnzhuan();
            }
            else
            {
                UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", (layer) =>
                {
                    layer.GetComponent<UIStoreNew>().OnClickJinnzhuan();
                });
            }
        }
        else
        {
            UISystem.Instance.CreateMessageBox("GUI/Store/ChooseBindingTypeMessagebox", box =>
            {
            });
        }
        // Runs after either branch and passes this button's own game object to DestroyMessageBox.
        UISystem.Instance.DestroyMessageBox(gameObject);
    }
}
