/*
 * Runs the window that sells the battle pass tiers. OnLoad closes at once when there are no gifts;
 * otherwise it fills the left grid with preview awards and the right grid with AwardVip2 awards,
 * sets both buy buttons from the role's Vip value, and, when a banner URL exists, holds the load
 * state until the image request finishes. A buy goes straight to payment when the gift has one
 * channel, or opens a channel picker that gets Refresh as its callback. After a payment, the
 * battle pass info is fetched again, the buttons are rebuilt and the bonus page is told to update.
 * isBuyInterval blocks repeated taps while a purchase is in flight.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

public class BuyBattlePass : UIWindow
{
	public GameObject m_buyBattlePassItem;

	public UITexture m_tex_banner;

	public UILabel m_leftBuyBtnLable;

	public UIButton m_leftBuyBtn;

	public GameObject m_leftGrid;

	private GoodsData m_leftGoodsData;

	public UILabel m_rightBuyBtnLable;

	public UIButton m_rightBuyBtn;

	public GameObject m_rightGrid;

	private GoodsData m_rightGoodsData;

	private Dictionary<string, GoodsData> m_productList;

	private BattlePassAllInfo battlePassAllInfo;

	/// <summary>
	/// Set when a buy starts and cleared once its refresh finishes, so a second tap during that
	/// time returns at once.
	/// </summary>
	private bool isBuyInterval;

	protected override async void OnLoad(UISystem.Navigation op)
	{
		if (UserBattlePassData.Instance.BattlePassGiftList.Count == 0)
		{
			OnClickClose();
			return;
		}
		battlePassAllInfo = UserBattlePassData.Instance.BattlePassAllInfo;
		InitLeftAwardItem();
		InitRightAwardItem();
		InitBtnState();
		BattlePassController.AddListener(eventName.updateBuyBattlePassWindows, InitBtnState);
		// When the URL is null or empty, no download happens and OnLoadOK is not called here.
		if (!(UserBattlePassData.Instance.BattlePassAllInfo.Confinfo.ImgUrl == null) && !(UserBattlePassData.Instance.BattlePassAllInfo.Confinfo.ImgUrl == ""))
		{
			op.startLoading = true;
			TaskCompletionSource<bool> tc = new TaskCompletionSource<bool>();
			WebRequest.GetUrl(UserBattlePassData.Instance.BattlePassAllInfo.Confinfo.ImgUrl, delegate(UnityWebRequest res)
			{
				if (res.result == UnityWebRequest.Result.Success)
				{
					Texture mainTexture = (res.downloadHandler as DownloadHandlerTexture).texture;
					if (mainTexture != null)
					{
						m_tex_banner.mainTexture = mainTexture;
					}
				}
				// The task completes whether or not the request succeeded, so the window finishes
				// loading even without a banner.
				tc.SetResult(result: true);
			});
			await tc.Task;
			UISystem.Instance.OnLoadOK(base.gameObject);
		}
	}

	public void OnClickClose()
	{
		// Undoes the AddListener made in OnLoad.
		BattlePassController.RemoveListener(eventName.updateBuyBattlePassWindows);
		UISystem.Instance.Backward(base.gameObject);
	}

	public void OnClickRule()
	{
		UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/CommonRole", delegate(UIMessageBox layer)
		{
			layer.GetComponent<CommonRole>().init(18);
		});
	}

	/// <summary>
	/// Each Vip1Preview value is used as a one-based index into Awardscfg, and values at or past
	/// its length are skipped; with previews 10 and 20 and 30 configs, configs 9 and 19 are read,
	/// and one item is made per Vip1 award.
	/// </summary>
	private void InitLeftAwardItem()
	{
		for (int i = 0; i < battlePassAllInfo.UpAward.Vip1Preview.Length; i++)
		{
			if (battlePassAllInfo.UpAward.Vip1Preview[i] >= battlePassAllInfo.LevelAward.Awardscfg.Length)
			{
				continue;
			}
			Award[] vip1Awards = battlePassAllInfo.LevelAward.Awardscfg[battlePassAllInfo.UpAward.Vip1Preview[i] - 1].Vip1Awards;
			for (int j = 0; j < vip1Awards.Length; j++)
			{
				GameObject awardItem = Object.Instantiate(m_buyBattlePassItem);
				awardItem.GetComponent<buyBattlePassItem>().InitItem(vip1Awards[j]);
				awardItem.transform.parent = m_leftGrid.transform;
				// The local position and scale are reset after reparenting, so each item sits at
				// the grid origin at unit size.
				awardItem.transform.localPosition = Vector3.zero;
				awardItem.transform.localScale = new Vector3(1f, 1f, 1f);
				awardItem.name = "AwardItem_" + i;
			}
		}
	}

	private void InitRightAwardItem()
	{
		for (int i = 0; i < battlePassAllInfo.UpAward.AwardVip2.Length; i++)
		{
			GameObject awardItem = Object.Instantiate(m_buyBattlePassItem);
			awardItem.GetComponent<buyBattlePassItem>().InitItem(battlePassAllInfo.UpAward.AwardVip2[i]);
			awardItem.transform.parent = m_rightGrid.transform;
			awardItem.transform.localPosition = Vector3.zero;
			awardItem.transform.localScale = new Vector3(1f, 1f, 1f);
			awardItem.name = "AwardItem_" + i;
		}
	}

	/// <summary>
	/// Vip 0 offers both purchases, Vip 1 disables the left button and offers the right one, and
	/// any other value disables both.
	/// </summary>
	private void InitBtnState()
	{
		if (battlePassAllInfo.Roleinfo.Vip == 0)
		{
			// These defaults need at least two gifts; they are replaced below by any gift whose
			// type matches.
			m_leftGoodsData = UserBattlePassData.Instance.BattlePassGiftList[0];
			m_rightGoodsData = UserBattlePassData.Instance.BattlePassGiftList[1];
			for (int i = 0; i < UserBattlePassData.Instance.BattlePassGiftList.Count; i++)
			{
				// giftType is compared only after every double quote is removed, and the match
				// must be exact, including the trailing newline.
				if (UserBattlePassData.Instance.BattlePassGiftList[i].giftType.Replace("\"", "") == "{fixed:{90:1}}\n")
				{
					m_leftGoodsData = UserBattlePassData.Instance.BattlePassGiftList[i];
				}
				if (UserBattlePassData.Instance.BattlePassGiftList[i].giftType.Replace("\"", "") == "{fixed:{91:1}}\n")
				{
					m_rightGoodsData = UserBattlePassData.Instance.BattlePassGiftList[i];
				}
			}
			m_leftBuyBtnLable.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("BattlePass_buy"), m_leftGoodsData.productDefaultPrice);
			m_rightBuyBtnLable.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("BattlePass_buy"), m_rightGoodsData.productDefaultPrice);
		}
		else if (battlePassAllInfo.Roleinfo.Vip == 1)
		{
			// If no gift matches, m_rightGoodsData keeps whatever an earlier call left in it.
			for (int j = 0; j < UserBattlePassData.Instance.BattlePassGiftList.Count; j++)
			{
				if (UserBattlePassData.Instance.BattlePassGiftList[j].giftType.Replace("\"", "") == "{fixed:{92:1}}\n")
				{
					m_rightGoodsData = UserBattlePassData.Instance.BattlePassGiftList[j];
				}
			}
			m_leftBuyBtnLable.text = LanguageSystem.Instance.IDTable.GetUIString("BattlePass_haveBought");
			m_leftBuyBtn.isEnabled = false;
			m_rightBuyBtnLable.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("BattlePass_buy"), m_rightGoodsData.productDefaultPrice);
		}
		else
		{
			m_leftBuyBtnLable.text = LanguageSystem.Instance.IDTable.GetUIString("BattlePass_haveBought");
			m_leftBuyBtn.isEnabled = false;
			m_rightBuyBtnLable.text = LanguageSystem.Instance.IDTable.GetUIString("BattlePass_haveBought");
			m_rightBuyBtn.isEnabled = false;
		}
	}

	public async Task OnClickBuyBtnLeft()
	{
		if (isBuyInterval)
		{
			return;
		}
		isBuyInterval = true;
		if (m_leftGoodsData == null)
		{
			return;
		}
		// A gift with a single payment channel pays through pcs[0] directly; more channels go to
		// the picker below.
		if (m_leftGoodsData.data["pcs"].Count <= 1)
		{
			// On an Alipay result, the code waits 3 s and then fetches three times, 3 s apart, at
			// about 6, 9 and 12 s, and rebuilds the buttons each time.
			if ((await Singleton<StoreController>.Instance.PayByPassportForGift(m_leftGoodsData.data["pcs"][0]["payChannel"].ToString(), m_leftGoodsData)).isAlipay)
			{
				await Task.Delay(3000);
				for (int i = 1; i < 4; i++)
				{
					await Task.Delay(3000);
					await BattlePassController.GetAllBattlePassInfo();
					battlePassAllInfo = UserBattlePassData.Instance.BattlePassAllInfo;
					InitBtnState();
					BattlePassController.Trigger(eventName.updateBattlePassBonusPage);
				}
				isBuyInterval = false;
				return;
			}
			// Any other result gets one immediate refresh under the loading indicator.
			UISystem.Instance.StartLoading(base.gameObject);
			await BattlePassController.GetAllBattlePassInfo();
			battlePassAllInfo = UserBattlePassData.Instance.BattlePassAllInfo;
			InitBtnState();
			BattlePassController.Trigger(eventName.updateBattlePassBonusPage);
			UISystem.Instance.OnLoadOK(base.gameObject);
			isBuyInterval = false;
		}
		else
		{
			// isBuyInterval stays set here and is cleared at the end of Refresh.
			UISystem.Instance.CreateMessageBox("GUI/BattlePass/ChannelSwitchMessageBox", delegate(UIMessageBox layer)
			{
				layer.gameObject.GetComponent<ChannelSwitchMessageBox>().Init(m_leftGoodsData, Refresh);
			});
		}
	}

	/// <summary>
	/// Same flow as OnClickBuyBtnLeft, using m_rightGoodsData.
	/// </summary>
	public async Task OnClickBuyBtnRight()
	{
		if (isBuyInterval)
		{
			return;
		}
		isBuyInterval = true;
		if (m_rightGoodsData == null)
		{
			return;
		}
		if (m_rightGoodsData.data["pcs"].Count <= 1)
		{
			if ((await Singleton<StoreController>.Instance.PayByPassportForGift(m_rightGoodsData.data["pcs"][0]["payChannel"].ToString(), m_rightGoodsData)).isAlipay)
			{
				await Task.Delay(3000);
				for (int i = 1; i < 4; i++)
				{
					await Task.Delay(3000);
					await BattlePassController.GetAllBattlePassInfo();
					battlePassAllInfo = UserBattlePassData.Instance.BattlePassAllInfo;
					InitBtnState();
					BattlePassController.Trigger(eventName.updateBattlePassBonusPage);
				}
				isBuyInterval = false;
				return;
			}
			UISystem.Instance.StartLoading(base.gameObject);
			await BattlePassController.GetAllBattlePassInfo();
			battlePassAllInfo = UserBattlePassData.Instance.BattlePassAllInfo;
			InitBtnState();
			BattlePassController.Trigger(eventName.updateBattlePassBonusPage);
			UISystem.Instance.OnLoadOK(base.gameObject);
			isBuyInterval = false;
		}
		else
		{
			UISystem.Instance.CreateMessageBox("GUI/BattlePass/ChannelSwitchMessageBox", delegate(UIMessageBox layer)
			{
				layer.gameObject.GetComponent<ChannelSwitchMessageBox>().Init(m_rightGoodsData, Refresh);
			});
		}
	}

	/// <summary>
	/// Follows the same polling schedule as the Alipay path: a 3 s wait, then three fetches 3 s
	/// apart, before taps are allowed again.
	/// </summary>
	public async Task Refresh()
	{
		isBuyInterval = true;
		await Task.Delay(3000);
		for (int i = 1; i < 4; i++)
		{
			await Task.Delay(3000);
			await BattlePassController.GetAllBattlePassInfo();
			battlePassAllInfo = UserBattlePassData.Instance.BattlePassAllInfo;
			InitBtnState();
			BattlePassController.Trigger(eventName.updateBattlePassBonusPage);
		}
		isBuyInterval = false;
	}
}
