/*
 * Row for one level keyword. It creates a Keyword3 chip from a prefab and shows that chip's
 * description in an html label that depends on status.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class LevelKeywordInfo : MonoBehaviour
{
	public Transform mKeywordParent;

	public SkillDiscrptionHtml mLabInfo;

	public GameObject LvKwPre;

	private string ID;

	private Keyword3 mKeyword;

	private int Status;

	/// <summary>
	/// The chip is created with type 0, so clicking it does nothing. Position and scale are reset
	/// so the chip sits at the parent's origin at unit size.
	/// </summary>
	public void Init(string _id, int _status)
	{
		ID = _id;
		GameObject keywordObject = UnityEngine.Object.Instantiate(LvKwPre, mKeywordParent);
		keywordObject.transform.localPosition = Vector3.zero;
		keywordObject.transform.localScale = Vector3.one;
		mKeyword = keywordObject.GetComponent<Keyword3>();
		mKeyword.Init(0, ID, _status);
		SetStatus(_status);
	}

	/// <summary>
	/// Must run after Init, because it reads mKeyword; the description and the chip's background
	/// change together.
	/// </summary>
	public void SetStatus(int _status)
	{
		Status = _status;
		mLabInfo.LevelKeywordInit(mKeyword.GetDes(), Status);
		mKeyword.SetStatus(Status);
	}

	/// <summary>
	/// Same link handling as the popups: close any open details box, then open the card box for
	/// "card" links and the keyword box otherwise.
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
