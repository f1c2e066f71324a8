/*
 * A display-only holy keyword chip with three background states. Clicking it asks the palace
 * controller to show the keyword's details.
 */
using DG.Tweening;
using UnityEngine;

public class Keyword2 : MonoBehaviour
{
	public UILabel mLabName;

	public GameObject mBottom1;

	public GameObject mBottom2;

	public GameObject mBottom3;

	private string ID;

	public void Init(string id)
	{
		ID = id;
		KeyWordHoly keyWordHolyData = Singleton<EndlessPalaceData>.Instance.GetKeyWordHolyData(ID);
		if (keyWordHolyData != null)
		{
			mLabName.text = keyWordHolyData.Name;
		}
	}

	public void SetLabAlpha(float alpha)
	{
		mLabName.color = new Color(1f, 1f, 1f, alpha);
	}

	/// <summary>
	/// Type 0 dims the label to 75 percent alpha, while types 1 and 2 make it opaque; other values
	/// change nothing. SetLabAlpha also resets the label's colour to white.
	/// </summary>
	public void SetBottomStatus(int bottomType)
	{
		if (bottomType == 0)
		{
			mBottom1.gameObject.SetActive(value: true);
			mBottom2.gameObject.SetActive(value: false);
			mBottom3.gameObject.SetActive(value: false);
			SetLabAlpha(0.75f);
		}
		else if (bottomType == 1)
		{
			mBottom1.gameObject.SetActive(value: false);
			mBottom2.gameObject.SetActive(value: true);
			mBottom3.gameObject.SetActive(value: false);
			SetLabAlpha(1f);
		}
		else if (bottomType == 2)
		{
			mBottom1.gameObject.SetActive(value: false);
			mBottom2.gameObject.SetActive(value: false);
			mBottom3.gameObject.SetActive(value: true);
			SetLabAlpha(1f);
		}
	}

	public void OnClickedSelf()
	{
		// The lookup returns null for an unknown id, and that null is passed on unchanged.
		KeyWordHoly keyWordHolyData = Singleton<EndlessPalaceData>.Instance.GetKeyWordHolyData(ID);
		Singleton<EndlessPalaceControl>.Instance.ShowHolyKeywordInfo(keyWordHolyData);
	}
}
