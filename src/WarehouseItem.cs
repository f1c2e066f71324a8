/*
 * Displays one warehouse prop row and opens a dialog when it is clicked. Init fills the icon, the
 * name and the held count against the maximum from the catalogue entry and the user's entry, and
 * keeps the count as text in stock. OnClickItem chooses a dialog by the entry's Type and passes
 * the refresh delegate from WarehouseInterface on to the use dialogs.
 */
using System;
using LitJson;
using UnityEngine;

public class WarehouseItem : MonoBehaviour
{
	/// <summary>
	/// The callback type handed to the use dialogs; WarehouseInterface reloads its data only when
	/// state is 1.
	/// </summary>
	public delegate void Refresh(int state);

	public UITexture m_texItem;

	public UILabel m_labName;

	public UILabel m_labCount;

	public UILabel m_labCountMax;

	public JsonData item;

	public JsonData userItem;

	private Refresh refresh;

	/// <summary>
	/// The held count as text, "0" when the user has no entry; OnClickItem checks it before opening
	/// a use dialog.
	/// </summary>
	private string stock;

	public void Init(JsonData data, JsonData userdata, Refresh _refresh)
	{
		refresh = _refresh;
		item = data;
		userItem = userdata;
		Common.LoadPropImg(item["PropId"].ToString(), m_texItem);
		m_labName.text = item["Name"].ToString();
		if (userdata != null)
		{
			// MaxNum may be a JSON string or a number, so quotes are stripped from its JSON text
			// before parsing; "\"99\"" and 99 both become 99.
			int maxNum = int.Parse(data["MaxNum"].ToJson().Replace("\"", ""));
			int count = int.Parse(userdata["Cnt"].ToString());
			m_labCount.text = userdata["Cnt"].ToString();
			stock = userdata["Cnt"].ToString();
			m_labCountMax.text = "/" + data["MaxNum"].ToJson().Replace("\"", "");
			// The count is red at or above the cap, such as 10 of 10, and cyan below it; with no
			// user entry it shows 0 in green.
			if (count >= maxNum)
			{
				m_labCount.color = UnityEngine.Color.red;
			}
			else
			{
				m_labCount.color = UnityEngine.Color.cyan;
			}
		}
		else
		{
			m_labCountMax.text = "/" + data["MaxNum"].ToJson().Replace("\"", "");
			m_labCount.text = "0";
			stock = "0";
			m_labCount.color = UnityEngine.Color.green;
		}
	}

	private void OnClickItem()
	{
		if (item["Type"].ToString() == "100")
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeBoxPrefab", delegate(UIMessageBox layer)
			{
				string description = item["Description"].ToString();
				string agreeText = LanguageSystem.Instance.IDTable.GetUIString("agree");
				string useText = LanguageSystem.Instance.IDTable.GetUIString("Use");
				PropConsumeBox consumeBox = layer.GetComponent<PropConsumeBox>();
				consumeBox.m_labContent.gameObject.transform.localPosition = new UnityEngine.Vector3(-230f, 38f, consumeBox.m_texPropIcon.transform.localPosition.z);
				consumeBox.Init(description, "", false, agreeText, useText, delegate(int ret)
				{
					// Only result 2 acts; when nothing is held, a notice opens instead of the
					// multi-use box.
					if (ret == 2)
					{
						if (stock == "0")
						{
							UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox e)
							{
								e.GetComponent<AlphaBox>().Init("UI_Equip_LackProp", "dialog_sclose");
							});
						}
						else
						{
							UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeMultiBoxPrefab", delegate(UIMessageBox box)
							{
								box.GetComponent<PropConsumeMultiBox>().Init(item, stock, refresh);
							});
						}
					}
				});
			});
		}
		else if (item["Type"].ToString() == "200")
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeBoxPrefab", delegate(UIMessageBox layer)
			{
				string description = item["Description"].ToString();
				string agreeText = LanguageSystem.Instance.IDTable.GetUIString("agree");
				string useText = LanguageSystem.Instance.IDTable.GetUIString("Use");
				PropConsumeBox consumeBox = layer.GetComponent<PropConsumeBox>();
				if (GameClient.Instance.m_strLanguage == "en")
				{
					consumeBox.m_labContent.GetComponent<UILabel>().lineWidth = 350;
				}
				// Async so that it can await the gift bag box's creation before calling Init on
				// it.
				consumeBox.Init(description, "", false, agreeText, useText, async delegate(int ret)
				{
					if (ret == 2)
					{
						if (stock == "0")
						{
							UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox e)
							{
								e.GetComponent<AlphaBox>().Init("UI_Equip_LackProp", "dialog_sclose");
							});
						}
						else
						{
							PropGiftBagBox giftBagBox = await PropGiftBagBox.Create();
							giftBagBox.Init(item, 1, refresh);
						}
					}
				});
			});
		}
		else
		{
			// Any other Type only opens a detail box.
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropDetailBoxPrefab", delegate(UIMessageBox box)
			{
				box.GetComponent<PropDetailBox>().init(item);
			});
		}
	}
}
