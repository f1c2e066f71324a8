/// <summary>
/// A message box that destroys itself and reports the clicked button to its callback as 0, 1 or 2;
/// the search button then also passes the input text to the parent's Search.
/// </summary>
public class Search : UIMessageBox
{
	private legionRecordInterface m_parent;

	public UIInput m_input;

	public void Init(legionRecordInterface script)
	{
		m_parent = script;
	}

	private void OnCancelButton()
	{
		UISystem.Instance.DestroyMessageBox(base.gameObject, null);
		if (m_pfunCallback != null)
		{
			m_pfunCallback(0);
		}
	}

	private void OnClickMy()
	{
		UISystem.Instance.DestroyMessageBox(base.gameObject, null);
		if (m_pfunCallback != null)
		{
			m_pfunCallback(1);
		}
	}

	private void OnClickSearch()
	{
		UISystem.Instance.DestroyMessageBox(base.gameObject, null);
		if (m_pfunCallback != null)
		{
			m_pfunCallback(2);
		}
		m_parent.Search(m_input.text);
	}
}
