/*
 * Fills one camp-resonance row: level text "Lv.priority/groupnum", name, a rich description, and
 * one or two camp badges parsed from a camp string. Init is the normal entry and also stores the
 * data that OnPreview later hands to SeasonCampPreview. PreviewInit fills the same widgets for a
 * row inside that preview and stores only the preview list. Badge textures arrive through
 * ResourceSystem.LoadAsync callbacks, so the labels show before the images do.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CampResonance : MonoBehaviour
{
	/// <summary>
	/// Init and PreviewInit differ in when the activated marker appears: here any curActiveID of
	/// zero or more turns it on, while PreviewInit also requires it to equal the row's id. Neither
	/// method turns the marker off.
	/// </summary>
	public void Init(string name, string context, string priority, string groupnum, string camp, List<CooperactPower> date, List<DictionaryEntry> camplist, int curActiveID)
	{
		this.curActiveid = curActiveID;
		this.campPreviewlist = camplist;
		this.CampDate = date;
		this.m_btnDescribe.gameObject.SetActive(true);
		this.m_labelLv.text = "Lv." + priority + "/" + groupnum;
		this.m_labelName.text = name;
		this.m_labelDescribe.CampResonanceInit(context);
		// The camp string is "id_count" for one camp, or two such pairs joined by "&"; for
		// "3_2&5_1" the first badge gets camp 3 with "x2" and the second gets camp 5 with "x1".
		// Each part must contain an underscore followed by a count, since element 1 of its split
		// is read directly.
		if (camp.Contains("&"))
		{
			string[] campParts = camp.Split(new char[]
			{
				'&'
			});
			if (this.curActiveid >= 0)
			{
				this.m_texActivated.gameObject.SetActive(true);
				this.m_sprActivated.gameObject.SetActive(true);
			}
			string[] camp1 = campParts[0].Split(new char[]
			{
				'_'
			});
			string[] camp2 = campParts[1].Split(new char[]
			{
				'_'
			});
			// The callback sets the texture whenever loading finishes, which can be after Init has
			// returned; the bracketed name comes from UserData by the same camp ID.
			ResourceSystem.LoadAsync("Imgs/Camp/Activated/" + camp1[0], delegate(UnityEngine.Object asset)
			{
				this.campimg1.mainTexture = (asset as Texture);
			});
			this.campname1.text = "(" + UserData.Instance.FindForID(camp1[0]).Name + ")";
			this.campnumber1.text = "x" + camp1[1];
			ResourceSystem.LoadAsync("Imgs/Camp/Activated/" + camp2[0], delegate(UnityEngine.Object asset)
			{
				this.campimg2.mainTexture = (asset as Texture);
			});
			this.campname2.text = "(" + UserData.Instance.FindForID(camp2[0]).Name + ")";
			this.campnumber2.text = "x" + camp2[1];
		}
		else
		{
			// With a single camp the second badge is hidden, so only campimg1, campname1 and
			// campnumber1 are used.
			this.m_objCamp2.SetActive(false);
			string[] camp1 = camp.Split(new char[]
			{
				'_'
			});
			if (this.curActiveid >= 0)
			{
				this.m_texActivated.gameObject.SetActive(true);
				this.m_sprActivated.gameObject.SetActive(true);
			}
			ResourceSystem.LoadAsync("Imgs/Camp/Activated/" + camp1[0], delegate(UnityEngine.Object asset)
			{
				this.campimg1.mainTexture = (asset as Texture);
			});
			this.campname1.text = "(" + UserData.Instance.FindForID(camp1[0]).Name + ")";
			this.campnumber1.text = "x" + camp1[1];
		}
	}

	/// <summary>
	/// Sets only campPreviewlist, not CampDate or curActiveid, so OnPreview on a row filled this
	/// way passes whatever those fields already held.
	/// </summary>
	public void PreviewInit(int curActiveid, int id, string name, string context, string priority, string groupnum, string camp, List<DictionaryEntry> camplist)
	{
		this.campPreviewlist = camplist;
		this.m_labelLv.text = "Lv." + priority + "/" + groupnum;
		this.m_labelName.text = name;
		this.m_labelDescribe.CampResonanceInit(context);
		if (camp.Contains("&"))
		{
			string[] campParts = camp.Split(new char[]
			{
				'&'
			});
			string[] camp1 = campParts[0].Split(new char[]
			{
				'_'
			});
			string[] camp2 = campParts[1].Split(new char[]
			{
				'_'
			});
			if (curActiveid >= 0 && curActiveid == id)
			{
				this.m_texActivated.gameObject.SetActive(true);
				this.m_sprActivated.gameObject.SetActive(true);
			}
			ResourceSystem.LoadAsync("Imgs/Camp/Activated/" + camp1[0], delegate(UnityEngine.Object asset)
			{
				this.campimg1.mainTexture = (asset as Texture);
			});
			this.campname1.text = "(" + UserData.Instance.FindForID(camp1[0]).Name + ")";
			this.campnumber1.text = "x" + camp1[1];
			ResourceSystem.LoadAsync("Imgs/Camp/Activated/" + camp2[0], delegate(UnityEngine.Object asset)
			{
				this.campimg2.mainTexture = (asset as Texture);
			});
			this.campname2.text = "(" + UserData.Instance.FindForID(camp2[0]).Name + ")";
			this.campnumber2.text = "x" + camp2[1];
		}
		else
		{
			this.m_objCamp2.SetActive(false);
			string[] camp1 = camp.Split(new char[]
			{
				'_'
			});
			Debug.LogWarning(curActiveid.ToString() + " |||||| " + id.ToString());
			if (curActiveid >= 0 && curActiveid == id)
			{
				this.m_texActivated.gameObject.SetActive(true);
				this.m_sprActivated.gameObject.SetActive(true);
			}
			ResourceSystem.LoadAsync("Imgs/Camp/Activated/" + camp1[0], delegate(UnityEngine.Object asset)
			{
				this.campimg1.mainTexture = (asset as Texture);
			});
			this.campname1.text = "(" + UserData.Instance.FindForID(camp1[0]).Name + ")";
			this.campnumber1.text = "x" + camp1[1];
		}
	}

	/// <summary>
	/// Opens the season camp preview box and, once it is created, hands it the active ID, resonance
	/// data and preview list saved by Init.
	/// </summary>
	private void OnPreview()
	{
		UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/SeasonCampPreview", UILayer.ZOrder.Layer_MessageBox_Medium, delegate(UIMessageBox box)
		{
			box.GetComponent<SeasonCampPreview>().Init(this.curActiveid, this.CampDate, this.campPreviewlist);
		});
	}

	public void OnLinkClicked(string linkText)
	{
		// Any open details popup is cancelled first so only one shows; links starting with "card"
		// use the card prefab and all others use the keyword prefab.
		CardRuneDetailsBox popup = UISystem.Instance.FindMessageBox<CardRuneDetailsBox>();
		if (popup != null)
		{
			popup.Cancel();
		}
		string messageBox = "GUI/CommonWindows/CardRuneInfo/CardRuneDetailsKeywordBoxPrefab";
		if (linkText.StartsWith("card"))
		{
			messageBox = "GUI/CommonWindows/CardRuneInfo/CardRuneDetailsCardBoxPrefab";
		}
		UISystem.Instance.CreateMessageBox(messageBox, UILayer.ZOrder.Layer_Dialogue, delegate(UIMessageBox layer)
		{
			// The captured popup variable is reused to hold the new box before Init receives the
			// full link text.
			popup = (layer as CardRuneDetailsBox);
			popup.Init(linkText);
		});
	}

	public UILabel m_labelLv;

	public UILabel m_labelName;

	public SkillDiscrptionHtml m_labelDescribe;

	public UILabel campname1;

	public UILabel campname2;

	public UILabel campnumber1;

	public UILabel campnumber2;

	public UITexture campimg1;

	public UITexture campimg2;

	public GameObject m_btnDescribe;

	public GameObject m_objCamp1;

	public GameObject m_objCamp2;

	/// <summary>
	/// Set by Init and passed on by OnPreview; PreviewInit leaves it unchanged.
	/// </summary>
	public List<CooperactPower> CampDate;

	private List<DictionaryEntry> campPreviewlist = new List<DictionaryEntry>();

	public UITexture m_texActivated;

	public UISprite m_sprActivated;

	/// <summary>
	/// Active resonance ID from Init; a value below zero leaves the activated marker untouched
	/// there.
	/// </summary>
	public int curActiveid;
}
