/*
 * Popup describing one holy item: its name, its description and the names of its keywords.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class HolyInfo : UIMessageBox
{
	public UILabel mLabName;

	public UILabel mLabInfo;

	public UILabel[] mLabkeys;

	private HolyModel Data;

	/// <summary>
	/// A null item closes the box at once. Slot i shows keyword i only when that keyword exists and
	/// is found in the table; every other slot hides its parent, so three slots and one keyword
	/// leave two hidden.
	/// </summary>
	public void Init(HolyModel _data)
	{
		if (_data == null)
		{
			Confirm();
			return;
		}
		Data = _data;
		mLabName.text = Data.Name;
		mLabInfo.text = Data.Description;
		for (int i = 0; i < mLabkeys.Length; i++)
		{
			if (Data.KeyWords != null && i < Data.KeyWords.Count)
			{
				KeyWordHoly keyWordHolyData = Singleton<EndlessPalaceData>.Instance.GetKeyWordHolyData(Data.KeyWords[i]);
				if (keyWordHolyData != null)
				{
					mLabkeys[i].text = keyWordHolyData.Name;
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
}
