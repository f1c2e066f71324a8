/*
 * Displays one owned card or rune by id. It looks up the user's instance, then that item's static
 * definition, and fills the name, level and star count, plus an icon that is loaded
 * asynchronously. Clicking it sends the stored id to ancestors as a card removal and then destroys
 * the object.
 */
using System;
using UnityEngine;

public class MaterialContract : MonoBehaviour
{
	public StringIDLabel m_labelName;

	public UILabel m_labelLevel;

	public StarNumManager m_StarNumManager;

	public UITexture m_texIcon;

	/// <summary>
	/// Stays null until a lookup succeeds; an unknown id leaves the previous id and display in
	/// place.
	/// </summary>
	private string m_strID;

	private bool m_bIsCard = true;

	private void OnClick()
	{
		base.gameObject.SendMessageUpwards("OnRemoveCard", m_strID, SendMessageOptions.DontRequireReceiver);
		// Unparenting first takes the object out of its parent's children at once, since Destroy
		// only takes effect at the end of the frame.
		base.transform.parent = null;
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void Awake()
	{
		UIPanel panel = base.transform.GetComponent<UIPanel>();
		if (panel != null)
		{
			UnityEngine.Object.Destroy(panel);
		}
	}

	public void Init(string id)
	{
		SetCard(id);
	}

	public void SetCard(string id)
	{
		m_bIsCard = true;
		UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(id);
		if (userCardInfo != null)
		{
			m_strID = id;
			CardData cardForID = Singleton<CardDataBase>.Instance.GetCardForID(userCardInfo.CardId);
			m_labelName.text = cardForID.CardName;
			m_labelLevel.text = userCardInfo.Level.ToString();
			m_StarNumManager.setStarNum(cardForID.Star);
			ResourceSystem.LoadAsync(Common.GetCardHeadPath(userCardInfo.CardId), delegate(UnityEngine.Object asset)
			{
				m_texIcon.mainTexture = (asset as Texture);
			});
		}
	}

	public void SetRune(string id)
	{
		m_bIsCard = false;
		UserRuneInfo userRuneInfo = UserData.Instance.Runes.GetUserRuneInfo(id);
		if (userRuneInfo != null)
		{
			m_strID = id;
			RuneData runeForID = Singleton<RuneDataBase>.Instance.GetRuneForID(userRuneInfo.RuneId);
			m_labelName.text = runeForID.RuneName;
			m_labelLevel.text = userRuneInfo.Level.ToString();
			m_StarNumManager.setStarNum(runeForID.Star);
			ResourceSystem.LoadAsync(Common.GetRuneImgPath(userRuneInfo.RuneId), delegate(UnityEngine.Object asset)
			{
				m_texIcon.mainTexture = (asset as Texture);
			});
		}
	}
}
