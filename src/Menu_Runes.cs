/*
 * Rune album page. The first Show requests the user's owned rune IDs. On success, one element is
 * made for each catalog rune with property 1..4 and sorted into four per-property lists, and then
 * the owned runes' elements are switched on by looking them up by name. The property filter
 * toggles which lists are active. OnBackButton destroys every element and clears the init flag so
 * the next Show builds the page again.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class Menu_Runes : MonoBehaviour
{
	public AlbumInterface m_albumInterface;

	private List<GameObject> m_objWater = new List<GameObject>();
	private List<GameObject> m_objHot = new List<GameObject>();
	private List<GameObject> m_objWind = new List<GameObject>();
	private List<GameObject> m_objGround = new List<GameObject>();

	/// <summary>
	/// Index i holds property i + 1: ground, water, wind, hot. The picker ids 1..4 use the same
	/// order.
	/// </summary>
	private List<GameObject>[] m_objRunes = new List<GameObject>[4];

	public GameObject m_objElementPrefab;
	public UIGrid m_objGrids;

	public UILabel m_labelCount;
	private string[] m_strRecordRaceClass = new string[6];
	private string[] m_strRecordStarClass = new string[6];

	private bool m_bInited = false;
	private int m_SelectRaceID;
	private int m_SelectStarID;

	public StringIDLabel m_racelabel;
	public StringIDLabel m_starlabel;

	public void Show(bool show)
	{
		gameObject.SetActive(show);
		m_labelCount.gameObject.SetActive(show);

		// m_bInited is set only on a successful reply and cleared in OnBackButton, so each Show
		// after leaving the page rebuilds it.
		if (show && !m_bInited)
		{
			LoadRunesData();
		}
	}

	private void LoadRunesData()
	{
		// The lists must be in place before the reply arrives, because OnAckGetUserRuneIds fills
		// them.
		m_objRunes[0] = m_objGround;
		m_objRunes[1] = m_objWater;
		m_objRunes[2] = m_objWind;
		m_objRunes[3] = m_objHot;

		UISystem.Instance.StartLoading(m_albumInterface.gameObject);

		GameServer.Instance.Request("rune.php?do=GetUserRuneIds", null, OnAckGetUserRuneIds);
	}

	void OnAckGetUserRuneIds(GameServer.Response res)
	{
		if (!res.Success)
		{
			UISystem.Instance.OnWindowLoadFailedAndBackward(m_albumInterface);
			return;
		}
		UISystem.Instance.OnLoadOK(m_albumInterface.gameObject);

		m_bInited = true;
		RuneData[] result = Singleton<RuneDataBase>.Instance.GetRunes(RuneMask.All);

		for (int i = 0; i < result.Length; i++)
		{

			// Runes whose property is outside 1..4 get no element.
			if (int.Parse(result[i].Property) < 1 || int.Parse(result[i].Property) > 4)
				continue;

			GameObject runePrefab = GameObject.Instantiate(m_objElementPrefab);
			runePrefab.transform.parent = m_objGrids.gameObject.transform;
			runePrefab.transform.localPosition = new Vector3(0f, 0f, 0f);
			runePrefab.transform.localScale = Vector3.one;
			// RuneId must parse as an int. It is zero-padded to ten digits.
			string name_temp = int.Parse(result[i].RuneId).ToString("0000000000");
			// Property "2", star 3 and id 45 give "2_3_0000000045". The owned pass rebuilds this
			// exact name to find the element.
			runePrefab.name = result[i].Property + "_" + result[i].Star.ToString() + "_" + name_temp;
			runePrefab.GetComponent<RuneElement>().Init(result[i]);
			m_objRunes[int.Parse(result[i].Property) - 1].Add(runePrefab);
		}

		//载入拥有的符文符号
		for (int i = 0; i < res.Data["RuneIds"].Count; i++)
		{
			// Each owned ID is looked up in the rune database, and its element is found by the
			// same name pattern.
			RuneData runeInfo = Singleton<RuneDataBase>.Instance.GetRuneForID(res.Data["RuneIds"][i].ToString());
			string name_temp = int.Parse(runeInfo.RuneId).ToString("0000000000");
			string childname = runeInfo.Property + "_" + runeInfo.Star.ToString() + "_" + name_temp;;
			Transform CardChild =  m_objGrids.gameObject.transform.Find(childname);
			// Owned runes with no element, such as those with a property outside 1..4, are
			// skipped.
			if (CardChild)
			{
				CardChild.gameObject.GetComponent<RuneElement>().Active(runeInfo);
			}
		}
		// The count is owned IDs over result.Length. The total includes catalog runes that got no
		// element.
		m_labelCount.text = res.Data["RuneIds"].Count.ToString() + "/" + result.Length.ToString();
		m_objGrids.Reposition();
	}
    void Back()
    {
		// Scrolls the draggable panel that holds the grid back to its start.
		m_objGrids.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
    }
	private void selectRuneProperty(int id)
	{
		for(int i = m_objRunes.Length - 1; i >= 0; --i)
        {
			foreach (GameObject element in m_objRunes[i])
			{
				// id 0 shows every list; id n shows only list n - 1.
				element.SetActive(id == 0 || id - 1 == i);
			}
		}
		m_objGrids.Reposition();
        // The scroll reset is deferred to the next tick through NextTick.
        GameClient.Instance.NextTick(Back);
	}

	private void OnGUIClickRaceProperty()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", delegate (UIMessageBox layer)
		{
			SelectGroup mSelectGroup = layer.GetComponent<SelectGroup>();
			mSelectGroup.AddElement("all_qua", 0);
			mSelectGroup.AddElement("g_qua", 1);
			mSelectGroup.AddElement("w_qua", 2);
			mSelectGroup.AddElement("wi_qua", 3);
			mSelectGroup.AddElement("f_qua", 4);
			mSelectGroup.setSelectElement(m_SelectRaceID);
			mSelectGroup.ShowGroup(OnClickRunePropertyElement);
		});
	}

	private void OnClickRunePropertyElement(int id)
	{
		// Picking the current property does nothing.
		if (id == m_SelectRaceID)
			return;
		m_SelectRaceID = id;
		selectRuneProperty(id);
		// An id outside 0..4 gets the all-properties label.
		switch (id)
		{
			case 0:
				m_racelabel.stringID = "all_qua";
				break;
			case 1:
				m_racelabel.stringID = "g_qua";
				break;
			case 2:
				m_racelabel.stringID = "w_qua";
				break;
			case 3:
				m_racelabel.stringID = "wi_qua";
				break;
			case 4:
				m_racelabel.stringID = "f_qua";
				break;
			default:
				m_racelabel.stringID = "all_qua";
				break;
		}
	}

	/// <summary>
	/// Destroys the rune elements, empties the lists and clears m_bInited so the album reloads.
	/// </summary>
	private void OnBackButton()
	{
		for (int i = 0; i < m_objRunes.Length; i++)
		{
			for (int j = 0; j < m_objRunes[i].Count; ++j)
			{
				Destroy(m_objRunes[i][j]);
			}
			m_objRunes[i].Clear();
		}
		m_bInited = false;
		UISystem.Instance.Backward(gameObject);
	}
}
