/*
 * Shows a strip of card or rune views that is dragged sideways, reusing a pool of at most
 * m_n32loopNum views over a longer list of entries. Callers queue entries with addCardElement,
 * then Recenter builds the pool and springs the parent draggable panel to the first entry. Each
 * Update turns the panel's x offset into a fractional entry index, moves views from one end of the
 * pool to the other to follow it, and scales and lifts the views near the middle marker. When drag
 * momentum dies out, the panel springs to the nearest or clicked entry, and the spring's finish
 * re-enables clicks and reports the centred view. Guide scripts steer the strip through
 * CardLoopIWrapper.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CardLoop : MonoBehaviour {

	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}
	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	/// <summary>
	/// Next key handed out by addCardElement, so the keys run 0 to count-1 in the order entries
	/// were added; Clear resets it.
	/// </summary>
	int m_n32CardNum = 0;

	public class EquipStruct
	{
		public bool equip;
		public string id;
	}

	/// <summary>
	/// One logical entry. Its index equals its dictionary key, and pooled views are rebound to
	/// these fields as they are recycled.
	/// </summary>
	private class CardElementStruct
	{
		public GameObject obj;
		public int index;
		public string id;
		public int level;
		public bool isSelect;
		public bool isAlive;
	}

	/// <summary>
	/// Pairs a pooled view with the entry index it currently shows and that entry's resting local
	/// position, which is the index times the cell pitch.
	/// </summary>
	private class TranPostion
	{
		public Transform tran;
		public Vector3 pos;
		public int index;
		public TranPostion(Transform t, Vector3 p, int i)
		{
			tran = t;
			pos = p;
			index = i;
		}
	}

	//检查装备
	public delegate bool OnGUIClickEquip (string id, bool isEquip);
	/// <summary>
	/// Forwarded to by OnRClickRuneEquip only while m_bEnableClick is set.
	/// </summary>
	OnGUIClickEquip m_OnGUIClickEquip;
	//点击查看细节
	public delegate void OnGUISeeDetails (bool bShow);
	OnGUISeeDetails m_OnGUISeeDetails;


	//DraggablePanel
	UIDraggablePanel m_UIDraggablePanel;
	public SpringPanel.OnFinished onFinished;

	//卡片底部panel
	public UIPanel m_cardsBGPanel;
	//循环背景部分的Panel
	public UIPanel m_loopBGPanel;
	//背景两部分的尺寸差
	public float m_fBGPanelWidthAdd;

	//卡片们
	public GameObject m_objCardElement;
	//符文们
	public GameObject m_objRuneElement;
	//好像是重复用的中间
	public Transform m_tranPosMiddle;
	/// <summary>
	/// The middle marker's position in this object's local space; ScaleElement measures centred
	/// views from it.
	/// </summary>
	public Vector3 m_localPosMiddle;
	/// <summary>
	/// World-space x distance used as the unit of the scale curve; ScaleElement recomputes it from
	/// the right and middle markers on every pass.
	/// </summary>
	private float m_scaleLength = 0;
	//右边界
	public Transform m_tranPosRight;
	//右循环处理边界
	public Transform m_tranPosLoopRight;
	//大小和偏移的曲线
	public AnimationCurve m_cardScaleCurve;

	/// <summary>
	/// All entries, keyed 0..count-1; Recenter, LeftLoop and RightLoop read it by index, so the
	/// keys must stay contiguous.
	/// </summary>
	Dictionary<int, CardElementStruct> m_dictCardElementList = new Dictionary<int, CardElementStruct>();
	Dictionary<int, Transform> m_dictElementTransform = new Dictionary<int, Transform>();
	/// <summary>
	/// Live views ordered left to right. LeftLoop and RightLoop rotate this list so it keeps
	/// covering the range m_n32LeftIndex..m_n32RightIndex.
	/// </summary>
	List<TranPostion> m_listElementTransform = new List<TranPostion>();
	
	/// <summary>
	/// Inclusive range of entry indices the pool currently shows; the two values always move
	/// together.
	/// </summary>
	int m_n32LeftIndex = 0;
	int m_n32RightIndex = 0;
	//循环元素总数
	public int m_n32loopNum = 11;
	//在左边保留的元素数量
	public int m_n32LeftHaveNum = 2;
	//元素尺寸
	public float m_f32CellWidth = 136f;
	//Y方向偏移；
	public float m_f32AddY = 15f;

	/// <summary>
	/// The view whose curve value went above 0.5 in the last ScaleElement pass, or null if none
	/// did.
	/// </summary>
	GameObject mCenteredObject;
	public event SelectCardhandle OnSelectCardChange = delegate { };
	public delegate void SelectCardhandle (GameObject obj);
	public GameObject SelectCardObj {
		get {
			return mCenteredObject;
		}
	}

	/// <summary>
	/// Chooses whether views are built and rebound as UICardElement or UIRuneElement; Recenter sets
	/// it.
	/// </summary>
	bool m_bIsCard = true;

	CardsContainer m_objCardsContainer;

	public CardLoopIWrapper m_CardLoopIWrapper;

	/// <summary>
	/// Lets the guide system pause dragging by disabling the target component, and drive the strip
	/// to a named entry.
	/// </summary>
	public class CardLoopIWrapper : IUIWrapper
	{
		MonoBehaviour m_target;
		CardLoop m_CardLoop;
		public CardLoopIWrapper(CardLoop cardLoop, MonoBehaviour target)
		{
			m_target = target;
			m_CardLoop = cardLoop;
		}
		public void Pause()
		{
			m_target.enabled = false;
			// Raised while paused and cleared on Resume.
			m_CardLoop.m_bActivateGuide = true;
		}
		public void Resume()
		{
			m_target.enabled = true;
			m_CardLoop.m_bActivateGuide = false;
		}
		public bool IsPaused()
		{
			return !m_target.enabled;
		}
		/// <summary>
		/// Expects "Kind_id". Clicks are disabled before parsing and come back only when a later
		/// spring finishes.
		/// </summary>
		public void Control(string param)
		{
			m_CardLoop.m_bEnableClick = false;
			// "EquipRune_abc" gives two parts and moves to the lowest-level equipped rune with id
			// abc. A string with no underscore, or with more than one, gives a length other than 2
			// and is ignored.
			string[] paramArray = param.Split(new char[]{'_'},StringSplitOptions.None);
			if(paramArray.Length == 2)
			{
				switch(paramArray[0])
				{
				case "UserCard":
				case "UserRune":
					m_CardLoop.MoveToUserCardRune(paramArray[1]);
					break;
				case "Card":
					m_CardLoop.MoveToCard(paramArray[1],false);
					break;
				case "Rune":
					m_CardLoop.MoveToRune(paramArray[1],false);
					break;
				case "EquipCard":
					m_CardLoop.MoveToCard(paramArray[1],true);
					break;
				case "EquipRune":
					m_CardLoop.MoveToRune(paramArray[1],true);
					break;
				default:
					break;
				}
			}
		}
	}

	/// <summary>
	/// Must run before Update, because every later step reads the draggable panel found on the
	/// parent. The three drag-finished hooks all just arm the momentum check.
	/// </summary>
	void Awake()
	{
		//使用DraggablePanel的Panel
		m_UIDraggablePanel = transform.parent.GetComponent<UIDraggablePanel>();

		m_CardLoopIWrapper = new CardLoopIWrapper(this, m_UIDraggablePanel);

		m_localPosMiddle = transform.InverseTransformPoint(m_tranPosMiddle.position);
		// One cell pitch to the right of the middle marker, converted to world x; ScaleElement
		// overwrites this value later.
		m_scaleLength = transform.TransformPoint(m_localPosMiddle + new Vector3(m_tranBounds.size.x + m_f32CellWidth, 0,0)).x - m_tranPosMiddle.position.x;
		//添加拖到完毕的delegate
		m_UIDraggablePanel.onDragFinished += OnDragFinished;
		//添加水平ScrollBar力度结束的delegate
		if (m_UIDraggablePanel.horizontalScrollBar != null) m_UIDraggablePanel.horizontalScrollBar.onDragFinished += OnDragFinished;
		//添加垂直ScrollBar力度结束的delegate
		if (m_UIDraggablePanel.verticalScrollBar != null) m_UIDraggablePanel.verticalScrollBar.onDragFinished += OnDragFinished;
	}
	public void Init(OnGUIClickEquip ckCard, OnGUISeeDetails seeDet)
	{
		Clear();
		m_OnGUIClickEquip = ckCard;
		m_OnGUISeeDetails = seeDet;
	}
	public void Init(OnGUIClickEquip ckCard, OnGUISeeDetails seeDet, CardsContainer container)
	{
		Clear();
		m_OnGUIClickEquip = ckCard;
		m_OnGUISeeDetails = seeDet;
		m_objCardsContainer = container;
	}
	/// <summary>
	/// Removes every view and entry. Init calls it before it stores the callbacks.
	/// </summary>
	public void Clear()
	{
		for(int i=0;i<transform.childCount;++i)
		{
			Destroy(transform.GetChild(i).gameObject);
		}
		
		// Destroy takes effect only at the end of the frame, so detaching makes childCount zero
		// straight away for code that runs in the same frame.
		transform.DetachChildren();
		
		m_dictCardElementList.Clear();
		m_dictElementTransform.Clear();
		m_listElementTransform.Clear();
		
		m_n32CardNum = 0;
	}

	/// <summary>
	/// Entries get sequential keys, so the call order decides their left-to-right order in the
	/// strip.
	/// </summary>
	public void addCardElement(string id,int level,bool isSelect,bool isAlive = true)
	{
		CardLoop.CardElementStruct elementStruct = new CardLoop.CardElementStruct();
		elementStruct.index = m_n32CardNum;
		elementStruct.id = id;
		elementStruct.level = level;
		elementStruct.isSelect = isSelect;
		elementStruct.isAlive = isAlive;
		m_dictCardElementList.Add(m_n32CardNum,elementStruct);
		m_n32CardNum++;
	}

	/// <summary>
	/// Rebuilds the view pool from the first entries and springs back to entry 0. Call it after all
	/// addCardElement calls.
	/// </summary>
	public void Recenter(bool isCard = true)
	{
		for(int i=0;i<transform.childCount;++i)
		{
			Destroy(transform.GetChild(i).gameObject);
		}

		transform.DetachChildren();

		m_bIsCard = isCard;

		// With 11 loop slots and 30 entries, 11 views are built; with 4 entries, only 4 are built
		// and Update never recycles.
		int viewCount = m_n32loopNum<=m_dictCardElementList.Count?m_n32loopNum: m_dictCardElementList.Count;

		for(int i = 0;i < viewCount;++i)
		{
			CardElementStruct data = m_dictCardElementList[i];
			if(m_bIsCard)
			{
				GameObject cardUI = GameObject.Instantiate(m_objCardElement);
				cardUI.transform.parent = transform;
				cardUI.transform.localPosition = Vector3.zero;
				cardUI.transform.localScale = new Vector3(0.5f,0.5f,1f);
				cardUI.name = "CardElement_"+data.index.ToString();
				UICardElement uicard = cardUI.GetComponent<UICardElement>();
				if(uicard == null)
				{
					uicard = cardUI.AddComponent<UICardElement>();
				}
				uicard.m_OnGUIClickCardEquip = OnRClickRuneEquip;
				uicard.m_OnGUISeeDetails = OnRSeeDetails;
				if(m_objCardsContainer != null)
				{
					// With a container, the card's record is looked up through the container's id
					// mapping instead of passing true.
					uicard.setCard(data.id,data.level,data.isSelect, Singleton<CardDataBase>.Instance.GetCardForID(m_objCardsContainer.GetCardId(data.id)));
				}
				else
				{
					uicard.setCard(data.id,data.level,data.isSelect,true);
					uicard.isalive = data.isAlive;
				}
				if(i==0)
				{
					m_scaleLength = transform.TransformPoint(new Vector3(m_tranBounds.size.x + m_f32CellWidth, 0,0) - m_localPosMiddle).x - m_tranPosMiddle.position.x;
				}
				m_dictElementTransform.Add(i,cardUI.transform);
				// Each view's resting x is its index times the pitch, so view i sits one pitch to
				// the right of view i-1.
				m_listElementTransform.Add(new TranPostion(cardUI.transform,new Vector3((m_tranBounds.size.x + m_f32CellWidth) * i,0,0),i));
			}
			else
			{
				GameObject cardUI = GameObject.Instantiate(m_objRuneElement);
				cardUI.transform.parent = transform;
				cardUI.transform.localPosition = Vector3.zero;
				cardUI.transform.localScale = new Vector3(0.5f,0.5f,1f);
				cardUI.name = "CardElement_"+data.index.ToString();
				UIRuneElement uicard = cardUI.GetComponent<UIRuneElement>();
				if(uicard == null)
				{
					uicard = cardUI.AddComponent<UIRuneElement>();
				}
				uicard.m_OnGUIClickRuneEquip = OnRClickRuneEquip;
				uicard.m_OnGUISeeDetails = OnRSeeDetails;
				uicard.setRune(data.id,data.level,data.isSelect);
				if(i==0)
				{
					m_scaleLength = transform.TransformPoint(m_localPosMiddle + new Vector3(m_tranBounds.size.x + m_f32CellWidth, 0,0)).x - m_tranPosMiddle.position.x;
				}
				m_dictElementTransform.Add(i,cardUI.transform);
				m_listElementTransform.Add(new TranPostion(cardUI.transform,new Vector3((m_tranBounds.size.x + m_f32CellWidth) * i,0,0),i));
			}
		}
		
		// The pool starts out covering entries 0..viewCount-1.
		m_n32LeftIndex = 0;
		m_n32RightIndex = viewCount-1;
		MoveToPanel(0);
	}

	/// <summary>
	/// Entry index chosen by OnClickCard. OnSpringFinished uses it in place of the nearest index,
	/// and MoveToPanel resets it to -1.
	/// </summary>
	int m_n32ClickElement = -1;
	private int m_n32WidthRecord = 0;

	/// <summary>
	/// Runs every frame: it watches the screen width, recycles views, rescales them, and detects
	/// when momentum has ended.
	/// </summary>
	void Update()
	{
		if(Screen.width != m_n32WidthRecord)
		{
			m_n32WidthRecord = Screen.width;
			// The relayout runs on the next tick rather than inside this Update.
			GameClient.Instance.NextTick(ChangeLayout);
		}

		// Recycling only happens when there are more entries than pooled views.
		if(m_listElementTransform.Count > 0 && m_dictCardElementList.Count > m_listElementTransform.Count)
		{
			// The panel moves left as the strip advances, so -movedTimes is the centred index.
			// With a pitch of 150 and x = -420, it is 2.8, which rounds to 3.
			float movedTimes = m_UIDraggablePanel.transform.localPosition.x / (m_tranBounds.size.x + m_f32CellWidth);
			// Keeps the centred index minus m_n32LeftIndex between m_n32LeftHaveNum-1 and
			// m_n32LeftHaveNum. With a keep count of 2, left index 0 and centre 3, one LeftLoop
			// brings the left index to 1 and the loop stops.
			while(Mathf.RoundToInt(-movedTimes) - m_n32LeftIndex > m_n32LeftHaveNum && m_dictCardElementList.ContainsKey(m_n32RightIndex+1))
			{
				LeftLoop();
			}

			// The mirror case: with centre 4 and left index 4, one RightLoop brings the left index
			// to 3.
			while(Mathf.RoundToInt(-movedTimes) - m_n32LeftIndex < m_n32LeftHaveNum - 1 && m_dictCardElementList.ContainsKey(m_n32LeftIndex-1))
			{
				RightLoop();
			}
		}
		ScaleElement();

		// Armed by OnDragFinished; snaps once the drag speed falls to the threshold.
		if(m_bInMomentum)
		{
			if(m_UIDraggablePanel.currentMomentum.magnitude <= m_fVelocityThreshold)
			{
				OnSpringFinished();
			}
		}
	}

	/// <summary>
	/// Moves the leftmost view to one pitch past the rightmost one and rebinds it to entry
	/// m_n32RightIndex+1. The caller makes sure that entry exists.
	/// </summary>
	void LeftLoop()
	{
		Vector3 newPos = m_listElementTransform[m_listElementTransform.Count-1].pos + new Vector3(m_tranBounds.size.x + m_f32CellWidth,0,0);
		Transform moveLeft = m_listElementTransform[0].tran;
		m_listElementTransform.RemoveAt(0);
		moveLeft.localPosition = newPos;
		moveLeft.name = "CardElement_"+(m_n32RightIndex+1).ToString();
		m_listElementTransform.Add(new TranPostion(moveLeft,new Vector3((m_tranBounds.size.x + m_f32CellWidth) * (m_n32RightIndex+1),0,0),(m_n32RightIndex+1)));

		CardElementStruct data = m_dictCardElementList[m_n32RightIndex+1];
		if(m_bIsCard)
		{
			UICardElement element = moveLeft.GetComponent<UICardElement>();
			if(m_objCardsContainer != null)
			{
				element.setCard(data.id,data.level,data.isSelect, Singleton<CardDataBase>.Instance.GetCardForID(m_objCardsContainer.GetCardId(data.id)));
			}
			else
			{
				element.setCard(data.id,data.level,data.isSelect,true);
			}
		}
		else
		{
			moveLeft.GetComponent<UIRuneElement>().setRune(data.id,data.level,data.isSelect);
		}
		m_n32LeftIndex++;
		m_n32RightIndex++;
	}

	/// <summary>
	/// Moves the rightmost view to one pitch before the leftmost one and rebinds it to entry
	/// m_n32LeftIndex-1.
	/// </summary>
	void RightLoop()
	{
		Vector3 newPos = m_listElementTransform[0].pos - new Vector3(m_tranBounds.size.x + m_f32CellWidth,0,0);
		Transform moveRight = m_listElementTransform[m_listElementTransform.Count-1].tran;
		m_listElementTransform.RemoveAt(m_listElementTransform.Count-1);
		moveRight.localPosition = newPos;
		moveRight.name = "CardElement_"+(m_n32LeftIndex-1).ToString();
		m_listElementTransform.Insert(0,new TranPostion(moveRight,new Vector3((m_tranBounds.size.x + m_f32CellWidth) * (m_n32LeftIndex-1),0,0),(m_n32LeftIndex-1)));

		CardElementStruct data = m_dictCardElementList[m_n32LeftIndex-1];
		if(m_bIsCard)
		{
			UICardElement element = moveRight.GetComponent<UICardElement>();
			if(m_objCardsContainer != null)
			{
				element.setCard(data.id,data.level,data.isSelect, Singleton<CardDataBase>.Instance.GetCardForID(m_objCardsContainer.GetCardId(data.id)));
			}
			else
			{
				element.setCard(data.id,data.level,data.isSelect,true);
			}
		}
		else
		{
			moveRight.GetComponent<UIRuneElement>().setRune(data.id,data.level,data.isSelect);
		}
		m_n32LeftIndex--;
		m_n32RightIndex--;
	}

	/// <summary>
	/// Places every pooled view. Views within one cell of the fractional centre are shifted toward
	/// the middle marker, then scaled and raised by the curve. Views to the right rest at their
	/// base position, and views to the left are shifted left by twice the marker's x.
	/// </summary>
	void ScaleElement()
	{
		float movedTimes = m_UIDraggablePanel.transform.localPosition.x / (m_tranBounds.size.x + m_f32CellWidth);
		Vector3 deltaScale = m_vecToScale - m_vecBaseScale;

		float xlength = Mathf.Abs(m_localPosMiddle.x);
		GameObject centeredObject = null;
		float yMax = 0.5f;

		for(int i=0;i<m_listElementTransform.Count;++i)
		{
			// This band is open at both ends, so at most two views fall inside it at any time.
			if(m_listElementTransform[i].index > -movedTimes - 1 && m_listElementTransform[i].index < -movedTimes + 1)
			{
				//缩放
				Vector3 pos = m_listElementTransform[i].pos;
				Vector3 offsetDis = m_localPosMiddle;
				offsetDis.x += m_listElementTransform[i].index * (m_tranBounds.size.x + m_f32CellWidth);
				// When the centre equals the index, x is the marker x plus index times the pitch.
				// Each cell of distance from the centre moves the view by |marker x|.
				pos.x = offsetDis.x - (-movedTimes - m_listElementTransform[i].index) * xlength;
				m_listElementTransform[i].tran.localPosition = pos;

				m_scaleLength = m_tranPosRight.position.x - m_tranPosMiddle.position.x;
				float leftLength = Mathf.Abs(m_listElementTransform[i].tran.position.x - m_tranPosMiddle.position.x);
				// The input is 1 at the middle marker and 0 at the right marker's distance, and it
				// goes negative beyond that.
				float percentage = m_cardScaleCurve.Evaluate((m_scaleLength - leftLength)/m_scaleLength);
				Vector3 scale = percentage * deltaScale;

				m_listElementTransform[i].tran.localScale = m_vecBaseScale + scale;

				//为了UI效果，修改下Y轴偏移
				float YAddBase = m_cardScaleCurve.Evaluate((m_scaleLength - leftLength)/m_scaleLength) * m_f32AddY;
				pos.y += YAddBase;
				m_listElementTransform[i].tran.localPosition = pos;

				// yMax never changes, so the last view in list order whose value is above 0.5
				// becomes the centred object.
				if(percentage > yMax)
				{
					centeredObject = m_listElementTransform[i].tran.gameObject;
				}

			}
			else if(m_listElementTransform[i].index >= -movedTimes + 1)
			{
				//只移动，肯定在右边
				m_listElementTransform[i].tran.localPosition = m_listElementTransform[i].pos;
				m_listElementTransform[i].tran.localScale = m_vecBaseScale;
			}
			else
			{
				//只移动，肯定在左边
				Vector3 pos = m_listElementTransform[i].pos;
				Vector3 offsetDis = m_localPosMiddle;
				offsetDis.x += m_listElementTransform[i].index * (m_tranBounds.size.x + m_f32CellWidth);
				pos.x -= xlength * 2;
				m_listElementTransform[i].tran.localPosition = pos;
				m_listElementTransform[i].tran.localScale = m_vecBaseScale;
			}
		}
		mCenteredObject = centeredObject;
	}

	public void Reposition()
	{
		MoveToPanel(0);
	}

	/// <summary>
	/// Click callback handed to every view. It returns false while clicks are disabled or no
	/// handler is set.
	/// </summary>
	public bool OnRClickRuneEquip(string id,bool isEquip)
	{
		if(!m_bEnableClick)
		{
			return false;
		}
		if(m_OnGUIClickEquip != null)
		{
			return m_OnGUIClickEquip(id,isEquip);
		}
		return false;
	}

	public void OnRSeeDetails(bool bShow)
	{
		if(m_OnGUISeeDetails != null)
		{
			m_OnGUISeeDetails(bShow);
		}
	}

	void OnDragFinished()
	{
		m_bInMomentum = true;
	}

	/// <summary>
	/// Set when a drag ends and cleared in OnSpringFinished.
	/// </summary>
	bool m_bInMomentum = false;

	void OnSpringFinished()
	{
		m_bInMomentum = false;
		m_UIDraggablePanel.currentMomentum =Vector3.zero;
		// With x = -420 and a pitch of 150, the nearest entry is 3; a recorded click overrides it.
		int order = Mathf.RoundToInt(-m_UIDraggablePanel.transform.localPosition.x / (m_tranBounds.size.x + m_f32CellWidth));
		if(m_n32ClickElement != -1)
		{
			order = m_n32ClickElement;
		}
		MoveToPanel(order);
	}

	/// <summary>
	/// Records the logical index of the view that was clicked; it is used when the next momentum
	/// ends.
	/// </summary>
	public void OnClickCard(Transform card)
	{
		for(int i=0;i<m_listElementTransform.Count;++i)
		{
			if(m_listElementTransform[i].tran == card)
			{
				m_n32ClickElement = m_listElementTransform[i].index;
			}
		}
	}

	/// <summary>
	/// Clamps the index to the entry range, then starts a spring toward that entry's offset. The
	/// spring's finish runs both the public onFinished and onCardLoopFinished.
	/// </summary>
	private void MoveToPanel(int index)
	{
		if(index < 0)
		{
			index = 0;
		}
		if(index > m_dictCardElementList.Count - 1)
		{
			index = m_dictCardElementList.Count - 1;
		}
		m_n32ClickElement = -1;
		float local = GetPanelLocalOff(index);
		Vector3 v3Local = m_UIDraggablePanel.transform.localPosition;
		v3Local.x = local;
		SpringPanel sp = SpringPanel.Begin(m_UIDraggablePanel.gameObject, v3Local, springStrength);
		sp.onFinished += onFinished;
		sp.onFinished += onCardLoopFinished;//for guide
	}

	/// <summary>
	/// Same clamping and offset as MoveToPanel, but it jumps at once with no spring and no finish
	/// callbacks.
	/// </summary>
	private void MoveToPanelNow(int index)
	{
		if(index < 0)
		{
			index = 0;
		}
		if(index > m_dictCardElementList.Count - 1)
		{
			index = m_dictCardElementList.Count - 1;
		}
		m_n32ClickElement = -1;
		float local = GetPanelLocalOff(index);
		Vector3 v3Local = m_UIDraggablePanel.transform.localPosition;
		v3Local.x = local;
		m_UIDraggablePanel.transform.localPosition = v3Local;
	}

	/// <summary>
	/// Entry 3 with a pitch of 150 gives -450, so higher indices sit further left.
	/// </summary>
	private float GetPanelLocalOff(int index)
	{
		return -index*(m_tranBounds.size.x + m_f32CellWidth);
	}

	/// <summary>
	/// Springs to the first entry whose id matches, in dictionary order; if nothing matches, it
	/// does nothing.
	/// </summary>
	public void MoveToUserCardRune(string id)
	{
		foreach (CardElementStruct data in m_dictCardElementList.Values)
		{
			if(id == data.id)
			{
				MoveToPanel(data.index);
				break;
			}
		}
	}

	//卡片 + 是否装备，等级为0表示解锁，等级从低到高遍历
	public void MoveToCard(string id, bool bSelect)
	{
		// Among entries whose user card matches and whose equip flag equals bSelect, a level-0
		// card wins at once. Otherwise the lowest level wins, and on a tie the earlier entry is
		// kept. If nothing matches, the strip does not move.
		int n32Index = -1;
		int n32CardLv = int.MaxValue;
		foreach (CardElementStruct data in m_dictCardElementList.Values)
		{
			UserCardInfo d = UserData.Instance.Cards.GetUserCardInfo(data.id);
			if(id == d.CardId && data.isSelect == bSelect)
			{
				// Level 0 stops the search at once.
				if(d.Level == 0)
				{
					n32Index = data.index;
					break;
				}

				if(n32CardLv > d.Level)
				{
					n32CardLv = d.Level;
					n32Index = data.index;
				}
			}
		}
		if(n32Index >= 0)
		{
			MoveToPanel(n32Index);
		}
	}

	//符文 + 是否装备，等级为0表示解锁，等级从低到高遍历
	public void MoveToRune(string id, bool bSelect)
	{
		// Same selection rule as MoveToCard, applied to user runes.
		int n32Index = -1;
		int n32RuneLv = int.MaxValue;
		foreach (CardElementStruct data in m_dictCardElementList.Values)
		{
			UserRuneInfo d = UserData.Instance.Runes.GetUserRuneInfo(data.id);
			if(id == d.RuneId && data.isSelect == bSelect)
			{
				if(d.Level == 0)
				{
					n32Index = data.index;
					break;
				}

				if(n32RuneLv > d.Level)
				{
					n32RuneLv = d.Level;
					n32Index = data.index;
				}
			}
		}
		if(n32Index >= 0)
		{
			MoveToPanel(n32Index);
		}
	}

	/// <summary>
	/// Springs to the first entry flagged as selected, if there is one.
	/// </summary>
	public void MoveToLockCard()
	{
		foreach (CardElementStruct data in m_dictCardElementList.Values)
		{
			if(data.isSelect)
			{
				MoveToPanel(data.index);
				break;
			}
		}
	}

	public bool m_bActivateGuide = false;

	/// <summary>
	/// Sets the equip flag on every entry with this id, then tells the guide system that a card or
	/// rune was clicked. The views keep their old state until they are rebound.
	/// </summary>
	public void OnEquipElement(EquipStruct equipElement)
	{
		foreach (CardElementStruct data in m_dictCardElementList.Values)
		{
			if(data.id == equipElement.id)
			{
				m_dictCardElementList[data.index].isSelect = equipElement.equip;
			}
		}
		if(m_bIsCard)
		{
			Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.ClickCard, m_CardLoopIWrapper);
		}
		else
		{
			Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.ClickRune, m_CardLoopIWrapper);
		}
	}

	public float springStrength = 8f;

	/// <summary>
	/// Momentum magnitude at or below this value ends the drag and triggers the snap.
	/// </summary>
	public float m_fVelocityThreshold = 0.01f;

	/// <summary>
	/// Its x size plus m_f32CellWidth makes the cell pitch used for every position, offset and
	/// index conversion.
	/// </summary>
	Bounds m_tranBounds = new Bounds(Vector3.zero,Vector3.zero);
	//卡片基础大小
	public Vector3 m_vecBaseScale = new Vector3(0.5f,0.5f,1f);
	//卡片最大缩放大小
	public Vector3 m_vecToScale = new Vector3(1f,1f,1f);
	public bool m_bRecenter = true;
	public bool m_bEnableClick = true;
	//卡片选中变化
	private void onCardLoopFinished()
	{
		// Runs when each spring started by MoveToPanel finishes: it unlocks clicks and reports the
		// centred view.
		m_bEnableClick = true;
		OnSelectCardChange(SelectCardObj);
	}
	public float m_f32SphereSize = 0.2f;
	Vector3 m_testPos = Vector3.zero;

	/// <summary>
	/// Skipped when the card background panel is missing or the draggable panel does not clip.
	/// Otherwise it scrolls back to x = 0 and resizes the clip ranges to the loop-right marker.
	/// </summary>
	private void ChangeLayout()
	{
		UIPanel panel = m_UIDraggablePanel.panel;
		if (!m_cardsBGPanel || panel.clipping == UIDrawCall.Clipping.None)
			return;
		// The width is measured in the panel parent's local space, so the clip rectangle runs from
		// 0 to the marker.
		float width = panel.transform.parent.InverseTransformPoint(m_tranPosLoopRight.position).x;

		Vector3 localPos = m_UIDraggablePanel.transform.localPosition;
		localPos.x = 0;
		m_UIDraggablePanel.transform.localPosition = localPos;

		// Centred at half the width, the clip range spans exactly 0..width and is 400 high; the
		// loop background gets the extra m_fBGPanelWidthAdd.
		m_cardsBGPanel.clipRange = panel.clipRange = new Vector4(width*0.5f,0,width,400);
		width += m_fBGPanelWidthAdd;
		m_loopBGPanel.clipRange = new Vector4(width*0.5f,0,width,400);
	}
}
