/*
 * Opens a details popup for a clicked HTML link. Any open CardRuneDetailsBox is cancelled first,
 * and the new box is initialized with the link text once it has been created.
 */
using UnityEngine;

public class HTMLLinkNotifier : MonoBehaviour
{

    void onLinkClicked(GameObject sender)
    {
        CardRuneDetailsBox popup = UISystem.Instance.FindMessageBox<CardRuneDetailsBox>();
        if (popup != null)
        {
            popup.Cancel();
        }

        NGUILinkText textComponent = sender.GetComponent<NGUILinkText>();

        string prefabName = "GUI/CommonWindows/CardRuneInfo/CardRuneDetailsKeywordBoxPrefab";
        // Links starting with "card" use the card prefab; skill and keyword links use the keyword
        // prefab.
        if (textComponent.linkText.StartsWith("card"))
        {
            prefabName = "GUI/CommonWindows/CardRuneInfo/CardRuneDetailsCardBoxPrefab";
        }

        UISystem.Instance.CreateMessageBox(prefabName,
            UILayer.ZOrder.Layer_Dialogue,
            delegate (UIMessageBox layer)
            {
                popup = layer as CardRuneDetailsBox;
                popup.Init(textComponent.linkText);
            }
        );
    }

}
