/*
 * Loads the player's cards, shows them in a scrolling grid that can be filtered by race and star
 * and sorted, and lets the player pick cards and confirm them. Init fetches or receives card JSON
 * and builds m_sumCards. ShowCards files each card into a bucket m_objCards[race-1][star-1].
 * UpdateCards flattens the buckets the filters allow into m_listCards, and ListCycle calls
 * callback for each visible line to feed a CardLine. The same CardShowSimple objects sit in
 * m_sumCards, the buckets and m_listCards, so a selected flag set through a line is seen by
 * selectedCount and OnClickConfirm. Awake must run before Init, and inited stays false until Init
 * finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;

public class SelectCards : UIMessageBox
{
	/// <summary>
	/// Modes chosen in Init. Each sets the selection limits, the title, the grid size and whether
	/// the bottom confirm panel shows.
	/// </summary>
	public enum ContentType
	{
		SelectedNomal,
		Meditate,
		FightSelect,
		RevertConfirm
	}

	/// <summary>
	/// Number of star buckets per race; a card's Star value minus one indexes its bucket.
	/// </summary>
	public const int MAX_STARS = 6;

	public StringIDLabel m_racelabel;

	public StringIDLabel m_starlabel;

	public StringIDLabel m_orderlabel;

	public StringIDLabel m_TitleLabel;

	public UILabel m_labelCount;

	public GameObject BigGrid;

	public GameObject SmallGrid;

	public GameObject BottomPanel;

	public UILabel ConfirmButtonLabel;

	public UITexture ConfirmButtonBg;

	[Space(10f)]
	public UILabel ExtendAmountLabel;

	public UILabel ExtendSelectedLabel;

	public GameObject ExtendConsArea;

	public GameObject m_pobjMindfulMeditation;

	public UISprite m_sprTick;

	public UILabel m_washskillNum;

	public GameObject m_MindfulMeditationBtn;

	public GameObject m_MeditationBtn;
	
	/// <summary>
	/// Display record for one owned card. It is created in Init, and abstractCards fills level,
	/// atk, cost and stamina from the card table each time the list is rebuilt.
	/// </summary>
	public class CardShowSimple
	{
		public string user_card_id;

		public string card_id;

		public bool enable;

		public int level;

		public int cost;

		public int stamina;

		public int atk;

		public string skill_new;

		public int wash;

		public bool selected;

		public bool showDetail;
	}

	/// <summary>
	/// The four comparers sort ascending by subtracting one field from the other; a negative result
	/// puts x first. Descending orders are made by reversing afterwards.
	/// </summary>
	public class LevelCompare : IComparer<CardShowSimple>
	{
		public int Compare(CardShowSimple x, CardShowSimple y)
		{
			return x.level - y.level;
		}
	}

	public class CostCompare : IComparer<CardShowSimple>
	{
		public int Compare(CardShowSimple x, CardShowSimple y)
		{
			return x.cost - y.cost;
		}
	}

	public class AtkCompare : IComparer<CardShowSimple>
	{
		public int Compare(CardShowSimple x, CardShowSimple y)
		{
			return x.atk - y.atk;
		}
	}

	public class StaminaCompare : IComparer<CardShowSimple>
	{
		public int Compare(CardShowSimple x, CardShowSimple y)
		{
			return x.stamina - y.stamina;
		}
	}

	/// <summary>
	/// Pairs the static card definition with the display record, which is shared by reference, and
	/// a copy of its enable flag.
	/// </summary>
	public struct CardItem
	{
		public CardData info;

		public bool enable;

		public CardShowSimple simple;
	}

	/// <summary>
	/// Per-race arrays holding one list per star. Awake places them in m_objCards with Kingdom at
	/// index 0, so race id 1 reaches Kingdom through race - 1.
	/// </summary>
	private List<CardItem>[] m_objForest;

	private List<CardItem>[] m_objHell;

	private List<CardItem>[] m_objSavage;

	private List<CardItem>[] m_objKingdom;

	private List<CardItem>[] m_objMozu;

	private List<CardItem>[] m_objShenzu;

	private List<CardItem>[][] m_objCards = new List<CardItem>[6][];

	/// <summary>
	/// Number of card slots in one line prefab, read in Awake from the CardLine's m_objs array.
	/// </summary>
	private int m_nCountInLine;

	/// <summary>
	/// Filter ids taken from the selection boxes: 0 means all, and 1..6 index a race or star.
	/// m_SelectLevelID indexes m_strOrder.
	/// </summary>
	private int m_SelectRaceID;

	private int m_SelectStarID;

	private int m_SelectLevelID;

	/// <summary>
	/// Cards currently shown, after filtering and sorting. m_sumCards keeps every loaded card and
	/// is the source for the counts and for confirmation.
	/// </summary>
	private List<CardShowSimple> m_listCards = new List<CardShowSimple>();

	private List<CardShowSimple> m_sumCards;

	/// <summary>
	/// Label string ids whose array index is the id passed back by the selection box; index 0 is
	/// the "all" entry.
	/// </summary>
	private string[] m_strRecordRaceClass = new string[7];

	private string[] m_strRecordStarClass = new string[6];

	private string[] m_strOrder = new string[8];

	private IComparer<CardShowSimple> m_levelComparer = new LevelCompare();

	private IComparer<CardShowSimple> m_costComparer = new CostCompare();

	private IComparer<CardShowSimple> m_atkComparer = new AtkCompare();

	private IComparer<CardShowSimple> m_staminaCompare = new StaminaCompare();

	/// <summary>
	/// Maps a line index to the CardLine that callback last filled. The single-select modes use it
	/// to clear other selections, and it is emptied on every rebuild.
	/// </summary>
	private Dictionary<int, CardLine> m_cardLines = new Dictionary<int, CardLine>();

	/// <summary>
	/// Set only at the end of Init, so label updates triggered while Init is still setting up do
	/// nothing.
	/// </summary>
	private bool inited;

	/// <summary>
	/// The setter also rewrites the selected-count label. A value of -1 lifts the cap in
	/// checkEnableSelected.
	/// </summary>
	public int MaxSelectedCount
	{
		get
		{
			return maxSelectedCount;
		}
		set
		{
			maxSelectedCount = value;
			SetSelectedCountLabel();
		}
	}

	public int MinSelectedCount { get; set; } = 1;


	/// <summary>
	/// Counts over m_sumCards rather than m_listCards, so selected cards hidden by a filter still
	/// count toward the limits.
	/// </summary>
	private int selectedCount
	{
		get
		{
			return m_sumCards.Count((CardShowSimple m) => m.selected);
		}
	}

	public int CardSumCount
	{
		get
		{
			return m_sumCards.Count;
		}
	}

	public int CardEnableCount
	{
		get
		{
			return m_sumCards.Count((CardShowSimple c) => c.enable);
		}
	}

	/// <summary>
	/// Stored only in the label text; reading parses it, so any non-numeric text makes int.Parse
	/// throw.
	/// </summary>
	public int NeedConCount
	{
		get
		{
			return int.Parse(ExtendAmountLabel.text);
		}
		set
		{
			ExtendAmountLabel.text = value.ToString();
		}
	}

	private Vector4 clipRange;

	private int m_lineCount;

	private ListCycle listCycle;

	private ContentType contentType;

	private bool enableSelected;

	private bool allCardEnable;

	private bool setMapCardCount;

	private int maxSelectedCount;

	private bool showDisable = true;

	private bool showDetailIcon;

	private Func<CardShowSimple, CardShowSimple> m_FilliterCallback;

    /// <summary>
    /// The flag has no field of its own; it is the active state of the tick sprite.
    /// </summary>
    public bool isMindfulMeditation
    {
        get
        {
            return this.m_sprTick.gameObject.activeSelf;
        }
        set
        {
			m_sprTick.gameObject.SetActive(value);
        }
    }
	private int washskillNum;

    /// <summary>
    /// Raised by OnClickConfirm with the selected cards in m_sumCards order.
    /// </summary>
    public event Action<SelectCards, CardShowSimple[]> OnConfirm;

	/// <summary>
	/// Asks the server for the user's cards, then builds the view from the returned "UserCards"
	/// array. InitFinishedCallback runs only after the view is built.
	/// </summary>
	public void Init(ContentType contentType, bool isSetMapCardCount = false, Func<CardShowSimple, CardShowSimple> FilliterCallBack = null, Action InitFinishedCallback = null)
	{
		setMapCardCount = isSetMapCardCount;
		GameServer.Instance.Request("evilWave.php?do=GetUserCardInfo", null, delegate(GameServer.Response ret)
		{
			Init(ret.Data["UserCards"], contentType, FilliterCallBack);
			if (InitFinishedCallback != null)
			{
				InitFinishedCallback();
			}
		});
	}

	/// <summary>
	/// Configures the window for the mode, turns every JSON entry into a CardShowSimple passed
	/// through the filter callback, and shows them. A card is enabled when its Status is "1", or in
	/// any case when the mode sets allCardEnable.
	/// </summary>
	public void Init(JsonData data, ContentType contentType, Func<CardShowSimple, CardShowSimple> FilliterCallBack = null)
	{
		m_FilliterCallback = ((FilliterCallBack == null) ? new Func<CardShowSimple, CardShowSimple>(DefaultFilliterCallback) : FilliterCallBack);
		this.contentType = contentType;
		switch (contentType)
		{
		case ContentType.SelectedNomal:
			enableSelected = false;
			MaxSelectedCount = 0;
			allCardEnable = false;
			m_TitleLabel.stringID = "EvilWave_SelectedPlayers";
			
			m_pobjMindfulMeditation.gameObject.SetActive(false);

			BigGrid.SetActive(true);
			SmallGrid.SetActive(false);
			// The grid chosen here is the one ListCycle fills, so it must match the grid made
			// active just above.
			listCycle.m_objGrids = BigGrid.GetComponentInChildren<UIGrid>();
			BottomPanel.SetActive(false);
			showDetailIcon = false;
			break;
		case ContentType.Meditate:
            
            enableSelected = true;
            MaxSelectedCount = 1;
            MinSelectedCount = 1;
            allCardEnable = true;
            m_TitleLabel.stringID = "EvilWave_CurrectMember";
            ConfirmButtonLabel.GetComponent<StringIDLabel>().stringID = "EvilWave_Confirm_Meditate";

			m_pobjMindfulMeditation.gameObject.SetActive(true);

            //显示技能洗炼道具数量
            washskillNum = Singleton<EvilWaveDataCenter>.Instance.ConsumePropInfos.WashSkillPropNum ;
			m_washskillNum.text = washskillNum.ToString();
            BigGrid.SetActive(false);
	        SmallGrid.SetActive(true);
	        listCycle.m_objGrids = SmallGrid.GetComponentInChildren<UIGrid>();
	        BottomPanel.SetActive(true);
            showDetailIcon = true;
            
            break;

            
        case ContentType.RevertConfirm:
			BigGrid.SetActive(false);
			SmallGrid.SetActive(true);
			enableSelected = true;
			allCardEnable = false;
			MaxSelectedCount = 1;
			MinSelectedCount = 1;
			m_TitleLabel.stringID = "EvilWave_TireMember";
			ConfirmButtonLabel.GetComponent<StringIDLabel>().stringID = "EvilWave_Confirm_Revert";
			m_pobjMindfulMeditation.gameObject.SetActive(false);
			listCycle.m_objGrids = SmallGrid.GetComponentInChildren<UIGrid>();
			BottomPanel.SetActive(true);
			showDetailIcon = true;
			break;
		// This mode does not set MaxSelectedCount or MinSelectedCount, so the caller's values
		// apply. It is the only mode that sets showDisable to false.
		case ContentType.FightSelect:
			enableSelected = true;
			allCardEnable = false;
			showDisable = false;
			m_TitleLabel.stringID = "EvilWave_CurrectMember";
			BigGrid.SetActive(false);
			SmallGrid.SetActive(true);
			ConfirmButtonLabel.GetComponent<StringIDLabel>().stringID = "agree";
			m_pobjMindfulMeditation.gameObject.SetActive(false);			
			listCycle.m_objGrids = SmallGrid.GetComponentInChildren<UIGrid>();
			BottomPanel.SetActive(true);
			ExtendSelectedLabel.gameObject.SetActive(true);
			ExtendConsArea.SetActive(false);
			showDetailIcon = true;
			break;
        }
        // The list is rebuilt on each call. Cards are added to the buckets in ShowCards, which
        // does not empty them first.
        m_sumCards = new List<CardShowSimple>();
		for (int i = 0; i < data.Count; i++)
		{
			// In RevertConfirm, cards whose Status is "1" are skipped. Every card listed there is
			// therefore disabled, and the count label shows the sum over the sum.
			if (contentType != ContentType.RevertConfirm || !(data[i]["Status"].ToString() == "1"))
			{
				// The callback's return value is what gets stored, so it may change the record or
				// replace it.
				m_sumCards.Add(m_FilliterCallback(new CardShowSimple
				{
					card_id = data[i]["CardId"].ToString(),
					user_card_id = data[i]["UserCardId"].ToString(),
					level = 15,
					skill_new = data[i]["SkillNew"].ToString(),
					wash = int.Parse(data[i]["WashTime"].ToString()),
					enable = (allCardEnable || data[i]["Status"].ToString() == "1"),
					showDetail = showDetailIcon
				}));
			}
		}
		ShowCards(m_sumCards);
		// Map-wide card counts are written only when the caller asked for them, and never in
		// RevertConfirm.
		if (setMapCardCount && contentType != ContentType.RevertConfirm)
		{
			SetMapCardCountData(m_sumCards);
		}
		inited = true;
	}

	private CardShowSimple DefaultFilliterCallback(CardShowSimple card)
	{
		return card;
	}

	private void SetMapCardCountData(IEnumerable<CardShowSimple> cards)
	{
		Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.EnableCardCount = cards.Count((CardShowSimple c) => c.enable);
		Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.SumCardCount = cards.Count();
	}

	/// <summary>
	/// Prepares the data that ShowCards and UpdateCards index into: the line width, the filter
	/// label ids, the order labels and six races of six star lists. StartLoading here is paired
	/// with OnLoadOK in ShowCards.
	/// </summary>
	private void Awake()
	{
		listCycle = GetComponent<ListCycle>();
		if (m_labelCount != null)
		{
			m_labelCount.gameObject.SetActive(true);
		}
		m_nCountInLine = listCycle.m_objPrefab.GetComponent<CardLine>().m_objs.Length;
		m_SelectRaceID = 0;
		m_SelectStarID = 0;
		m_strRecordRaceClass[0] = "all_races";
		m_strRecordRaceClass[1] = "kindom";
		m_strRecordRaceClass[2] = "senlin";
		m_strRecordRaceClass[3] = "manghuan";
		m_strRecordRaceClass[4] = "hell";
		m_strRecordRaceClass[5] = "mozu";
		m_strRecordRaceClass[6] = "shenzu";
		m_strRecordStarClass[0] = "allStartLv";
		m_strRecordStarClass[1] = "startLv_1";
		m_strRecordStarClass[2] = "startLv_2";
		m_strRecordStarClass[3] = "startLv_3";
		m_strRecordStarClass[4] = "startLv_4";
		m_strRecordStarClass[5] = "startLv_5";
		m_strOrder[0] = "按强化等级从低到高";
		m_strOrder[1] = "按强化等级从高到低";
		m_strOrder[2] = "按攻击力从低到高";
		m_strOrder[3] = "按攻击力从高到低";
		m_strOrder[4] = "按体力从低到高";
		m_strOrder[5] = "按体力从高到低";
		m_strOrder[6] = "按COST从低到高";
		m_strOrder[7] = "按COST从高到低";
		m_objKingdom = new List<CardItem>[MAX_STARS];
		m_objForest = new List<CardItem>[MAX_STARS];
		m_objSavage = new List<CardItem>[MAX_STARS];
		m_objHell = new List<CardItem>[MAX_STARS];
		m_objMozu = new List<CardItem>[MAX_STARS];
		m_objShenzu = new List<CardItem>[MAX_STARS];
		for (int i = 0; i < MAX_STARS; i++)
		{
			m_objKingdom[i] = new List<CardItem>();
			m_objForest[i] = new List<CardItem>();
			m_objSavage[i] = new List<CardItem>();
			m_objHell[i] = new List<CardItem>();
			m_objMozu[i] = new List<CardItem>();
			m_objShenzu[i] = new List<CardItem>();
		}
		m_objCards[0] = m_objKingdom;
		m_objCards[1] = m_objForest;
		m_objCards[2] = m_objSavage;
		m_objCards[3] = m_objHell;
		m_objCards[4] = m_objMozu;
		m_objCards[5] = m_objShenzu;
		UISystem.Instance.StartLoading(base.gameObject);
	}

	/// <summary>
	/// Walks the input from last to first, so each bucket holds its cards in reverse input order
	/// before sorting. Race and Star must parse to 1..6, or the bucket index falls outside the
	/// arrays.
	/// </summary>
	public void ShowCards(IEnumerable<CardShowSimple> cardIds)
	{
		if (cardIds == null)
		{
			return;
		}
		UISystem.Instance.OnLoadOK(base.gameObject);
		for (int i = cardIds.Count() - 1; i >= 0; i--)
		{
			CardItem item;
			item.info = Singleton<CardDataBase>.Instance.GetCardForID(cardIds.ElementAt(i).card_id);
			item.enable = cardIds.ElementAt(i).enable;
			item.simple = cardIds.ElementAt(i);
			m_objCards[int.Parse(item.info.Race) - 1][item.info.Star - 1].Add(item);
		}
		// The final call with null only sets the confirm button's initial enabled look; it selects
		// nothing.
		UpdateCards();
		listCycle.Init(m_lineCount, callback);
		CardLine_OnClickCard(null);
	}

	private void callback(int index, GameObject lineObject)
	{
		int cardsInLine = Mathf.Clamp(m_listCards.Count - index * m_nCountInLine, 0, m_nCountInLine);
		if (cardsInLine < 1)
		{
			return;
		}
		CardShowSimple[] lineCards = new CardShowSimple[cardsInLine];
		for (int i = 0; i < cardsInLine; i++)
		{
			lineCards[i] = m_listCards[index * m_nCountInLine + i];
		}
		CardLine cardLine = lineObject.GetComponent<CardLine>();
		m_cardLines[index] = cardLine;
		cardLine.OnClickCard += CardLine_OnClickCard;
		cardLine.Init(lineCards, checkEnableSelected);
	}

	/// <summary>
	/// Runs after a card click and once from ShowCards. The confirm button is dimmed and its
	/// message and sound are disabled while fewer than MinSelectedCount cards are selected.
	/// </summary>
	private void CardLine_OnClickCard(CardShowSimple clickedCard)
	{
		if (enableSelected)
		{
			if (selectedCount < MinSelectedCount)
			{
				ConfirmButtonBg.alpha = 0.5f;
				ConfirmButtonLabel.alpha = 0.5f;
				ConfirmButtonBg.GetComponent<UIButtonMessage>().enabled = false;
				ConfirmButtonBg.GetComponent<UIButtonSound>().enabled = false;
			}
			else
			{
				ConfirmButtonBg.alpha = 1f;
				ConfirmButtonLabel.alpha = 1f;
				ConfirmButtonBg.GetComponent<UIButtonMessage>().enabled = true;
				ConfirmButtonBg.GetComponent<UIButtonSound>().enabled = true;
			}
			if (contentType == ContentType.FightSelect)
			{
				SetSelectedCountLabel();
			}
			else if (contentType == ContentType.Meditate || contentType == ContentType.RevertConfirm)
			{
				// Single-select modes: once a card becomes selected, every other card's flag is
				// cleared in the data and in every CardLine recorded so far.
				if (clickedCard != null && clickedCard.selected)
				{
					foreach (CardShowSimple card in m_sumCards)
					{
						if (card != clickedCard)
						{
							card.selected = false;
						}
					}
					foreach (KeyValuePair<int, CardLine> lineEntry in m_cardLines)
					{
						lineEntry.Value.UnSelectOther(new List<CardShowSimple>
						{
							clickedCard
						});
					}
				}
			}
		}
	}

	private void SetSelectedCountLabel()
	{
		if (inited)
		{
			ExtendSelectedLabel.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("EvilWave_SelectCard_SelectCount_Tip"), selectedCount.ToString(), MaxSelectedCount.ToString());
		}
	}

	/// <summary>
	/// Passed to each CardLine to decide whether another card may be selected. Meditate and
	/// RevertConfirm always allow it, because the click handler then clears the earlier choice.
	/// Other modes need selection enabled and either no cap (-1) or a count below the cap.
	/// </summary>
	private bool checkEnableSelected()
	{
		if (contentType == ContentType.RevertConfirm || contentType == ContentType.Meditate)
		{
			return true;
		}
		return enableSelected && (MaxSelectedCount == -1 || selectedCount < MaxSelectedCount);
	}

	/// <summary>
	/// race and star are 1-based. Each card added is given level 15 and the attack and HP entries
	/// at index 15 of its definition, along with its cost.
	/// </summary>
	private int abstractCards(int race, int star)
	{
		int result = 0;
		int totalCount = 0;
		for (int i = 0; i < m_objCards.Length; i++)
		{
			for (int j = 0; j < m_objCards[i].Length; j++)
			{
				totalCount += m_objCards[i][j].Count;
			}
		}
		// Adds the matching bucket to m_listCards and returns how many of those were enabled. The
		// total counted into totalCount above is not part of the result. With showDisable false
		// (FightSelect), disabled cards are left out of the list entirely.
		for (int k = 0; k < m_objCards[race - 1][star - 1].Count; k++)
		{
			if (showDisable || m_objCards[race - 1][star - 1][k].enable)
			{
				CardShowSimple cardShowSimple = m_objCards[race - 1][star - 1][k].simple;
				cardShowSimple.enable = m_objCards[race - 1][star - 1][k].enable;
				cardShowSimple.level = 15;
				cardShowSimple.atk = m_objCards[race - 1][star - 1][k].info.AttackArray[15];
				cardShowSimple.cost = m_objCards[race - 1][star - 1][k].info.Cost;
				cardShowSimple.stamina = m_objCards[race - 1][star - 1][k].info.HpArray[15];
				if (cardShowSimple.enable)
				{
					result++;
				}
				m_listCards.Add(cardShowSimple);
			}
		}
		return result;
	}

	/// <summary>
	/// Rebuilds m_listCards from the buckets the current race and star filters allow, updates the
	/// count label and works out how many lines ListCycle needs.
	/// </summary>
	private void UpdateCards()
	{
		m_cardLines.Clear();
		m_listCards.Clear();
		int enabledCount = 0;
		if (m_SelectRaceID != 0)
		{
			if (m_SelectStarID != 0)
			{
				enabledCount += abstractCards(m_SelectRaceID, m_SelectStarID);
			}
			else
			{
				// The race-only branch covers stars 1..6, like the loops below cover races and
				// stars 1..6.
				for (int i = 0; i < MAX_STARS; i++)
				{
					enabledCount += abstractCards(m_SelectRaceID, i + 1);
				}
			}
		}
		else if (m_SelectStarID != 0)
		{
			// The star-only branch covers races 1..6.
			for (int j = 0; j < 6; j++)
			{
				enabledCount += abstractCards(j + 1, m_SelectStarID);
			}
		}
		else
		{
			// The unfiltered branch takes races 1..6 with stars 1..6.
			for (int k = 0; k < 6; k++)
			{
				for (int l = 0; l < MAX_STARS; l++)
				{
					enabledCount += abstractCards(k + 1, l + 1);
				}
			}
		}
		if (m_labelCount != null)
		{
			if (contentType == ContentType.RevertConfirm)
			{
				m_labelCount.text = CardSumCount + "/" + CardSumCount;
			}
			else
			{
				m_labelCount.text = CardEnableCount + "/" + CardSumCount;
			}
		}
		// Each rebuild resets the list to level order, and m_SelectLevelID and the order label
		// follow it.
		m_listCards.Sort(m_levelComparer);
		if (m_SelectLevelID != 0)
		{
			m_SelectLevelID = 0;
			m_orderlabel.stringID = m_strOrder[0];
		}
		// Rounds up the number of lines, e.g. 11 cards at 5 per line gives ceil(2.2) = 3.
		m_lineCount = Mathf.CeilToInt(m_listCards.Count / (float)m_nCountInLine);
	}

	private void OnBackButton()
	{
		UISystem.Instance.Backward(base.gameObject, null);
	}

	/// <summary>
	/// Each of these handlers rebuilds with the current filter ids, which none of them change, and
	/// then reloads the scroll list.
	/// </summary>
	private void OnClickHell()
	{
		m_listCards.Clear();
		UpdateCards();
		listCycle.Init(m_lineCount, callback);
	}

	private void OnClickKingdomOnClickRaceClass()
	{
		m_listCards.Clear();
		UpdateCards();
		listCycle.Init(m_lineCount, callback);
	}

	private void OnClickSavage()
	{
		m_listCards.Clear();
		UpdateCards();
		listCycle.Init(m_lineCount, callback);
	}

	private void OnClickForest()
	{
		m_listCards.Clear();
		UpdateCards();
		listCycle.Init(m_lineCount, callback);
	}

	/// <summary>
	/// Opens a shared selection box listing every race label with its index as id. The box
	/// preselects the current race and reports the choice to OnClickRecordRaceClass.
	/// </summary>
	private void OnClickRaceClass()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Medium, delegate(UIMessageBox layer)
		{
			SelectGroup selectGroup = layer.GetComponent<SelectGroup>();
			for (int i = 0; i < m_strRecordRaceClass.Length; i++)
			{
				selectGroup.AddElement(m_strRecordRaceClass[i], i);
			}
			selectGroup.setSelectElement(m_SelectRaceID);
			selectGroup.ShowGroup(OnClickRecordRaceClass);
		});
	}

	private void OnClickStarClass()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Medium, delegate(UIMessageBox layer)
		{
			SelectGroup selectGroup = layer.GetComponent<SelectGroup>();
			for (int i = 0; i < m_strRecordStarClass.Length; i++)
			{
				selectGroup.AddElement(m_strRecordStarClass[i], i);
			}
			selectGroup.setSelectElement(m_SelectStarID);
			selectGroup.ShowGroup(OnClickRecordStarClass);
		});
	}

	private void OnClickCardLevel()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Medium, delegate(UIMessageBox layer)
		{
			SelectGroup selectGroup = layer.GetComponent<SelectGroup>();
			for (int i = 0; i < m_strOrder.Length; i++)
			{
				selectGroup.AddElement(m_strOrder[i], i);
			}
			selectGroup.setSelectElement(m_SelectLevelID);
			selectGroup.ShowGroup(OnClickLevelOrder);
		});
	}

	/// <summary>
	/// The cast to uint makes negative ids fail the check, so only ids 0..6 rebuild. The GC call
	/// runs whatever the id.
	/// </summary>
	private void selectRace(int id)
	{
		GameClient.Instance.GC(false);
		if ((uint)id <= 6u)
		{
			m_listCards.Clear();
			UpdateCards();
			listCycle.Init(m_lineCount, callback);
		}
	}

	private void OnClickRecordRaceClass(int id)
	{
		if (id != m_SelectRaceID)
		{
			// The id has to be stored before selectRace, because UpdateCards reads m_SelectRaceID.
			m_SelectRaceID = id;
			selectRace(id);
			switch (id)
			{
			case 0:
				m_racelabel.stringID = "all_races";
				break;
			case 1:
				m_racelabel.stringID = "kindom";
				break;
			case 2:
				m_racelabel.stringID = "senlin";
				break;
			case 3:
				m_racelabel.stringID = "manghuan";
				break;
			case 4:
				m_racelabel.stringID = "hell";
				break;
			case 5:
				m_racelabel.stringID = "mozu";
				break;
			case 6:
				m_racelabel.stringID = "shenzu";
				break;
			default:
				m_racelabel.stringID = "all_races";
				break;
			}
		}
	}

	private void OnClickRecordStarClass(int id)
	{
		if (id == m_SelectStarID)
		{
			return;
		}
		// Stored before the rebuild, which reads m_SelectStarID. Ids 0..5, the ones the box
		// offers, rebuild with the current race and set the star label.
		m_SelectStarID = id;
		switch (id)
		{
		case 0:
			selectRace(m_SelectRaceID);
			m_starlabel.stringID = "allStartLv";
			break;
		case 1:
			selectRace(m_SelectRaceID);
			m_starlabel.stringID = "startLv_1";
			break;
		case 2:
			selectRace(m_SelectRaceID);
			m_starlabel.stringID = "startLv_2";
			break;
		case 3:
			selectRace(m_SelectRaceID);
			m_starlabel.stringID = "startLv_3";
			break;
		case 4:
			selectRace(m_SelectRaceID);
			m_starlabel.stringID = "startLv_4";
			break;
		case 5:
			selectRace(m_SelectRaceID);
			m_starlabel.stringID = "startLv_5";
			break;
		}
	}

	private void OnClickLevelOrder(int id)
	{
		if (id == m_SelectLevelID)
		{
			return;
		}
		// Keeps the previous order so a descending sort can skip re-sorting when the list is
		// already ascending by the same key, e.g. going from 2 to 3 only reverses. This relies on
		// m_listCards not having been re-sorted since that order was chosen.
		int previousOrderID = m_SelectLevelID;
		m_SelectLevelID = id;
		// Even ids sort ascending by level, attack, stamina and cost in turn; the following odd id
		// gives the same key descending. Only the order of m_listCards changes, so the line count
		// stays valid.
		switch (id)
		{
		case 0:
			m_listCards.Sort(m_levelComparer);
			break;
		case 1:
			if (previousOrderID != 0)
			{
				m_listCards.Sort(m_levelComparer);
			}
			m_listCards.Reverse();
			break;
		case 2:
			m_listCards.Sort(m_atkComparer);
			break;
		case 3:
			if (previousOrderID != 2)
			{
				m_listCards.Sort(m_atkComparer);
			}
			m_listCards.Reverse();
			break;
		case 4:
			m_listCards.Sort(m_staminaCompare);
			break;
		case 5:
			if (previousOrderID != 4)
			{
				m_listCards.Sort(m_staminaCompare);
			}
			m_listCards.Reverse();
			break;
		case 6:
			m_listCards.Sort(m_costComparer);
			break;
		case 7:
			if (previousOrderID != 6)
			{
				m_listCards.Sort(m_costComparer);
			}
			m_listCards.Reverse();
			break;
		default:
			return;
		}
		m_orderlabel.stringID = m_strOrder[id];
		listCycle.Init(m_lineCount, callback);
	}

	public void CloseSelf()
	{
		Confirm();
	}

	/// <summary>
	/// Fires only when at least MinSelectedCount cards are selected and a handler is attached.
	/// </summary>
	public void OnClickConfirm()
	{
		if (selectedCount >= MinSelectedCount && this.OnConfirm != null)
		{
			this.OnConfirm(this, m_sumCards.Where((CardShowSimple m) => m.selected).ToArray());
		}
	}

	/// <summary>
	/// Toggles the meditation option and swaps which of the two buttons is visible.
	/// </summary>
	private void OnClickMindfulMeditation()
    {
		isMindfulMeditation = !isMindfulMeditation;

		
		string index = Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.X.ToString();
        string index1 = Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData.X.ToString();//挑战关卡数
        // The key is built from the current section's X value. Because it is written before the
        // tip box opens, the tip shows only the first time the option is turned on for each key.
        string key = index + "-"+index1 + "-Meditation";

        if (isMindfulMeditation)
        {
			m_MeditationBtn.SetActive(false);
			m_MindfulMeditationBtn.SetActive(true);
		}
		else {
			m_MindfulMeditationBtn.SetActive(false);
			m_MeditationBtn.SetActive(true);
		}

        if (isMindfulMeditation && !PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.SetString(key, "1");
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeBoxPrefab", UILayer.ZOrder.Layer_MessageBox_Medium, delegate(UIMessageBox layer)
            {
                string tipsStr = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("EvilWave_MindfulMeditationTips"), washskillNum.ToString());
                PropConsumeBox propConsumeBox = layer.GetComponent<PropConsumeBox>();
				// The icon position depends on the client language, with a separate position for
				// "en".
				propConsumeBox.m_texPropIcon.gameObject.transform.localPosition = new Vector3(144.0f, 21.0f, propConsumeBox.m_texPropIcon.transform.localPosition.z);
				if (GameClient.Instance.m_strLanguage == "en")
				{
					propConsumeBox.m_texPropIcon.gameObject.transform.localPosition = new Vector3(110.0f, 21.0f, propConsumeBox.m_texPropIcon.transform.localPosition.z);
				}
				propConsumeBox.Init(tipsStr, "507", true, "", "", delegate (int ret)
                {
                });
            });
        }

    }
}
