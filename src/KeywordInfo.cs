/*
 * Popup showing a name and an html description. Its link handler closes any open details box, then
 * opens the card box for links starting with "card" and the keyword box for all others.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class KeywordInfo : UIMessageBox
{
	public UILabel mNameLab;

	public SkillDiscrptionHtml mInfoLab;

	public void Init(string _name, string _info)
	{
		mNameLab.text = _name;
		mInfoLab.EndlessPalaceInit(_info);
	}

	public void OnClickedConfirm()
	{
		Confirm();
	}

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
