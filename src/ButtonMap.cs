/*
 * Represents one map on the map picker. It starts locked; SetUnLock or UnLock opens it and links
 * it to the MapUI that OnClick asks to load the map. OnSelected lowers and recolors the selected
 * button. UnLock also spawns a highlight effect, which a click or a selection removes.
 */
using UnityEngine;

public class ButtonMap : MonoBehaviour
{
	private string m_strMapID;

	private bool m_bLocked = true;

	public UISprite m_pobjBackground;

	public UISprite m_pobjLock;

	public UILabel m_pobjID;

	public UIButton m_pobjButton;

	public UISprite m_pobjCounterAttack;

	public Color m_colorSelected;

	public Color m_colorUnSelected;

	public float m_fHeightAdjust;

	private bool m_bSelected;

	[HideInInspector]
	public MapUI m_pobjMap;

	private Effect m_pobjButtonEffect;

	public string ID
	{
		get
		{
			return m_strMapID;
		}
		set
		{
			m_strMapID = value;
			m_pobjID.text = value;
		}
	}

	public void SetUnLock(MapUI pMap)
	{
		m_pobjMap = pMap;
		m_bLocked = false;
		m_pobjBackground.spriteName = "button_map";
		m_pobjLock.gameObject.SetActive(value: false);
		// A counter badge also sets the owning MapUI's hasCounter flag, which is only ever set to
		// true here and never cleared.
		if (UserData.UserMapStageManager.GetMap(ID).hasCounter)
		{
			m_pobjCounterAttack.gameObject.SetActive(value: true);
			pMap.hasCounter = true;
		}
		else
		{
			m_pobjCounterAttack.gameObject.SetActive(value: false);
		}
		OnSelected(m_bSelected);
	}

	public void UnLock(MapUI pMap)
	{
		CreateEffect();
		SetUnLock(pMap);
	}

	private void OnClick()
	{
		DestroyEffect();
		if (!m_bLocked && !(m_pobjMap == null))
		{
			m_pobjMap.LoadMap(m_strMapID);
		}
	}

	public void OnSelected(bool selected)
	{
		if (selected)
		{
			DestroyEffect();
			Vector3 localPosition = m_pobjButton.transform.localPosition;
			// The offset is subtracted only when the button was not already selected. With an
			// adjust of 5, a first call moves y from 0 to -5 and repeat calls keep it at -5;
			// deselecting snaps it back to zero.
			localPosition.y -= m_fHeightAdjust * (m_bSelected ? 0 : 1);
			m_pobjButton.transform.localPosition = localPosition;
			m_pobjButton.defaultColor = m_colorSelected;
		}
		else
		{
			m_pobjButton.transform.localPosition = Vector3.zero;
			m_pobjButton.defaultColor = m_colorUnSelected;
		}
		m_bSelected = selected;
		m_pobjButton.UpdateColor(instant: true, includeChildren: true);
	}

	private void CreateEffect()
	{
		if (!(m_pobjButtonEffect != null))
		{
			Effect.Create("fx_ui_buttonactive", delegate(Effect effect)
			{
				m_pobjButtonEffect = effect;
				m_pobjButtonEffect.transform.parent = base.transform;
				m_pobjButtonEffect.transform.localPosition = Vector3.zero;
				m_pobjButtonEffect.transform.localScale = Vector3.one;
			});
		}
	}

	private void DestroyEffect()
	{
		if (!(m_pobjButtonEffect == null))
		{
			Object.Destroy(m_pobjButtonEffect.gameObject);
			m_pobjButtonEffect = null;
		}
	}
}
