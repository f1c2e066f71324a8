/*
 * Clicking opens the store window, then calls OnClickKapai once it is created.
 */
using UnityEngine;

public class ButtonStore : MonoBehaviour
{
    void OnClick()
    {
        UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", (layer) =>
        {
            layer.GetComponent<UIStoreNew>().OnClickKapai();
        });
    }
}
