/*
 * Shows one owned card or rune by its user id, and on click tells ancestors which kind was removed
 * before destroying itself. SetCard and SetRune record the kind in m_bIsCard, resolve the user
 * instance and then its static definition, and fill the labels, the stars and an asynchronously
 * loaded icon.
 */
using System;
using LitJson;
using UnityEngine;

public class PreyCardRune : MonoBehaviour
{
	public StringIDLabel m_labelName;

	public UILabel m_labelLevel;

	public StarNumManager m_StarNumManager;

	public UITexture m_texIcon;

	private string m_strID;

	/// <summary>
	/// Chooses between OnRemoveCard and OnRemoveRune in OnClick; it is set even when the lookup
	/// fails.
	/// </summary>
	private bool m_bIsCard = true;

	private void OnClick()
	{
		if (m_bIsCard)
		{
			base.gameObject.SendMessageUpwards("OnRemoveCard", m_strID, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			base.gameObject.SendMessageUpwards("OnRemoveRune", m_strID, SendMessageOptions.DontRequireReceiver);
		}
		// Unparenting first removes it from the parent's children at once, since Destroy is
		// deferred until the end of the frame.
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

	public void Init(JsonData id)
	{
		// The JSON value is converted with ToString and treated as a card id.
		SetCard(id.ToString());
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
