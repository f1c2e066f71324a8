/*
 * Drives the main screen of the crystal abyss mode. It fetches abyss state from
 * AbyssServiceController, caches it in UserAbyssData, and draws the energy and crystal counts, the
 * layer list sorted by key, and the selected layer's details. getAbyss runs on load and may first
 * pass through a settlement reward window before RefreshData builds the list. After that,
 * GetDynamicInfo is polled every 180 seconds and also runs whenever the energy countdown ends.
 * Selecting a row sets m_abyssCurLayer and m_abyssCurStatus, which OnClickEnterAbyss later reads
 * to enter a layer or reopen the map. Update scrolls two background images in proportion to the
 * list panel and dims the arrows at either end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CrystalAbyssMain : UIWindow
{
	public UILabel m_brawnNum;

	public UILabel m_crystalNum;

	public UILabel m_weekUpperLimit;

	public UILabel m_endTime;

	public UILabel m_DeepestArrive;

	public UILabel m_CurreAbyssName;

	public UILabel m_FastestRecord;

	public UILabel m_LowestCllect;

	public UILabel m_Info1;

	public UILabel m_Info2;

	public GameObject m_LayerTempPrefab;

	public Transform m_LayerTempGrid;

	public UIPanel m_LayerTempPanel;

	public UILabel m_abyssCurStatusLabel;

	public UISprite m_abyssCurStatusSprite;

	/// <summary>
	/// Holds a GetLayerBattleStatus result (0 to 3) for the selected row. It stays -1 until a row
	/// is selected, and OnClickEnterAbyss ignores -1.
	/// </summary>
	private int m_abyssCurStatus = -1;

	/// <summary>
	/// The level of the selected row, which DeepAbyss sends to EnterLayer.
	/// </summary>
	private int m_abyssCurLayer = -1;

	/// <summary>
	/// A 1-based row index used when no row was selected before. SetLayerList recomputes it, and
	/// CreateLayerLabel may override it.
	/// </summary>
	private int m_abyssBattleLayer_Index = -1;

	private LayerTemp lastLayerTemp;

	/// <summary>
	/// Lets OnAtop skip its redraw the first time, because getAbyss already draws the data on load.
	/// </summary>
	private bool m_firstEnter = true;

	/// <summary>
	/// Maps each 1-based row index to that row's LayerTemp. Entries are overwritten as rows are
	/// reused.
	/// </summary>
	private Dictionary<int, LayerTemp> m_LevelDic = new Dictionary<int, LayerTemp>();

	public UILabel AbnormalEntryName;

	public GameObject btn_EnterAbyss;

	public GameObject btn_EnterAbyssConsume;

	public UILabel btn_EnterAbyssConsumeLabel;

	public GameObject BriefIntroduction;

	public GameObject BriefIntroductionBrawn;

	public GameObject BriefIntroductionCrystal;

	public UILabel BriefIntroductionBrawnInfo;

	public TimeCountdown BriefIntroductionBrawnLeftTime;

	public int m_LeftTimeCountdown;

	/// <summary>
	/// The number of rows left above the target row when SetLevelPos or LocationBattleLevel scrolls
	/// to it.
	/// </summary>
	public int LocatePreposeNum = 3;

	public int MaxLevelCount = 140;

	public Transform bg_shuijingshenyuan_base;

	public Transform bg_shuijingshenyuan_top;

	public int originalBaseHight = 5760;

	public int originalTopHight = 8320;

	private float base_max_y;

	private float top_max_y;

	private float cur_base_y;

	private float cur_top_y;

	private float list_max_y;

	public UISprite m_UpSprite;

	public UISprite m_DownSprite;

	protected override void OnLoad(UISystem.Navigation op)
	{
		op.startLoading = true;
		// Loading stays shown until getAbyss calls OnLoadOK, whatever the response.
		getAbyss();
	}

	/// <summary>
	/// Copies energy, refresh and item fields into the cached abyss data. It re-arms the countdown
	/// so the method calls itself again when the timer expires. This path runs alongside the 180
	/// second InvokeRepeating poll.
	/// </summary>
	private async void GetDynamicInfo()
	{
		RestServiceClient.Response response = await AbyssServiceController.GetDynamicInfo();
		if (response.success)
		{
			AbyssServiceController.GetDynamicInfoReq data = response.body.ParseData<AbyssServiceController.GetDynamicInfoReq>();
			UserAbyssData.abyssData.energy = data.energy;
			UserAbyssData.abyssData.energy_limit = data.energy_limit;
			UserAbyssData.abyssData.next_energy_cost = data.next_energy_cost;
			UserAbyssData.abyssData.buy_count = data.buy_count;
			UserAbyssData.abyssData.next_update_seconds = data.next_update_seconds;
			UserAbyssData.abyssData.energy_restore = data.energy_restore;
			UserAbyssData.abyssData.consume_energy = data.consume_energy;
			UserAbyssData.abyssData.refresh_item_count = data.refresh_item_count;
			UserAbyssData.abyssData.refresh_stone_count = data.refresh_stone_count;
			UserAbyssData.abyssData.next_refresh_cost = data.next_refresh_cost;
			UserAbyssData.abyssData.item_limit = data.item_limit;
			UserAbyssData.abyssData.itemid = data.itemid;
			UserAbyssData.abyssData.item_count = data.item_count;
			SetBrawnNum(UserAbyssData.abyssData.energy, UserAbyssData.abyssData.energy_limit);
			if (UserAbyssData.abyssData.next_update_seconds > 0)
			{
				BriefIntroductionBrawnLeftTime.setTime(UserAbyssData.abyssData.next_update_seconds, "mm:ss");
				BriefIntroductionBrawnLeftTime.SetCallback(delegate
				{
					GetDynamicInfo();
				});
			}
			else
			{
				// With no pending restore, the timer label is blanked instead of counting down.
				BriefIntroductionBrawnLeftTime.m_labelTimeTxt.text = "--:--";
			}
		}
	}

	private async void getAbyss()
	{
		RestServiceClient.Response response = await AbyssServiceController.GetAbyss();
		// Loading is ended before the success check, so a failed request still removes the spinner
		// before the window closes.
		UISystem.Instance.OnLoadOK(base.gameObject);
		if (!response.success)
		{
			OnClickClose();
			return;
		}
		UserAbyssData.ResetDeepestArriveLevel(0);
		AbyssServiceController.AbyssGetAbysseResp dataResp = response.body.ParseData<AbyssServiceController.AbyssGetAbysseResp>();
		if (dataResp.abyss != null)
		{
			UserAbyssData.ResetAbyssData(dataResp.abyss);
		}
		RefreshData(dataResp.abyss);
		if (dataResp.settle != null)
		{
			// If no settlement is needed, the periodic refresh starts here and this returns.
			if (!dataResp.settle.need_settle)
			{
				InvokeRepeating("GetDynamicInfo", 0f, 180f);
				if (!UserAbyssData.abyssData.show_theme)
				{
					OnClickAbnormalEntry();
				}
				return;
			}
			// A settlement is pending, so the reward window opens first. Its callback returns
			// fresh data, or null, which closes this screen.
			ExistAwardNoReceive(dataResp.settle, delegate(UserAbyssData.AbyssData data)
			{
				if (data == null)
				{
					OnClickClose();
				}
				else
				{
					for (int i = 0; i < m_LayerTempGrid.childCount; i++)
					{
						// Destroy only takes effect at the end of the frame. The rows are still
						// children at this point.
						UnityEngine.Object.Destroy(m_LayerTempGrid.GetChild(i).gameObject);
					}
					UserAbyssData.ResetDeepestArriveLevel(0);
					// Detaching makes childCount zero now, so the following SetLayerList creates
					// new rows instead of reusing the ones being destroyed.
					m_LayerTempGrid.DetachChildren();
					m_abyssBattleLayer_Index = -1;
					m_abyssCurStatus = -1;
					m_abyssCurLayer = -1;
					lastLayerTemp = null;
					m_firstEnter = true;
					m_LevelDic.Clear();
					RefreshData(data);
					// Polling starts only after the reward flow finishes. In the no-settle
					// branches it starts right away.
					InvokeRepeating("GetDynamicInfo", 0f, 180f);
					if (!UserAbyssData.abyssData.show_theme)
					{
						OnClickAbnormalEntry();
					}
				}
			});
		}
		else
		{
			InvokeRepeating("GetDynamicInfo", 0f, 180f);
			if (!UserAbyssData.abyssData.show_theme)
			{
				OnClickAbnormalEntry();
			}
		}
	}

	/// <summary>
	/// Redraws the whole screen from data and rebuilds the layer list. A null argument is only
	/// logged, and nothing changes.
	/// </summary>
	public void RefreshData(UserAbyssData.AbyssData data)
	{
		if (data == null)
		{
			Debug.Log("\u6570\u636e\u9519\u8bef\uff0c\u5f53\u524dAbyssData\u6570\u636e\u4e3a\u7a7a");
			return;
		}
		UserAbyssData.ResetAbyssData(data);
		// The challenge end time is converted with TimeProc.ToRealmTimeZone before it is
		// formatted.
		DateTime challengeEndTime = TimeProc.ToRealmTimeZone(UserAbyssData.abyssData.challenge_end_time);
		m_endTime.text = challengeEndTime.ToString("yyyy/MM/dd HH:mm");
		m_weekUpperLimit.text = UserAbyssData.abyssData.abcrystal_week + "/" + UserAbyssData.abyssData.abcrystal_week_limit;
		m_Info1.text = data.story.desc_main;
		m_Info2.text = data.story.desc_sub;
		SetBrawnNum(data.energy, data.energy_limit);
		SetCrystalNum(data.abcrystal);
		SetLayerList(data.layer_records);
		SetBackgroundMoveBase();
		// The entry label's parent is hidden unless the first theme id resolves to a SkillData.
		// Its name is then shown.
		AbnormalEntryName.transform.parent.gameObject.SetActive(false);
		if (data.theme_ids.Count > 0)
		{
			SkillData skillData = Singleton<SkillDataBase>.Instance.GetSkillData(data.theme_ids[0].ToString());
			if (skillData != null)
			{
				AbnormalEntryName.transform.parent.gameObject.SetActive(true);
				AbnormalEntryName.text = skillData.Name;
			}
		}
	}

	/// <summary>
	/// Fills refDic in ascending numeric order of key, so keys "1", "10", "2" come out as 1, 2, 10.
	/// int.Parse throws on any key that is not a number. SetLayerList relies on refDic enumerating
	/// in this insertion order.
	/// </summary>
	private void DictonarySort(Dictionary<string, UserAbyssData.AbyssRecordsData> dic, ref Dictionary<string, UserAbyssData.AbyssRecordsData> refDic)
	{
		dic = (from temp in dic
		orderby int.Parse(temp.Key)
		select temp).ToDictionary((KeyValuePair<string, UserAbyssData.AbyssRecordsData> pair) => pair.Key, (KeyValuePair<string, UserAbyssData.AbyssRecordsData> pair) => pair.Value);
		foreach (KeyValuePair<string, UserAbyssData.AbyssRecordsData> item in dic)
		{
			refDic.Add(item.Key, item.Value);
		}
	}

	public void SetLayerList(UserAbyssData.AbyssLayerRecordsData _data)
	{
		Dictionary<string, UserAbyssData.AbyssRecordsData> sortedRecords = new Dictionary<string, UserAbyssData.AbyssRecordsData>();
		DictonarySort(_data.records, ref sortedRecords);
		int rowCount = 0;
		m_abyssBattleLayer_Index = -1;
		foreach (KeyValuePair<string, UserAbyssData.AbyssRecordsData> item in sortedRecords)
		{
			// Every record with state 2 updates the deepest level and label in sorted order, so
			// the last such record sets the text.
			if (item.Value.state == 2)
			{
				UserAbyssData.ResetDeepestArriveLevel(item.Value.level);
				SetDeepestArrive(item.Value.name);
			}
		}
		if (m_abyssBattleLayer_Index == -1)
		{
			// Without a battle row yet, the default target is the row after the deepest reached
			// level. For example, deepest 5 gives row 6.
			m_abyssBattleLayer_Index = UserAbyssData.deepestArriveLevel + 1;
		}
		if (UserAbyssData.deepestArriveLevel == 0)
		{
			m_DeepestArrive.text = LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_no_record");
		}
		foreach (KeyValuePair<string, UserAbyssData.AbyssRecordsData> item in sortedRecords)
		{
			rowCount++;
			GameObject row = null;
			// Existing children are reused by position. For instance, the third record reuses
			// child 2, and only missing rows are instantiated.
			if (rowCount <= m_LayerTempGrid.childCount && m_LayerTempGrid.GetChild(rowCount - 1))
			{
				row = m_LayerTempGrid.GetChild(rowCount - 1).gameObject;
			}
			CreateLayerLabel(rowCount, item.Value, row);
		}
		// After a refresh the previously selected row stays selected. Passing 0 makes SetLevelPos
		// fall back to m_abyssBattleLayer_Index.
		SetLevelPos(lastLayerTemp != null ? lastLayerTemp.m_index : 0);
		if (m_LayerTempGrid.childCount > rowCount)
		{
			for (int i = rowCount; i < m_LayerTempGrid.childCount; i++)
			{
				// Leftover rows from a longer earlier list are hidden rather than destroyed, so
				// later refreshes can reuse them.
				m_LayerTempGrid.GetChild(i).gameObject.SetActive(value: false);
			}
		}
	}

	public void CreateLayerLabel(int _index, UserAbyssData.AbyssRecordsData _data, GameObject row)
	{
		if (row == null)
		{
			row = UnityEngine.Object.Instantiate(m_LayerTempPrefab);
		}
		row.gameObject.SetActive(value: true);
		row.name = "Level" + _data.level;
		row.transform.parent = m_LayerTempGrid;
		// Rows are spaced 58 units apart going down: index 1 sits at y 0 and index 3 at y -116.
		// The scroll code assumes this spacing.
		row.transform.localPosition = new Vector3(0f, (_index - 1) * -58, 0f);
		row.transform.localScale = Vector3.one;
		row.transform.localEulerAngles = Vector3.zero;
		LayerTemp layerTemp = row.GetComponent<LayerTemp>();
		if (m_LevelDic.ContainsKey(_index))
		{
			m_LevelDic[_index] = layerTemp;
		}
		else
		{
			m_LevelDic.Add(_index, layerTemp);
		}
		layerTemp.Init(_data, _index, false);
		// A row whose level matches the live instance becomes the battle row that SetLevelPos
		// jumps to by default.
		if (GetLayerBattleStatus(_data.state, _data.level) == 3)
		{
			m_abyssBattleLayer_Index = _index;
		}
	}

	/// <summary>
	/// Only one row is highlighted at a time. The previous one is cancelled before the new one is
	/// activated and its details are shown.
	/// </summary>
	public void OnSelectLayer(LayerTemp temp)
	{
		if (lastLayerTemp != null)
		{
			lastLayerTemp.Cancle();
		}
		lastLayerTemp = temp;
		lastLayerTemp.OnActive();
		UserAbyssData.AbyssRecordsData data = temp.m_Data;
		m_abyssCurLayer = data.level;
		RefreshCurrentAbyssInfo(data);
	}

	public void RefreshCurrentAbyssInfo(UserAbyssData.AbyssRecordsData _data)
	{
		m_CurreAbyssName.text = _data.name;
		// A best_record of 0 means no time is recorded, so the "none" string is shown instead of a
		// number.
		if (_data.best_record == 0)
		{
			m_FastestRecord.text = LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_FastestRecordNone");
		}
		else
		{
			m_FastestRecord.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_FastestRecordNum"), _data.best_record.ToString());
		}
		m_LowestCllect.text = _data.low_abcrystal.ToString();
		m_abyssCurStatus = GetLayerBattleStatus(_data.state, _data.level);
		SetAbyssEntranceStatus(m_abyssCurStatus);
	}

	/// <summary>
	/// States 1 and 2 map the same way. The result is 3 when the live layer instance is at this
	/// level, 1 when an instance exists at another level, and 2 when there is no instance. State 0
	/// and any other state give 0.
	/// </summary>
	private int GetLayerBattleStatus(int state, int level)
	{
		int result = 0;
		switch (state)
		{
		case 0:
			result = 0;
			break;
		case 1:
			if (UserAbyssData.abyssLayerInstanceData != null)
			{
				if (UserAbyssData.abyssLayerInstanceData.level == level)
				{
					result = 3;
				}
				else
				{
					result = 1;
				}
			}
			else
			{
				result = 2;
			}
			break;
		case 2:
			if (UserAbyssData.abyssLayerInstanceData != null)
			{
				if (UserAbyssData.abyssLayerInstanceData.level == level)
				{
					result = 3;
				}
				else
				{
					result = 1;
				}
			}
			else
			{
				result = 2;
			}
			break;
		}
		return result;
	}

	/// <summary>
	/// Status 2 shows the consume button with the energy cost. Statuses 0, 1 and 3 show the plain
	/// button, gray or un-gray the sprite, and set the status text. Any other value changes
	/// nothing.
	/// </summary>
	public void SetAbyssEntranceStatus(int status)
	{
		switch (status)
		{
		case 0:
			btn_EnterAbyss.gameObject.SetActive(value: true);
			btn_EnterAbyssConsume.gameObject.SetActive(value: false);
			Common.setGrayColor(m_abyssCurStatusSprite.gameObject, true);
			m_abyssCurStatusLabel.text = LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_UnableDeeper");
			break;
		case 1:
			btn_EnterAbyss.gameObject.SetActive(value: true);
			btn_EnterAbyssConsume.gameObject.SetActive(value: false);
			Common.setGrayColor(m_abyssCurStatusSprite.gameObject, true);
			m_abyssCurStatusLabel.text = LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_HasIncompleteDeeper");
			break;
		case 2:
			btn_EnterAbyss.gameObject.SetActive(value: false);
			btn_EnterAbyssConsume.gameObject.SetActive(value: true);
			btn_EnterAbyssConsumeLabel.text = UserAbyssData.abyssData.consume_energy.ToString();
			break;
		case 3:
			btn_EnterAbyss.gameObject.SetActive(value: true);
			btn_EnterAbyssConsume.gameObject.SetActive(value: false);
			Common.setGrayColor(m_abyssCurStatusSprite.gameObject, false);
			m_abyssCurStatusLabel.text = LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_ContinueDeeper");
			break;
		}
	}

	/// <summary>
	/// Opens the reward window and hands it the callback that getAbyss uses to continue or close.
	/// </summary>
	public void ExistAwardNoReceive(AbyssServiceController.AbyssSettleData data, Action<UserAbyssData.AbyssData> call)
	{
		UISystem.Instance.CreateWindow("GUI/CrystalAbyss/CrystalAbyssReceiveReward", delegate(UIWindow layer)
		{
			layer.gameObject.GetComponent<CrystalAbyssReceiveReward>().Init(data, call);
		});
	}

	public void SetDeepestArrive(string abyss_name)
	{
		m_DeepestArrive.gameObject.SetActive(value: true);
		m_DeepestArrive.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_DeepestArrive"), abyss_name);
	}

	public void SetCrystalNum(int num)
	{
		m_crystalNum.text = num.ToString();
	}

	public void SetBrawnNum(int num, int energy_limit)
	{
		m_brawnNum.text = num + "/" + energy_limit;
	}

	protected override void OnAtop(UISystem.Navigation op)
	{
		// Each time the window returns to the top after the first time, the screen is redrawn from
		// the cached abyss data. This picks up changes made in child windows.
		base.OnAtop(op);
		if (!m_firstEnter)
		{
			RefreshData(UserAbyssData.abyssData);
		}
		m_firstEnter = false;
	}

	/// <summary>
	/// The target row must already be a key in m_LevelDic. The scroll keeps LocatePreposeNum rows
	/// above it. With LocatePreposeNum 3 and row 10, the offset is (10-1-3)*58 = 348. For row 2 it
	/// would be -116, which is clamped to 0.
	/// </summary>
	public void SetLevelPos(int curLevel = 0)
	{
		int rowIndex = m_abyssBattleLayer_Index;
		if (curLevel != 0)
		{
			rowIndex = curLevel;
		}
		OnSelectLayer(m_LevelDic[rowIndex]);
		float scrollOffset = ((rowIndex - 1 - LocatePreposeNum) * 58 >= 0) ? (rowIndex - 1 - LocatePreposeNum) * 58 : 0f;
		m_LayerTempPanel.transform.localPosition = new Vector3(0f, scrollOffset, 0f);
		// The clip range moves opposite to the panel, so the visible window stays in place while
		// the content shifts.
		m_LayerTempPanel.clipRange = new Vector4(0f, 0f - scrollOffset, m_LayerTempPanel.clipRange.z, m_LayerTempPanel.clipRange.w);
	}

	/// <summary>
	/// Same as SetLevelPos but always targets the battle row, ignoring any selection.
	/// </summary>
	public void LocationBattleLevel()
	{
		int rowIndex = m_abyssBattleLayer_Index;
		OnSelectLayer(m_LevelDic[rowIndex]);
		float scrollOffset = ((rowIndex - 1 - LocatePreposeNum) * 58 >= 0) ? (rowIndex - 1 - LocatePreposeNum) * 58 : 0f;
		m_LayerTempPanel.transform.localPosition = new Vector3(0f, scrollOffset, 0f);
		m_LayerTempPanel.clipRange = new Vector4(0f, 0f - scrollOffset, m_LayerTempPanel.clipRange.z, m_LayerTempPanel.clipRange.w);
	}

	public void OnUpBtn()
	{
		// Scrolls up one row and stops at 0.
		float scrollY = ((m_LayerTempPanel.transform.localPosition.y - 58f >= 0f) ? (m_LayerTempPanel.transform.localPosition.y - 58f) : 0f);
		m_LayerTempPanel.transform.localPosition = new Vector3(0f, scrollY, 0f);
		m_LayerTempPanel.clipRange = new Vector4(0f, 0f - scrollY, m_LayerTempPanel.clipRange.z, m_LayerTempPanel.clipRange.w);
	}

	public void OnDownBtn()
	{
		// The lowest stop is (count-8)*58. With 20 records that is 696, so a panel at y 680 is
		// clamped to 696 instead of 738.
		float lowestScrollStop = ((UserAbyssData.abyssData.layer_records.records.Count - 8) * 58 >= 0) ? (UserAbyssData.abyssData.layer_records.records.Count - 8) * 58 : 0;
		float scrollY = ((m_LayerTempPanel.transform.localPosition.y + 58f <= lowestScrollStop) ? (m_LayerTempPanel.transform.localPosition.y + 58f) : lowestScrollStop);
		m_LayerTempPanel.transform.localPosition = new Vector3(0f, scrollY, 0f);
		m_LayerTempPanel.clipRange = new Vector4(0f, 0f - scrollY, m_LayerTempPanel.clipRange.z, m_LayerTempPanel.clipRange.w);
	}

	/// <summary>
	/// Statuses 0 and 1 only log. Status 2 enters a new layer, and status 3 reopens the map for the
	/// existing instance.
	/// </summary>
	public void OnClickEnterAbyss()
	{
		switch (m_abyssCurStatus)
		{
		case 0:
			Debug.Log("\u65e0\u6cd5\u6df1\u5165");
			break;
		case 1:
			Debug.Log("\u6709\u5f85\u5b8c\u6210\u6df1\u5165");
			break;
		case 2:
			Debug.Log("\u6df1\u5165\u6df1\u6e0a");
			DeepAbyss();
			break;
		case 3:
			Debug.Log("\u7ee7\u7eed\u6df1\u5165");
			ContinueAbyss();
			break;
		}
	}

	/// <summary>
	/// Loading is started here and ended in SetLayerIntanceData.
	/// </summary>
	public async void DeepAbyss()
	{
		UISystem.Instance.StartLoading(base.gameObject);
		SetLayerIntanceData(await AbyssServiceController.EnterLayer(m_abyssCurLayer));
	}

	public void SetLayerIntanceData(RestServiceClient.Response res)
	{
		// Loading ends before any checks, so a failed or empty response just leaves the screen as
		// it was.
		UISystem.Instance.OnLoadOK(base.gameObject);
		if (!res.success)
		{
			return;
		}
		AbyssServiceController.EnterLayerResp data = res.body.ParseData<AbyssServiceController.EnterLayerResp>();
		if (data == null)
		{
			return;
		}
		UserAbyssData.RestAbyssLayerInstanceData(data.instance);
		UserAbyssData.abyssData.energy = data.energy;
		SetBrawnNum(UserAbyssData.abyssData.energy, UserAbyssData.abyssData.energy_limit);
		UserAbyssData.abyssData.next_update_seconds = data.next_update_seconds;
		// The countdown is only started when it is not already running, so an active timer is not
		// reset by each entry.
		if (UserAbyssData.abyssData.next_update_seconds > 0 && BriefIntroductionBrawnLeftTime.NowTime <= 0)
		{
			BriefIntroductionBrawnLeftTime.setTime(UserAbyssData.abyssData.next_update_seconds, "mm:ss");
			BriefIntroductionBrawnLeftTime.SetCallback(delegate
			{
				GetDynamicInfo();
			});
		}
		UISystem.Instance.CreateWindow("GUI/CrystalAbyss/CrystalAbyssMapUI", delegate(UIWindow layer)
		{
			// The map receives the instance just stored and the name currently shown for the
			// selected layer.
			layer.GetComponent<CrystalAbyssMapUI>().RefreshMapUIData(UserAbyssData.abyssLayerInstanceData, m_CurreAbyssName.text);
		});
	}

	public void ContinueAbyss()
	{
		UISystem.Instance.CreateWindow("GUI/CrystalAbyss/CrystalAbyssMapUI", delegate(UIWindow layer)
		{
			layer.GetComponent<CrystalAbyssMapUI>().RefreshMapUIData(UserAbyssData.abyssLayerInstanceData, m_CurreAbyssName.text);
		});
	}

	public void OnClickClose()
	{
		// The repeating poll is cancelled before leaving the screen, so it does not keep firing
		// after navigation away.
		if (IsInvoking("GetDynamicInfo"))
		{
			CancelInvoke("GetDynamicInfo");
		}
		UISystem.Instance.Backward(base.gameObject);
	}

	public void OnClickRule()
	{
		UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/CommonRole", delegate(UIMessageBox layer)
		{
			layer.GetComponent<CommonRole>().init(12);
		});
	}

	public void OnClickAddBrawn()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelRechargeBoxPrefab", delegate(UIMessageBox layer)
		{
			AgreeCancelRechargeBox rechargeBox = layer.GetComponent<AgreeCancelRechargeBox>();
			// The prompt is filled with energy_delta and next_energy_cost. The box reports its
			// result to AddBrawnCallResult.
			rechargeBox.Init("CrystalAbyss_buyAbyssAbility", new string[] { UserAbyssData.abyssData.energy_delta.ToString(), UserAbyssData.abyssData.next_energy_cost.ToString() });
			rechargeBox.SetCallback(AddBrawnCallResult);
		});
	}

	public void AddBrawnCallResult(int success)
	{
		// Only a result of 1 starts a purchase. Any other value is ignored.
		if (success == 1)
		{
			UISystem.Instance.StartLoading(base.gameObject);
			BuyEnergy();
		}
	}

	public async void BuyEnergy()
	{
		RestServiceClient.Response response = await AbyssServiceController.BuyEnergy();
		UISystem.Instance.OnLoadOK(base.gameObject);
		if (response.success)
		{
			AbyssServiceController.BuyEnergyResp data = response.body.ParseData<AbyssServiceController.BuyEnergyResp>();
			for (int i = 0; i < data.items.Count; i++)
			{
				// Only items whose AwardType is 1002 are added to energy.
				if (data.items[i].AwardType == 1002)
				{
					UserAbyssData.abyssData.energy += data.items[i].AwardValue;
					SetBrawnNum(UserAbyssData.abyssData.energy, UserAbyssData.abyssData.energy_limit);
					// Once energy reaches the limit while a countdown runs, the timer is cleared
					// and dynamic info is re-fetched to pick up the server's values.
					if (UserAbyssData.abyssData.energy >= UserAbyssData.abyssData.energy_limit && BriefIntroductionBrawnLeftTime.NowTime > 0)
					{
						UserAbyssData.abyssData.next_update_seconds = 0;
						BriefIntroductionBrawnLeftTime.setTime(0, "mm:ss");
						BriefIntroductionBrawnLeftTime.m_labelTimeTxt.text = "--:--";
						GetDynamicInfo();
					}
				}
			}
			// The consume entry is subtracted from InoriStone only when its AwardType is 88.
			if (data.consume.AwardType == 88)
			{
				UserData.Instance.Info.InoriStone -= data.consume.AwardValue;
			}
			UserAbyssData.abyssData.next_energy_cost = data.next_energy_cost;
		}
	}

	public void OnClickTianxuanBlessing()
	{
		UISystem.Instance.CreateWindow("GUI/CrystalAbyss/CrystalAbyssTianxuanBlessings", delegate
		{
		});
	}

	public void OnClickRankReward()
	{
		UISystem.Instance.CreateWindow("GUI/CrystalAbyss/CrystalAbyssRankingAward", delegate(UIWindow layer)
		{
			layer.GetComponent<CrystalAbyssRankingAward>().Init(null);
		});
	}

	public void OnClickBillboard()
	{
		UISystem.Instance.CreateWindow("GUI/CrystalAbyss/CrystalAbyssAdventureChart", delegate
		{
		});
	}

	public void OnClickUnionShop()
	{
		UISystem.Instance.CreateWindow("GUI/CrystalAbyss/CrystalAbyssShop", delegate
		{
		});
	}

	public void OnClickDiary()
	{
		UISystem.Instance.CreateWindow("GUI/CrystalAbyss/CrystalAbyssDiary", delegate
		{
		});
	}

	public void OnClickAbnormalEntry()
	{
		// Opens the window only when the first theme id resolves to skill data, matching the check
		// RefreshData uses to show the entry name.
		if (UserAbyssData.abyssData.theme_ids.Count > 0 && Singleton<SkillDataBase>.Instance.GetSkillData(UserAbyssData.abyssData.theme_ids[0].ToString()) != null)
		{
			UISystem.Instance.CreateWindow("GUI/CrystalAbyss/CrystalAbyssAbnormalEntry");
		}
	}

	public void OnClickShowBriefIntroductionBrawn()
	{
		// The info text is filled with the per-entry consume_energy and the energy_restore value.
		BriefIntroductionBrawnInfo.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_MainBriefBrawnInfo"), UserAbyssData.abyssData.consume_energy.ToString(), UserAbyssData.abyssData.energy_restore.ToString());
		BriefIntroductionBrawn.gameObject.SetActive(value: true);
		BriefIntroductionCrystal.gameObject.SetActive(value: false);
		BriefIntroduction.gameObject.SetActive(value: true);
	}

	public void OnClickShowBriefIntroductionCrystal()
	{
		BriefIntroductionCrystal.gameObject.SetActive(value: true);
		BriefIntroductionBrawn.gameObject.SetActive(value: false);
		BriefIntroduction.gameObject.SetActive(value: true);
	}

	public void OnClickShowBriefIntroduction()
	{
		BriefIntroduction.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// The background travel range is the image height minus the UI root's manual height. With a
	/// manual height of 720, that gives 5040 for the base and 7600 for the top.
	/// </summary>
	public void SetBackgroundMoveBase()
	{
		UIRoot uiRoot = NGUITools.FindInParents<UIRoot>(base.gameObject);
		base_max_y = originalBaseHight - uiRoot.manualHeight;
		top_max_y = originalTopHight - uiRoot.manualHeight;
		float layerCount = UserAbyssData.abyssData.layer_records.records.Count;
		// The list range uses the larger of MaxLevelCount and the real record count. With 140 and
		// 20 records, list_max_y is (140-8)*58 = 7656.
		float trackRowCount = ((MaxLevelCount < layerCount) ? layerCount : MaxLevelCount);
		list_max_y = (trackRowCount - 8f) * 58f;
	}

	private void Update()
	{
		// list_max_y stays 0 until SetBackgroundMoveBase runs, so nothing moves before the first
		// refresh and division by zero is avoided.
		if (list_max_y <= 0f)
		{
			return;
		}
		// The background moves in proportion to the list. A panel at y 696 with list_max_y 7656
		// and base_max_y 5040 gives 696/7656*5040 ≈ 458.2. The result is clamped to the range 0 to
		// base_max_y.
		cur_base_y = m_LayerTempPanel.transform.localPosition.y / list_max_y * base_max_y;
		if (cur_base_y > base_max_y)
		{
			cur_base_y = base_max_y;
		}
		if (cur_base_y < 0f)
		{
			cur_base_y = 0f;
		}
		bg_shuijingshenyuan_base.localPosition = new Vector3(bg_shuijingshenyuan_base.localPosition.x, cur_base_y, bg_shuijingshenyuan_base.localPosition.z);
		cur_top_y = m_LayerTempPanel.transform.localPosition.y / list_max_y * top_max_y;
		if (cur_top_y > top_max_y)
		{
			cur_top_y = top_max_y;
		}
		if (cur_top_y < 0f)
		{
			cur_top_y = 0f;
		}
		bg_shuijingshenyuan_top.localPosition = new Vector3(bg_shuijingshenyuan_top.localPosition.x, cur_top_y, bg_shuijingshenyuan_top.localPosition.z);
		// The up arrow is grayed once the panel is within one row of the top, meaning y is at most
		// 58.
		if (m_LayerTempPanel.transform.localPosition.y - 58f <= 0f)
		{
			// Colors are compared before being assigned, so the sprite is not rewritten every
			// frame.
			if (m_UpSprite.color != new Color(0.3960784f, 0.3960784f, 0.3960784f))
			{
				m_UpSprite.color = new Color(0.3960784f, 0.3960784f, 0.3960784f);
			}
		}
		else if (m_UpSprite.color != new Color(1f, 1f, 1f))
		{
			m_UpSprite.color = new Color(1f, 1f, 1f);
		}
		// The down arrow is grayed when one more step would pass the (count-8)*58 stop used by
		// OnDownBtn.
		if (m_LayerTempPanel.transform.localPosition.y + 58f > (UserAbyssData.abyssData.layer_records.records.Count - 8) * 58)
		{
			if (m_DownSprite.color != new Color(0.3960784f, 0.3960784f, 0.3960784f))
			{
				m_DownSprite.color = new Color(0.3960784f, 0.3960784f, 0.3960784f);
			}
		}
		else if (m_DownSprite.color != new Color(1f, 1f, 1f))
		{
			m_DownSprite.color = new Color(1f, 1f, 1f);
		}
	}
}
