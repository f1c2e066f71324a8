/*
 * Renders one thief row: type title, level, colored HP, round count, discoverer and last attacker
 * names, avatar, and escape state. The selected row has an ungrayed background. A click sends
 * OnClickThieve with the thief ID up the hierarchy, and the list answers by broadcasting
 * OnCancelSelect with the previous ID so that only the previous row is grayed again.
 */
using UnityEngine;
using System;

public class ThieveElement : MonoBehaviour {
	public StringIDLabel m_strIDThieveType;

	public StringIDLabel m_strIDRunaway_1;
	public UITexture m_strIDRunaway_2;
	public StringIDLabel m_strIDRunaway_3;

	public StringIDLabel m_labelLevel;

	public UILabel m_labelAttack;
	public UILabel m_labelAttackNum;
	public StringIDLabel m_labelDiscoverer;
	public StringIDLabel m_labelLastAttack;
	public UITexture m_texHeaderPic;

	public TimeCountdown m_labelRunawayTime;

	public UISprite m_sprBackground;

	private string m_n32ID;

	private void Awake() {
		// Sprites are snapped to their native pixel size once, when the row is created.
		UISprite[] children = transform.GetComponentsInChildren<UISprite>();
		foreach (UISprite part in children) {
			part.MakePixelPerfect();
		}
		UIPanel panel = transform.GetComponent<UIPanel>();
		if(panel != null) {
			GameObject.Destroy(panel);
		}
	}

	public void setThief(Thief thief, bool isSelect) {
		m_n32ID = thief.ID;
		if (thief.Type == 1) {
			m_strIDThieveType.text = LanguageSystem.Instance.IDTable.GetUIString("mysticThief");
		}
		else if (thief.Type == 3) {
			m_strIDThieveType.text = thief.ThievesName;
		}
		else {
			m_strIDThieveType.text = "[8D4BBB]" + LanguageSystem.Instance.IDTable.GetUIString("eliteThief");
		}



		m_labelLevel.text = thief.TypeID + "";

		// The HP ratio picks the color: above 0.2 and below 0.5 is yellow, 0.2 or less is red, and
		// anything else is plain. So 30/100 is yellow, 20/100 is red and 50/100 is plain. With
		// HPMax 0, both color branches are skipped before any division happens.
		if(thief.HPMax > 0 && thief.HP / (float) thief.HPMax < 0.5f && thief.HP / (float) thief.HPMax > 0.2f) {
			m_labelAttack.text = "[ffff00]" + thief.HP.ToString() + "[-]/" + thief.HPMax.ToString();
		}
		else if(thief.HPMax > 0 && thief.HP / (float) thief.HPMax <= 0.2f) {
			m_labelAttack.text = "[ff0000]" + thief.HP.ToString() + "[-]/" + thief.HPMax.ToString();
		}
		else {
			m_labelAttack.text = thief.HP.ToString() + "/" + thief.HPMax.ToString();
		}

		m_labelAttackNum.text = thief.Round.ToString() ;

		m_labelDiscoverer.text = thief.NickName;

		m_labelLastAttack.text = thief.LastAttackerName;

		ResourceSystem.LoadAsync(Common.GetCardHeadPath(thief.Avatar, thief.Sex), delegate(UnityEngine.Object asset) {
			m_texHeaderPic.mainTexture = asset as Texture;
		});

		// Status 2 takes precedence over the flee timer. Otherwise a FleeTime of 0 or less shows
		// the third runaway label, and a positive FleeTime starts the countdown.
		if(thief.Status == 2) {
			m_labelRunawayTime.gameObject.SetActive(false);
			m_strIDRunaway_1.gameObject.SetActive(false);
			m_strIDRunaway_2.gameObject.SetActive(true);
			m_strIDRunaway_3.gameObject.SetActive(false);
		}
		else if(thief.FleeTime <= 0) {
			m_labelRunawayTime.gameObject.SetActive(false);
			m_strIDRunaway_1.gameObject.SetActive(false);
			m_strIDRunaway_2.gameObject.SetActive(false);
			m_strIDRunaway_3.gameObject.SetActive(true);
		}
		else {
			m_labelRunawayTime.gameObject.SetActive(true);
			m_strIDRunaway_1.gameObject.SetActive(true);
			m_labelRunawayTime.setTime(thief.FleeTime);
			m_strIDRunaway_2.gameObject.SetActive(false);
			m_strIDRunaway_3.gameObject.SetActive(false);
		}

		if (isSelect) {
			Common.setGrayColor(m_sprBackground.gameObject, false);
		} 
		else {
			Common.setGrayColor(m_sprBackground.gameObject, true);
		}
	}

	private void OnClick() {
		SendMessageUpwards("OnClickThieve", m_n32ID);
		// The row ungrays itself at once; the previously selected row is grayed when the list
		// broadcasts OnCancelSelect.
		Common.setGrayColor(m_sprBackground.gameObject, false);
	}

	private void OnCancelSelect(string id) {
		if (id.Equals(m_n32ID)) {
			Common.setGrayColor(m_sprBackground.gameObject, true);
		}
	}
}
