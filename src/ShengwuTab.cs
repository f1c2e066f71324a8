/*
 * Tab for one relic round. Init keeps the round ID and formats it into the tab label. A click
 * forwards to the Menu_Halidom on the object given to Init, which calls back OnSelectTab to turn
 * the highlight on or off.
 */
using UnityEngine;
public class ShengwuTab : MonoBehaviour
{

	public GameObject mSelect;
	public UILabel mName ;

	public int ID { get; protected set; }
	private GameObject m_objInterface;
	public void Init(int id, GameObject obj)
	{
		ID = id;
		m_objInterface = obj;
		mName.text = string.Format(LanguageSystem.Instance.IDTable.GetUIString("ui_warehouse_Round"), id);
	}

	public void OnClickTab()
	{
		m_objInterface.GetComponent<Menu_Halidom>().OnSelectTab(this);
	}

	public void OnSelectTab(bool select)
	{
		mSelect.SetActive(select);
	}
}
