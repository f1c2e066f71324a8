/*
 * Holds one slot of a rune strip that is locked, empty or holding a rune. setLock always empties
 * the slot while swapping the lock and normal frames, and setRuneID unlocks a locked slot before
 * showing the rune. The rune is drawn by a head-size RuneObject created once under
 * m_transRuneParent. A click goes to the parent UIRunePlaceMain's onClick when set; otherwise it
 * opens the rune details window and sends OnGUIUnEquipRune upwards if the window closes with
 * unequip.
 */
using UnityEngine;

public class UIRunePlaceElement : MonoBehaviour {

	void Awake()
	{
		Common.setGrayColor(m_objLockFrame, true);
	}

	int m_n32Pos = -1;
	
	public int Pos
	{
		get{return m_n32Pos;}
		set{m_n32Pos = value;}
	}
	
	bool m_bIsLock = true;
	
	public void 	setLock(bool bLock)
	{
		// Stores the flag and toggles the lock object in one step.
		m_objLock.SetActive(m_bIsLock = bLock);
		m_objNormalFrame.SetActive(!bLock);
        if (m_runeObj)
        {
            m_runeObj.gameObject.SetActive(false);
        }
        m_bEquipRune = false;
		m_n32ID = null;
	}

	string m_n32ID;
	
	public string RuneID
	{
		get { return m_n32ID; }
	}

	bool m_bEquipRune = false;
	public bool IsEquipRune
	{
		get { return m_bEquipRune; }
	}
	
	public bool IsLock
	{
		get{return m_bIsLock;}
	}

	public GameObject       m_objLock;
	public GameObject       m_objLockFrame;
	public GameObject       m_objNormalFrame;

	RuneObject		m_runeObj;

	/// <summary>
	/// A null or empty id empties the slot; any other id marks the slot filled even when no record
	/// is found, in which case Init receives null.
	/// </summary>
	public void		setRuneID(string id)
	{
        if (m_bIsLock)
        {
            setLock(false);
        }

        if (string.IsNullOrEmpty(id))
        {
            if (m_runeObj)
            {
                m_runeObj.gameObject.SetActive(false);
            }

            m_bEquipRune = false;
            m_n32ID = null;
        }
        else
        {
            m_bEquipRune = true;
            m_n32ID = id;

            UserRuneInfo usercardInfo = null;

            // CardGroup is looked up before Runes here, the reverse of OnClick below.
            if (UserData.Instance.CardGroup != null)
            {
                usercardInfo = UserData.Instance.CardGroup.GetUserRuneInfo(m_n32ID);
            }
            if (usercardInfo == null && UserData.Instance.Runes != null)
            {
                usercardInfo = UserData.Instance.Runes.GetUserRuneInfo(m_n32ID);
            }

            if (usercardInfo == null)
            {
                DebugLog.LogError("userruneInfo == null---: " + m_n32ID);
            }
            if (usercardInfo == null)
            {
                DebugLog.LogError("userruneInfo == null---: " + m_n32ID);
            }

            if (!this.m_runeObj)
            {
                this.m_runeObj = RuneObject.Create(RuneObject.Type.Head, this.m_transRuneParent);
            }
            m_runeObj.gameObject.SetActive(true);
            m_runeObj.Init(usercardInfo);
        }
    }

	public	Transform		m_transRuneParent;


	/// <summary>
	/// Without a record the click does nothing; the lambda reads m_n32ID when the window closes.
	/// </summary>
	async void OnClick()
	{
		UIRunePlaceMain uiRunePlaceMain = GetComponentInParent<UIRunePlaceMain> ();
		if (uiRunePlaceMain != null && uiRunePlaceMain.onClick != null) {
			uiRunePlaceMain.onClick (m_n32ID);
		} else if (!string.IsNullOrEmpty (m_n32ID)) {
			UserRuneInfo usercardInfo = null;

			if( UserData.Instance.Runes != null )
			{
				usercardInfo = UserData.Instance.Runes.GetUserRuneInfo(m_n32ID.ToString());
			}
			else if( UserData.Instance.CardGroup != null )
			{
				usercardInfo = UserData.Instance.CardGroup.GetUserRuneInfo(m_n32ID.ToString());
			}

			if( usercardInfo != null )
			{
				var box =
					await CardRuneDetailsWindow.ShowUserRune(m_n32ID, CardRuneDetailsWindow.ButtonType.Unequip, CardRuneDetailsWindow.ButtonType.None);
				box.onClosed += (btn) => {
					if (btn == CardRuneDetailsWindow.ButtonType.Unequip) {
						SendMessageUpwards("OnGUIUnEquipRune", m_n32ID, SendMessageOptions.DontRequireReceiver);
					}
				};
			}
		}
	}
}
