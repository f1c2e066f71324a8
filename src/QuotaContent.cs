/*
 * Shows one consumption-quota activity. setData writes the date-range label, clears the grid and
 * creates a single ConsumePrefable. It initialises that item with the entry's "Amount", the entry
 * itself and the Cosumptive_Quota type.
 */
using UnityEngine;
using LitJson;

public class QuotaContent : MonoBehaviour
{
    public UILabel ActiveTime;

	public GameObject ConsumePrefable;
	public UIGrid m_grid;
	
	private JsonData data;
	
	public void setData(JsonData _data)
	{
		data=_data;
        ActiveTime.text = _data["StartDate"].ToString() + "-" + _data["OverDate"].ToString();
		showGrid(data);
	}
	private void clearGrid()
	{
		if(m_grid.transform.childCount==0)
			return;
		for (int i = 0; i < m_grid.transform.childCount; i++) {
			
			Destroy(m_grid.transform.GetChild(i).gameObject);
		}
		m_grid.transform.DetachChildren ();
		m_grid.Reposition ();
	}
	
	private void showGrid(JsonData _data)
	{
		clearGrid ();
		// "Amount" is read from the stored field, which setData assigns from the same object
		// before calling showGrid.
		CreateConsumePrefab (int.Parse (data ["Amount"].ToString ()),_data);
		m_grid.Reposition ();
	}
	/// <summary>
	/// 创建活动层
	/// </summary>
	private void CreateConsumePrefab(int count,JsonData data)
	{
		GameObject go = Instantiate<GameObject> (this.ConsumePrefable);
		go.transform.parent = m_grid.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.GetComponent<ConsumePrefable> ().initConsume (count, data,AwardContent.ActivityType.Cosumptive_Quota);
	
	}
	
}
