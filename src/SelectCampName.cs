/*
 * Sets up one camp cell from a GraceFromGodInfo, loads its picture asynchronously, and flips it
 * between selected and unselected looks on each click. After every click it broadcasts the camp id
 * and the new state through UISystem. A cell created inactive keeps the disabled look, and the
 * select and unselect calls do nothing for it.
 */
using UnityEngine;

public class SelectCampName : MonoBehaviour
{
	public UILabel m_texName;
	public UITexture m_sprbg;
	public UISprite m_sprdisable;
	public UISprite m_sprselect;
	public UITexture m_campimg;

	public GraceFromGodInfo appdata;

	public bool Select = true;

	public string Type;

	private GameObject m_objInterface;

	public bool isActive;

	//初始化一个cell
	public void SelectCampNameInit(GraceFromGodInfo _data, GameObject obj, string type, bool isActive)
	{
		appdata = _data;
		m_texName.text = appdata.Name;
		Type = type;
		m_objInterface = obj;
		Select = true;
		this.isActive = isActive;
		if(!isActive)
		{
			m_texName.text = "[a6a6a6]"+appdata.Name;
		}
		// An inactive cell shows only the disabled sprite. An active cell starts in the selected
		// look, which matches Select being true.
		m_sprdisable.gameObject.SetActive(!isActive);
		m_sprbg.gameObject.SetActive(isActive);
		m_sprselect.gameObject.SetActive(isActive);
		// Id "0" hides the picture, but the load below still runs and puts its texture on the
		// hidden widget.
		if (appdata.Id == "0")
		{
			m_campimg.gameObject.SetActive(false);
		}
		ResourceSystem.LoadAsync((isActive ? "Imgs/Camp/Activated/" : "Imgs/Camp/NotActive/") + appdata.Id, (asset) =>
			{
				m_campimg.mainTexture = asset as Texture;
			});
	}

	public void OnSelectCamp()
	{
		if(!isActive)
		{
			return;
		}
		m_sprdisable.gameObject.SetActive(false);
		m_sprselect.gameObject.SetActive(true);
		Select = true;
		m_texName.text = "[6ddbff]"+appdata.Name;
	}

	public void UnSelectCamp()
	{
		if(!isActive)
		{
			return;
		}
		m_sprdisable.gameObject.SetActive(true);
		m_sprselect.gameObject.SetActive(false);
		Select = false;
		m_texName.text = "[79bcd2]"+appdata.Name;
		
	}

	//点击
	void OnBtnClick()
	{
		// Index 0 is the camp id; index 1 is "2" when the cell was just unselected and "1" when it
		// was just selected.
		string[] _value = new string[2];
		_value[0] = appdata.Id;
		// Select starts true, so the first click unselects and sends "2". An inactive cell never
		// changes Select, so every click on it sends "2".
		if(Select)
		{
			UnSelectCamp();
			_value[1] = "2";
		}
		else
		{
			OnSelectCamp();
			_value[1] = "1";
		}
		UISystem.Instance.BroadcastMessage("SelectCampNameClick",_value);
	}

}
