/*
 * Sets the type label of one details list entry to a localized string chosen by the type id.
 */
using UnityEngine;
using LitJson;

public class DetailsListItem : MonoBehaviour {
    [SerializeField]public UILabel m_labType;
    [SerializeField]public UILabel m_labName;
    public void Init(string rairtyId,string type, JsonData data, int index)
    {
        // Type ids "1" to "7" each pick one key from the language ID table. Any other id leaves
        // the label's current text in place.
        switch (type)
        {
            case "1": m_labType.text =LanguageSystem.Instance.IDTable.GetUIString("Award_4"); break;
            case "2": m_labType.text = LanguageSystem.Instance.IDTable.GetUIString("Award_5"); break;
            case "3": m_labType.text = LanguageSystem.Instance.IDTable.GetUIString("contract"); break;
            case "4": m_labType.text = LanguageSystem.Instance.IDTable.GetUIString("ui_warehouse_Type_10"); break;
            case "5": m_labType.text = LanguageSystem.Instance.IDTable.GetUIString("Pray_DecomposeSetting_StrengthenMaterial"); break;
            case "6": m_labType.text = LanguageSystem.Instance.IDTable.GetUIString("Pray_DecomposeSetting_BindingMaterial"); break;
            case "7": m_labType.text = LanguageSystem.Instance.IDTable.GetUIString("chip"); break;
            default:
                break;
        }
    }

}
