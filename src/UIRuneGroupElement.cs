/*
 * One rune slot, which can be locked, empty or holding a rune id. A held rune is drawn by a
 * RuneObject that is created on first use and then reused. Setting an id unlocks the slot;
 * setLock, whether locking or unlocking, clears the id and hides the rune and the next-level
 * label. A click goes to the parent UIRuneMain's onClick when one is set, and otherwise opens that
 * rune's details.
 */
using UnityEngine;

public class UIRuneGroupElement : MonoBehaviour {

	public string runeId
	{
		get; 
		protected set;
	}

	public int Pos { get; set; }
	
	public Transform m_transParent;
	
	public GameObject m_objLock;

	public GameObject m_objLockFrame;

	public GameObject m_objNormalFrame;

	public StringIDLabel m_labelNextLevel;

	private RuneObject runeObject = null;
	
	public bool isEquiped
	{
		get
		{
			// A slot counts as equipped whenever runeId is non-empty.
			return !string.IsNullOrEmpty(runeId);
		}
	}

	public bool isLock
	{
		get; 
		protected set;
	}
	
	private void Awake()
	{
		// The slot shows as locked from Awake until setLock is called.
		m_objLock.SetActive(true);

		Common.setGrayColor(m_objLockFrame, true);
	}
	
	public void setLock(bool bLock)
	{
        isLock = bLock;
        m_objLock.SetActive(isLock);		
        m_objNormalFrame.SetActive(!isLock);
        m_labelNextLevel.gameObject.SetActive(false);
        if(runeObject) runeObject.gameObject.SetActive(false);
        // Both locking and unlocking clear the id, so setLock(false) leaves an empty slot.
        runeId = null;
	}

	public void SetNextLevel(int level)
	{
		m_labelNextLevel.gameObject.SetActive(true);
		m_labelNextLevel.Format(level.ToString());
	}
	
	public void setRuneID(string id)
	{
		if (isLock)
		{
			// Unlocking first also clears any previous id.
			setLock(false);
		}

		if (string.IsNullOrEmpty(id))
		{
            runeId = null;
            if (runeObject) runeObject.gameObject.SetActive(false);
			return;
		}

        runeId = id;
        UserRuneInfo runeInfo = UserData.Instance.CardGroup.GetUserRuneInfo(runeId.ToString());

        // A missing rune info entry is only logged; the null is still passed on to Init.
        if (runeInfo == null)
        {
            DebugLog.LogError("userruneInfo == null---: " + runeId.ToString());
        }

		if (!runeObject) 
			runeObject = RuneObject.Create(RuneObject.Type.Head, m_transParent);
		runeObject.gameObject.SetActive(true);
		runeObject.Init(runeInfo);
	}
	
	private async void OnClick()
	{
		UIRuneMain rune = GetComponentInParent<UIRuneMain>();
        // A parent handler takes precedence and receives the id even when it is null, which
        // happens for an empty slot.
        if (rune != null && rune.onClick != null)
        {
            rune.onClick(runeId);
            return;
        }

		if (string.IsNullOrEmpty(runeId))
		{
			return;
		}
		
		Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.ClickRune);

		var details = await CardRuneDetailsWindow.ShowUserRune(runeId,CardRuneDetailsWindow.ButtonType.ConfigureDeck);
        // Closing the details with ConfigureDeck sends a message up the hierarchy; a missing
        // receiver is not an error.
        details.onClosed += (CardRuneDetailsWindow.ButtonType btn) =>
	    {
	        if (btn == CardRuneDetailsWindow.ButtonType.ConfigureDeck)
	        {
	            SendMessageUpwards("OnGUIShowRunesSet", SendMessageOptions.DontRequireReceiver);
	        }
	    };
 	}
}
