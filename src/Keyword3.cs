/*
 * A level keyword chip that shows a name and one background per status. Clicking it opens the
 * keyword's description through the palace controller.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class Keyword3 : MonoBehaviour
{
	public GameObject[] mBottoms;

	public UILabel mLabName;

	private KeyWordLevel Data;

	private string ID;

	private int Type;

	private int Status;

	/// <summary>
	/// An unknown id destroys this chip's game object and skips SetStatus, so Data stays null and
	/// GetDes returns null.
	/// </summary>
	public void Init(int _type, string _id, int _status)
	{
		ID = _id;
		Type = _type;
		Data = Singleton<EndlessPalaceData>.Instance.GetKeyWordLevelData(ID);
		if (Data == null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			mLabName.text = Data.Name;
			SetStatus(_status);
		}
	}

	/// <summary>
	/// Only the background whose index equals the status is shown; status 0 also dims the label to
	/// 75 percent alpha.
	/// </summary>
	public void SetStatus(int _status)
	{
		Status = _status;
		for (int i = 0; i < mBottoms.Length; i++)
		{
			if (i == Status)
			{
				mBottoms[i].SetActive(value: true);
			}
			else
			{
				mBottoms[i].SetActive(value: false);
			}
		}
		if (Status == 0)
		{
			mLabName.color = new Color(1f, 1f, 1f, 0.75f);
		}
		else
		{
			mLabName.color = Color.white;
		}
	}

	public void OnClickedSelf()
	{
		// Chips created with type 0 ignore clicks.
		if (Type != 0)
		{
			Singleton<EndlessPalaceControl>.Instance.ShowObjInfo(Data.Name, Data.Description);
		}
	}

	public string GetDes()
	{
		if (Data == null)
		{
			return null;
		}
		return Data.Description;
	}
}
