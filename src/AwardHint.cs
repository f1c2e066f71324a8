/*
 * Opens the award window when this object is clicked.
 */
using UnityEngine;

public class AwardHint : MonoBehaviour
{
    private void OnClick()
    {
        UISystem.Instance.CreateWindow("GUI/MainInterface/Award/AwardInterface");
    }
}
