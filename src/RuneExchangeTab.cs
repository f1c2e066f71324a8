/*
 * Lists exchangeable runes, plus two fragment entries, in a scrolling list backed by a fixed pool
 * of ten RuneInfoPanel rows, and posts the selected rune to the server. Init requests fragment
 * counts, builds m_objRunes with runes ordered by Property 1 to 4 followed by two built entries,
 * and creates the ten rows. Update recycles rows from one end of the list to the other as the
 * panel scrolls. Selection is stored as a rune id in m_strSelect, so rows that are reused show the
 * select icon again correctly. After a successful exchange, counts are requested again and a
 * success tip is shown until OnClickTip hides it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class RuneExchangeTab : MonoBehaviour 
{
	/// <summary>
	/// Links a pooled row to the list index it currently shows. m_objRecords is kept in ascending
	/// index order, so the first item is the topmost row.
	/// </summary>
	private class Item
	{
		public int m_n32Index;
		public GameObject m_pobjGameObject;
	}
	
	public UIGrid m_objGrids;
	public GameObject m_objRuneInfoPanelPrefab;
    public UILabel m_labChip1;
    public UILabel m_labChip2;
    public UILabel m_labChip3;
    public UILabel m_labCoin;
    public GameObject m_objSuccessTip;

	List<Item> m_objRecords = new List<Item>();
    RuneData[] m_objRunes;
	/// <summary>
	/// An id rather than a row reference, because rows are reused for different runes while
	/// scrolling.
	/// </summary>
	private string m_strSelect;

	/// <summary>
	/// The panel's y position right after Init. The scroll offset in rows is measured from this
	/// value.
	/// </summary>
	private float m_fOrignalY;
	private float m_fLastY;

	UIPanel m_objPanel;
	UIDraggablePanel m_objDraggablePanel;

	public void Init()
	{
        GameServer.Instance.Request("meditation.php?do=ExchangeList", null, OnAckGetPieceList);

		m_objDraggablePanel = m_objGrids.gameObject.transform.parent.GetComponent<UIDraggablePanel>();            
		m_objPanel = m_objDraggablePanel.gameObject.GetComponent<UIPanel>();

		// The Instantiate calls below read m_objRuneInfoPanelPrefab immediately, so they use
		// whatever the field holds at that moment; the async result replaces it later.
		ResourceSystem.LoadAsync("GUI/StrengthenRoom/Rune/RuneInfoPanelPrefab", delegate(UnityEngine.Object prefab) {
			m_objRuneInfoPanelPrefab = prefab as GameObject;
		});
		
        // When Init runs again, old rows are destroyed and detached so that Reposition only lays
        // out the new ten.
        if (m_objRecords.Count != 0)
        {
            for (int i = 0; i < m_objRecords.Count; ++i)
            {
                GameObject.Destroy(m_objRecords[i].m_pobjGameObject);
            }
            m_objRecords.Clear();
            m_objGrids.gameObject.transform.DetachChildren();
        }

        RuneData[] objBasicRunes = Singleton<RuneDataBase>.Instance.GetRunes(RuneMask.Property_All | RuneMask.Star_All);
        // Two extra slots at the end hold the fragment entries.
        m_objRunes = new RuneData[objBasicRunes.Length + 2];

        int n32RuneIndex = 0;
        // Runes are copied in groups by Property "1" to "4", keeping database order within each
        // group.
        for (int i = 1; i <= 4; ++i)
        {
            for (int j = 0; j < objBasicRunes.Length; ++j)
            {
                if (objBasicRunes[j].Property == i.ToString())
                {
                    m_objRunes[n32RuneIndex++] = objBasicRunes[j];
                }
            }
        }
        // Two entries with RuneIds 99999 and 99998 are built from JSON, with localized names and
        // an empty Condition. RuneInfoPanel checks for these ids.
        m_objRunes[n32RuneIndex++] = new RuneData(LitJson.JsonMapper.ToObject("{\"RuneId\":" + "99999" + ",\"RuneName\":\"" + (LanguageSystem.Instance.IDTable.GetUIString("jinsesuipian")) + "\",\"Condition\":\"" + "\"}"));
        m_objRunes[n32RuneIndex++] = new RuneData(LitJson.JsonMapper.ToObject("{\"RuneId\":" + "99998" + ",\"RuneName\":\"" + (LanguageSystem.Instance.IDTable.GetUIString("zisesuipian")) + "\",\"Condition\":\"" + "\"}"));

		// Always ten rows. Rows past the end of m_objRunes are hidden.
		for (int i = 0; i < 10; ++i)
		{
			GameObject obj = GameObject.Instantiate(m_objRuneInfoPanelPrefab);
			obj.name = i.ToString("000");
			obj.transform.parent = m_objGrids.gameObject.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = new Vector3(0, -0, 0);

            if (i < m_objRunes.Length)
            {
                obj.GetComponent<RuneInfoPanel>().Init(m_objRunes[i], this.gameObject);
            }
            else
            {
                obj.SetActive(false);
            }

			Item item = new Item();
			item.m_n32Index = i;
			item.m_pobjGameObject = obj;
			
			m_objRecords.Add(item);
		}

		m_objGrids.Reposition();

		m_fOrignalY = m_objPanel.transform.localPosition.y;
		m_fLastY = m_objPanel.transform.localPosition.y;
	}

    public void OnAckGetPieceList(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (res.NetError || !res.Success)
        {            
            UISystem.Instance.Backward(gameObject);
            return;
        }

        // Fragment_3, Fragment_4 and Fragment_5 counts fill the three chip labels.
        m_labChip1.text = res.Data["Fragment_3"].ToString();
        m_labChip2.text = res.Data["Fragment_4"].ToString();
        m_labChip3.text = res.Data["Fragment_5"].ToString();

        Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterExchangePieceUI);
    }

	private GameObject findSelectGameObject(string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return null;
		}
		
		for (int i = 0; i < m_objRecords.Count; ++i)
		{
			if (m_objRecords[i] != null && str == m_objRecords[i].m_pobjGameObject.GetComponent<RuneInfoPanel>().GetRuneId())
			{
				return m_objRecords[i].m_pobjGameObject;
			}
		}
		
		return null;
	}

	public void SelectRune(RuneInfoPanel script)
	{
        // Clears the previous row's icon. Clicking the selected rune again clears the selection
        // instead of selecting it again.
        if (!string.IsNullOrEmpty(m_strSelect))
		{
			GameObject obj = findSelectGameObject(m_strSelect);
			if (obj)
			{
				obj.GetComponent<RuneInfoPanel>().Cancel();
			}
		}

		if (m_strSelect == script.GetRuneId())
		{
			m_strSelect = null;
			return ;
		}

		m_strSelect = script.GetRuneId();
        script.gameObject.GetComponent<RuneInfoPanel>().Active();
	}

	void Update()
	{
		// Recycling needs at least two rows so that the first and last items are distinct.
		if (m_objRecords.Count < 2)
		{
			return ;
		}

		// The panel moved up. The first visible row is the offset divided by cellHeight,
		// truncated, minus two rows kept above it as a buffer. For example, with cellHeight 100
		// and a 450 move: 4 - 2 = 2, so rows with index 0 and 1 move to the bottom.
		if (m_fLastY < m_objPanel.transform.localPosition.y)
		{
			int n32 = (int)((m_objPanel.transform.localPosition.y - m_fOrignalY) / m_objGrids.cellHeight);			
			m_fLastY = m_objPanel.transform.localPosition.y;
			n32 -= 2;			
			while (m_objRecords[0].m_n32Index < n32)
			{
				Item exchange = m_objRecords[0];
				m_objRecords.RemoveAt(0);
				
				// A recycled row takes the next index after the last row and is placed at -index ×
				// cellHeight. Indexes outside m_objRunes are hidden.
				exchange.m_n32Index = m_objRecords[m_objRecords.Count - 1].m_n32Index + 1;
				m_objRecords.Add(exchange);
				
				exchange.m_pobjGameObject.transform.localPosition = new Vector3(0, -exchange.m_n32Index * m_objGrids.cellHeight, 0);

                if (exchange.m_n32Index >= m_objRunes.Length || exchange.m_n32Index < 0)
                {
                    exchange.m_pobjGameObject.SetActive(false);
                }
				else
                {
                    exchange.m_pobjGameObject.SetActive(true);
                    exchange.m_pobjGameObject.GetComponent<RuneInfoPanel>().Init(m_objRunes[exchange.m_n32Index], this.gameObject);
					
					RuneInfoPanel script = exchange.m_pobjGameObject.GetComponent<RuneInfoPanel>();

					// The select icon is restored from m_strSelect, because the row may have shown
					// the selected rune before.
					if (script.GetRuneId() != m_strSelect)
					{
						script.Cancel();
					}
					else
					{
						script.Active();
					}
                }
			}
		}
		else if (m_fLastY > m_objPanel.transform.localPosition.y)
		{
			int n32 = (int)((m_objPanel.transform.localPosition.y - m_fOrignalY) / m_objGrids.cellHeight);			
			m_fLastY = m_objPanel.transform.localPosition.y;
			n32 -= 2;			
			// The bottom limit is the top limit plus ten. For example, with rows 5–14 and an
			// offset of 200: 2 - 2 + 10 = 10, so rows 14, 13, 12 and 11 move to the top as 4, 3, 2
			// and 1.
			n32 += 10;
			while (m_objRecords[m_objRecords.Count - 1].m_n32Index > n32)
			{
				Item exchange = m_objRecords[m_objRecords.Count - 1];
				m_objRecords.RemoveAt(m_objRecords.Count - 1);
				
				exchange.m_n32Index = m_objRecords[0].m_n32Index - 1;
				m_objRecords.Insert(0, exchange);
				
				exchange.m_pobjGameObject.transform.localPosition = new Vector3(0, -exchange.m_n32Index * m_objGrids.cellHeight, 0);

                if (exchange.m_n32Index >= m_objRunes.Length || exchange.m_n32Index < 0)
                {
                    exchange.m_pobjGameObject.SetActive(false);
                }
				else
                {
                    exchange.m_pobjGameObject.SetActive(true);
                    exchange.m_pobjGameObject.GetComponent<RuneInfoPanel>().Init(m_objRunes[exchange.m_n32Index], this.gameObject);
					
					RuneInfoPanel script = exchange.m_pobjGameObject.GetComponent<RuneInfoPanel>();
					
					if (script.GetRuneId() != m_strSelect)
					{
						script.Cancel();
					}
					else
					{
						script.Active();
					}
                }
			}
		}
		
		// Recorded every frame, even when no row moved.
		m_fLastY = m_objPanel.transform.localPosition.y;
	}

	private void OnClickBack()
	{
		UISystem.Instance.Backward(gameObject);
	}

	public void OnClickExchange()
	{
		// Nothing is selected, so no request is sent.
		if (string.IsNullOrEmpty(m_strSelect))
		{
			return ;
		}

        WWWForm form = new WWWForm();
        form.AddField("RuneId", m_strSelect);
        GameServer.Instance.Request("meditation.php?do=Exchange", form, OnAckExChange);

		UISystem.Instance.StartLoading(gameObject);
	}

    private void OnAckExChange(GameServer.Response res)
    {
        // On failure, loading is cleared here. On success, it stays until OnAckGetPieceList calls
        // OnLoadOK.
        if (!res.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            return;
        }

        GameServer.Instance.Request("meditation.php?do=ExchangeList", null, OnAckGetPieceList);
        m_objSuccessTip.SetActive(true);
    }

    private void OnClickTip()
    {
        m_objSuccessTip.SetActive(false);
    }
}
