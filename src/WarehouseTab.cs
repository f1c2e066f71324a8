/*
 * A tab that shows a localized label for its numeric id, forwards clicks to the WarehouseInterface
 * on its stored object, and toggles its highlight on select.
 */
using UnityEngine;

public class WarehouseTab : MonoBehaviour
{
	public UILabel m_labName;

	public GameObject m_objHighlight;

	private GameObject m_objInterface;

	public int ID { get; protected set; }

	public void Init(int id, GameObject obj)
	{
		ID = id;
		m_objInterface = obj;
		m_labName.text = LanguageSystem.Instance.IDTable.GetUIString("ui_warehouse_Type_" + id);
	}

	public void OnClickTab()
	{
		m_objInterface.GetComponent<WarehouseInterface>().OnSelectTab(this);
	}

	public void OnSelectTab(bool select)
	{
		m_objHighlight.SetActive(select);
	}
}
