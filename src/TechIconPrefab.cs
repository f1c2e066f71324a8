/*
 * One tech icon. Init stores the owning interface and index, and loads the tech_ image for that
 * index only when it is 0 to 9. A click calls the owner's SelectTech, which toggles the highlight
 * through Select.
 */
using UnityEngine;

public class TechIconPrefab : MonoBehaviour {
	public int ID
	{
		get
		{
			return m_n32ID;	
		}
	}

	public UITexture m_texTech;
	public GameObject m_objHighlight;
	private GameObject m_objLegionTechnologyInterface;
	private int m_n32ID = -1;
	public void Init(GameObject obj, int index)
	{
		m_objLegionTechnologyInterface = obj;
		m_n32ID = index;
		if(index < 0 || index > 9)
		{
			return;
		}
		ResourceSystem.LoadAsync("Imgs/legion/Techs/tech_"+index.ToString(), delegate(UnityEngine.Object tex) {
			m_texTech.mainTexture = tex as Texture;
		});		
	}

	public void OnClick()
	{	
		m_objLegionTechnologyInterface.GetComponent<LegionTechnologyInterface>().SelectTech(this);
	}

	public void Select(bool sel)
	{
		m_objHighlight.SetActive(sel);
	}
}
