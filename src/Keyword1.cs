/*
 * A selectable holy keyword chip. Its Status decides which background layers show and whether
 * clicks reach the owner's callback.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class Keyword1 : MonoBehaviour
{
	public GameObject[] mBottoms;

	public UILabel mLabName;

	private string ID;

	/// <summary>
	/// 0 is locked, 1 is unselected and 2 is selected; a locked chip never forwards clicks.
	/// </summary>
	private int Status;

	private Action<string> ClickedEvent;

	public string GetID()
	{
		return ID;
	}

	public int GetStatus()
	{
		return Status;
	}

	public void Init(string _id, int _status, Action<string> clickedEvent)
	{
		ID = _id;
		Status = _status;
		ClickedEvent = clickedEvent;
		KeyWordHoly keyWordHolyData = Singleton<EndlessPalaceData>.Instance.GetKeyWordHolyData(ID);
		if (keyWordHolyData != null)
		{
			mLabName.text = keyWordHolyData.Name;
			SetBottom();
		}
	}

	public void OnClickedSelf()
	{
		if (Status != 0)
		{
			ClickedEvent?.Invoke(ID);
		}
	}

	/// <summary>
	/// Locked chips ignore selection changes.
	/// </summary>
	public void SetSel(bool isSel)
	{
		if (Status != 0)
		{
			if (isSel)
			{
				Status = 2;
			}
			else
			{
				Status = 1;
			}
			SetBottom();
		}
	}

	/// <summary>
	/// Status 2 stacks the selected layer over the unselected one, and values outside 0 to 2 leave
	/// the layers unchanged. Init reaches this only when the keyword id is known.
	/// </summary>
	private void SetBottom()
	{
		switch (Status)
		{
		case 0:
			mBottoms[0].gameObject.SetActive(value: true);
			mBottoms[1].gameObject.SetActive(value: false);
			mBottoms[2].gameObject.SetActive(value: false);
			break;
		case 1:
			mBottoms[0].gameObject.SetActive(value: false);
			mBottoms[1].gameObject.SetActive(value: true);
			mBottoms[2].gameObject.SetActive(value: false);
			break;
		case 2:
			mBottoms[0].gameObject.SetActive(value: false);
			mBottoms[1].gameObject.SetActive(value: true);
			mBottoms[2].gameObject.SetActive(value: true);
			break;
		}
	}
}
