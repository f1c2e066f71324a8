/*
 * Shows the level-welfare rewards from UserActivity.Instance.m_levelWelfare in two modes. Enter
 * finds the first entry without a "Get" key, or the last entry if every entry has one. It feeds
 * that entry's level and the player's level to the progress bar, fills the single-reward view and
 * stores the entry's Id. ShowDetal instead instantiates one grid item per entry. OnClickReceive
 * posts the stored Id to the server, and OnAckReceive queues the returned awards in BonusShow,
 * then asks UserActivity to refresh and run Enter again.
 */
using LitJson;
using Newtonsoft.Json;
using System;
using UnityEngine;


public class LevelRewardInterface : MonoBehaviour
{
	/// <summary>
	/// Player level is captured in Enter; ShowDetal reads it without setting it, so it holds the
	/// value the last Enter stored (zero before any Enter).
	/// </summary>
	int m_currentLevel;
	public GameObject m_levelProgressBar, m_singleReward, m_totalReward;
	public GameObject m_bar;
    public UIButtonMessage m_btn;
	public UIGrid m_grid;

	/// <summary>
	/// Loaded on the first Enter or ShowDetal and reused afterwards.
	/// </summary>
	GameObject levelPrefab;

	/// <summary>
	/// Grid items created by ShowDetal, which Clear destroys; Enter leaves it as a one-element
	/// array with no object stored.
	/// </summary>
	GameObject[] m_levelItems;

    string m_strType;
    /// <summary>
    /// Id of the entry shown by Enter, sent as the "id" form field when the receive button is
    /// clicked.
    /// </summary>
    string m_strID;

	public void Enter()
	{
		// Stays false when every entry carries a "Get" key, which sends control to the fallback
		// after the loop.
		bool foundUnclaimed = false;
		if (levelPrefab == null) {
			levelPrefab = Resources.Load<GameObject> ("GUI/Activity/NewActive/levelprefab");
		}
		m_currentLevel = UserData.Instance.Info.Level;
		JsonData content = UserActivity.Instance.m_levelWelfare;
        if (m_bar)
        {
            m_bar.SetActive(false);
        }
		// Removes the items a previous ShowDetal built, so the detail list does not stay under the
		// single view.
		Clear ();

		m_levelItems = new GameObject[1];

		for (int i = 0; i < content.Count; i++) {
			// An entry without a "Get" key counts as not yet claimed, and the loop stops at the
			// first one, so entries are taken in the server's order.
			if (!content [i].Contains ("Get")) {
				foundUnclaimed = true;
				int level = int.Parse (content [i] ["Level"].ToString ());
				// For example, player level 12 against entry level 20 draws the bar at 12 out of
				// 20.
				m_levelProgressBar.GetComponent<ProcessBarSet> ().ReflashBar (m_currentLevel, level);
                // Both branches show the single view; they differ only in the isDetail flag passed
                // to Init, which is false when the entry has a "SkillNew" key.
                if (content[i].Contains("SkillNew"))
                {
                    m_singleReward.SetActive(true);
                    m_totalReward.SetActive(false);
                    m_singleReward.GetComponent<LevelSmallPrefabSkillNew>().Init(content[i],false);
                }
                else
                {
                    m_singleReward.SetActive(true);
                    m_totalReward.SetActive(false);
                    m_singleReward.GetComponent<LevelSmallPrefabSkillNew>().Init(content[i],true);
                }
                // The claim button is enabled only once the player has reached the entry's level.
                setExchangeBtnEnable(m_currentLevel >= level);
                m_strID = content[i]["Id"].ToString();

				break;
			
			}
		
		}
		// Every entry has been claimed, so the last entry is shown instead.
		if (!foundUnclaimed) {
			int level = int.Parse (content [content.Count - 1] ["Level"].ToString ());

			m_levelProgressBar.GetComponent<ProcessBarSet> ().ReflashBar (m_currentLevel, level);
            if (content[content.Count - 1].Contains("SkillNew"))
            {
                m_singleReward.SetActive(true);
                m_totalReward.SetActive(false);
                m_singleReward.GetComponent<LevelSmallPrefabSkillNew>().Init(content[content.Count - 1],false);
            }
            else
            {
                m_singleReward.SetActive(true);
                m_totalReward.SetActive(false);
                m_singleReward.GetComponent<LevelSmallPrefabSkillNew>().Init(content[content.Count - 1],true);
            }
            // Nothing is left to claim, so the button stays disabled whatever the level.
            setExchangeBtnEnable(false);
            m_strID = content[content.Count - 1]["Id"].ToString();
		}
	}
    private void OnClickReceive()
    {
        WWWForm form = new WWWForm();
        // Type "2" is what this class sends for level rewards; PaymentInterface sends "1" to the
        // same endpoint.
        form.AddField("type", "2");
        form.AddField("id", m_strID);
        GameServer.Instance.Request("shop.php?do=RecieveAward", form, OnAckReceive);
        UISystem.Instance.StartLoading(gameObject);
    }

    void OnAckReceive(GameServer.Response res)
    {
        // The loading indicator is cleared before success is checked, so a failed request does not
        // leave it showing.
        UISystem.Instance.OnLoadOK(gameObject);
        if (!res.Success)
        {
            return;
        }
        // User info is requested again on every success, even when no award data comes back.
        UserData.Instance.RequestUserInfo();
        if (res.Data == null)
        {
            return;
        }

        // The response either lists awards under "Award" or is itself a single award object.
        if (res.Data.Contains("Award"))
        {
            for (int i = 0, c = res.Data["Award"].Count; i < c; i++)
            {
                AddBonus(res.Data["Award"][i]);
            }
        }
        else
        {
            AddBonus(res.Data);
        }
        BonusShow.Show(null);
        // Reloads activity data and then runs Enter, so the view moves on to the next unclaimed
        // entry.
        UserActivity.Instance.OnReflash(this.Enter);
    }

    void AddBonus(LitJson.JsonData data)
    {
        // Maps a numeric AwardType to a bonus name, so AwardType "4" with AwardValue "500" becomes
        // "Coins_500". A missing or unknown type adds nothing.
        string key = (data.Contains("AwardType")) ? data["AwardType"].ToString() : null;
        key = key == "1" ? "Card" : key == "2" ? "Rune" :
            key == "3" ? "Ticket" : key == "4" ? "Coins" : key == "5" ? "Cash" : null;
        if (key == null)
        {
            return;
        }
        key += "_" + data["AwardValue"].ToString();
        BonusShow.AddBonus(key);
    }
	/// <summary>
	/// Detail mode sets the bar from the first unclaimed entry's level, or from the last entry's
	/// level. It then instantiates one prefab per entry under the grid, each with isDetail true.
	/// </summary>
	public void ShowDetal()
	{
		bool foundUnclaimed = false;
		if (levelPrefab == null) {
			levelPrefab = Resources.Load<GameObject> ("GUI/Activity/NewActive/levelprefab");
		}
		JsonData content = UserActivity.Instance.m_levelWelfare;
	
		Clear ();

		// Sized to the entry count so that Clear can destroy each instance on the next rebuild.
		m_levelItems = new GameObject[content.Count];
		m_singleReward.SetActive (false);
		m_totalReward.SetActive (true);
        if (m_bar)
        {
            m_bar.SetActive(true);
        }
		for (int i = 0; i < content.Count; i++) {
		
			int level = int.Parse (content [i] ["Level"].ToString ());
			if (!content [i].Contains ("Get")) {
				foundUnclaimed = true;

				m_levelProgressBar.GetComponent<ProcessBarSet> ().ReflashBar (m_currentLevel, level);

				break;
			
			}
		
		}
		if (!foundUnclaimed) {
			int level = int.Parse (content [content.Count - 1] ["Level"].ToString ());
			m_levelProgressBar.GetComponent<ProcessBarSet> ().ReflashBar (m_currentLevel, level);
		}
		// Every entry gets a grid item, whether it has been claimed or not.
		for (int i = 0; i < content.Count; i++) {
		
		
			GameObject go = Instantiate<GameObject> (levelPrefab);
			// Assigning the parent this way keeps the world position, so local position and scale
			// are reset afterwards.
			go.transform.parent = m_grid.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			go.GetComponent<LevelSmallPrefabSkillNew> ().Init (content [i], true);
			m_levelItems [i] = go;
		
		}
		// Lays the children out once all of them have been added.
		m_grid.Reposition ();
	
	}
    /// <summary>
    /// Enables or disables the button and greys it when disabled; does nothing when m_btn is
    /// unassigned.
    /// </summary>
    private void setExchangeBtnEnable(bool enabled)
    {
        if (m_btn)
        {
            m_btn.gameObject.gameObject.GetComponent<UIButton>().isEnabled = enabled;
            Common.setGrayColor(m_btn.gameObject, !enabled);
        }
    }
	/// <summary>
	/// Destroy takes effect at the end of the frame, so the grid's children are also detached at
	/// once to keep a later Reposition from laying them out.
	/// </summary>
	private void Clear()
	{
		if (m_levelItems != null) {
			for (int i = 0; i < m_levelItems.Length; i++) {
			
				Destroy (m_levelItems [i]);
			
			}
		}
		m_grid.transform.DetachChildren ();
		m_levelItems = null;
	
	
	}
	
	
}
