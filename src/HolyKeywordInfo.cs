/*
 * Popup for one holy keyword. It shows the keyword's name, an html description whose links open
 * card or keyword detail boxes, and the names of the level keywords tied to it.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class HolyKeywordInfo : UIMessageBox
{
	public UILabel mLabName;

	public SkillDiscrptionHtml mLabInfo;

	public UILabel[] mLabkeys;

	private KeyWordHoly Data;

	public void Init(KeyWordHoly _data)
	{
		if (_data == null)
		{
			Confirm();
			return;
		}
		Data = _data;
		mLabName.text = Data.Name;
		mLabInfo.HolyKeywordInit(Data.Description);
		// Slots beyond the end of KwLeIDs, or holding unknown level keyword ids, hide their parent
		// objects.
		for (int i = 0; i < mLabkeys.Length; i++)
		{
			if (i < Data.KwLeIDs.Count)
			{
				KeyWordLevel keyWordLevelData = Singleton<EndlessPalaceData>.Instance.GetKeyWordLevelData(Data.KwLeIDs[i]);
				if (keyWordLevelData != null)
				{
					mLabkeys[i].text = keyWordLevelData.Name;
					mLabkeys[i].transform.parent.gameObject.SetActive(value: true);
				}
				else
				{
					mLabkeys[i].transform.parent.gameObject.SetActive(value: false);
				}
			}
			else
			{
				mLabkeys[i].transform.parent.gameObject.SetActive(value: false);
			}
		}
	}

	private void OnClickedConfirm()
	{
		Confirm();
	}

	/// <summary>
	/// Closes any open details box first so only one stays up. Links starting with "card" open the
	/// card box and all other links open the keyword box; once created, the new box is initialised
	/// with the full link text.
	/// </summary>
	public void OnLinkClicked(string linkText)
	{
		CardRuneDetailsBox popup = UISystem.Instance.FindMessageBox<CardRuneDetailsBox>();
		if (popup != null)
		{
			popup.Cancel();
		}
		string path = "GUI/CommonWindows/CardRuneInfo/CardRuneDetailsKeywordBoxPrefab";
		if (linkText.StartsWith("card"))
		{
			path = "GUI/CommonWindows/CardRuneInfo/CardRuneDetailsCardBoxPrefab";
		}
		UISystem.Instance.CreateMessageBox(path, UILayer.ZOrder.Layer_Dialogue, delegate(UIMessageBox layer)
		{
			popup = (layer as CardRuneDetailsBox);
			popup.Init(linkText);
		});
	}
}
