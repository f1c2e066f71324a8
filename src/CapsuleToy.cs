/*
 * Runs a capsule-draw window on top of a server-side activity. RefreshPage fetches the activity
 * state into capsuleToyData, then fills the labels, the random-award slots, the final-award picker
 * and the chosen final award from it. A draw goes through OnClickLottery, which opens the picker
 * until a final award is chosen and otherwise shows a cost prompt. OnClickExchangeTipPageConfirm
 * then requests a result and shows it, either directly or after the StarAnimation coroutine.
 * ShowResult updates capsuleToyData in place instead of fetching it again, and reloads the page
 * only when the server reports the round is over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class CapsuleToy : UIWindow
{
	public UILabel m_time;

	public UILabel m_inoriStone;

	public UILabel m_currency;

	public UILabel m_consume;

	public GameObject m_checkMark;

	/// <summary>
	/// One slot per random award, filled in dictionary order by RefreshAward; ShowResult reaches a
	/// slot by AwardId minus one.
	/// </summary>
	public CapsuleToyAward[] m_awardList;

	public GameObject m_bestAwardSelectBtn;

	public CardObject m_bestAwardCard;

	public CommonReward m_bestAwardItem;

	public UILabel m_bestAwardName;

	public GameObject m_cardReceived;

	public GameObject m_itemReceived;

	public GameObject m_awardBg;

	/// <summary>
	/// Highlights cycled by StarAnimation: indices 0 to 7 follow the random awards and index 8
	/// stands for the final award, as CalculateNext and the "Final"-to-9 mapping expect.
	/// </summary>
	public GameObject[] checkboxList;

	/// <summary>
	/// m_lottery1 is shown when idle and m_lottery2 while a draw is in flight; the two are always
	/// switched as a pair.
	/// </summary>
	public GameObject m_lottery1;

	public GameObject m_lottery2;

	public GameObject m_selectAwardPage;

	/// <summary>
	/// Entries line up with FinalAward in iteration order; m_checkList marks the current pick.
	/// </summary>
	public GameObject[] m_selectAwardList;

	public GameObject[] m_checkList;

	public GameObject m_exchangeTipPage;

	public UILabel m_exchangeTip2;

	public UILabel m_exchangeTip3;

	/// <summary>
	/// Response of the Default request; draws change it in place so the labels can be read again
	/// without another request.
	/// </summary>
	private JsonData capsuleToyData;

	/// <summary>
	/// Total spin time in seconds for StarAnimation; the last second is the slowdown phase.
	/// </summary>
	private float duration = 3.5f;

	/// <summary>
	/// Zero-based position in FinalAward chosen on the picker, or -1 for none; RefreshPage sets it
	/// back to -1.
	/// </summary>
	private int selectIndex = -1;

	/// <summary>
	/// One-based id of this round's final award, or -1 when none is chosen, which makes
	/// OnClickLottery open the picker.
	/// </summary>
	private int finalAwardID = -1;

	protected override void OnLoad(UISystem.Navigation op)
	{
		// RefreshPage finishes with OnLoadOK once its request has answered.
		op.startLoading = true;
		this.RefreshPage();
	}

	protected override void OnRefresh(UISystem.Navigation op)
	{
		this.RefreshPage();
	}

	/// <summary>
	/// Declared async void, so callers return at once and the page keeps its old data until the
	/// Default request answers.
	/// </summary>
	public async void RefreshPage()
	{
		// The skip-animation flag is kept per user as the "True"/"False" string that OnClickCheck
		// writes.
		this.m_checkMark.SetActive(PlayerPrefs.GetString("capsuleToy" + UserData.Instance.Info.UID) == "True");
		// Bridges the callback request to await; nothing below runs, OnLoadOK included, until the
		// callback has replaced capsuleToyData.
		TaskCompletionSource<bool> task = new TaskCompletionSource<bool>();
		GameServer.Instance.Request("gachapon.php?do=Default", null, delegate(GameServer.Response ret)
		{
			this.capsuleToyData = ret.Data;
			task.SetResult(result: true);
		});
		await task.Task;
		this.selectIndex = -1;
		this.m_time.text = this.GetTime();
		this.m_inoriStone.text = this.GetInoriStone();
		this.m_currency.text = this.GetCurrency();
		this.m_consume.text = this.GetPropConsume();
		this.RefreshAward();
		this.RefreshSelectAwardPage();
		this.SetFinalAward();
		UISystem.Instance.OnLoadOK(base.gameObject);
	}

	public void RefreshAward()
	{
		JsonData randomAward = this.GetRandomAward();
		int awardIndex = 0;
		// Keys are passed on as strings and values are assigned slot by slot, so m_awardList needs
		// at least as many entries as RandomAward has.
		foreach (DictionaryEntry item in (IDictionary)randomAward)
		{
			this.m_awardList[awardIndex].Init((JsonData)item.Value, item.Key.ToString());
			awardIndex++;
		}
	}

	public void SetFinalAward()
	{
		// A round info without curRound means no final award is chosen: the select button is
		// shown, every final-award visual is hidden, and finalAwardID is cleared.
		if (!this.capsuleToyData["UserCurRoundInfo"].Contains("curRound"))
		{
			this.m_bestAwardSelectBtn.SetActive(true);
			this.m_bestAwardCard.gameObject.SetActive(false);
			this.m_bestAwardItem.gameObject.SetActive(false);
			this.m_bestAwardName.gameObject.SetActive(false);
			this.m_cardReceived.SetActive(false);
			this.m_itemReceived.SetActive(false);
			this.finalAwardID = -1;
			return;
		}
		this.m_bestAwardSelectBtn.SetActive(false);
		JsonData choiceFinalAwardIndex = this.GetChoiceFinalAwardIndex();
		string awardType = choiceFinalAwardIndex["AwardType"].ToString();
		string awardValue = choiceFinalAwardIndex["AwardValue"].ToString();
		// The id comes from selectFinalAward, while the picture and name come from FinalAwardInfo.
		this.finalAwardID = int.Parse(this.capsuleToyData["UserCurRoundInfo"]["selectFinalAward"].ToString());
		// Only type "4" (card) and "10" (item) are drawn; other types leave both visuals as they
		// were.
		if (awardType == "4")
		{
			CardData cardForID = Singleton<CardDataBase>.Instance.GetCardForID(awardValue);
			this.m_bestAwardCard.Init(cardForID);
			this.m_bestAwardCard.gameObject.SetActive(true);
			// The received stamp shows once the round info holds a GetFinalAward key.
			this.m_cardReceived.SetActive(this.CheckFinalAwardState());
		}
		else if (awardType == "10")
		{
			this.m_bestAwardItem.Init(choiceFinalAwardIndex, true);
			this.m_bestAwardName.text = Common.GetAwardNameByAwardType(awardType, awardValue);
			this.m_bestAwardItem.gameObject.SetActive(true);
			this.m_bestAwardName.gameObject.SetActive(true);
			this.m_itemReceived.SetActive(this.CheckFinalAwardState());
		}
	}

	public void OnClickExchenge()
	{
		UISystem.Instance.CreateWindow("GUI/ExchangeStore/ExchangeStore", delegate(UIWindow layer)
		{
			layer.GetComponent<UIExchangeStore>().isFromCapsuleToy = true;
		});
	}

	public void OnClickInoriStone()
	{
		// The store opens only with an ID card or phone bound; otherwise the binding prompt is
		// shown.
		if (UserPassportData.isIDCardBound || UserPassportData.isPhoneBound)
		{
			UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", delegate(UIWindow layer)
			{
				layer.GetComponent<UIStoreNew>().OnClickJinnzhuan();
			});
		}
		else
		{
			UISystem.Instance.CreateMessageBox("GUI/Store/ChooseBindingTypeMessagebox", delegate
			{
			});
		}
	}

	public void OnClickRule()
	{
		UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/CommonRole", delegate(UIMessageBox layer)
		{
			layer.GetComponent<CommonRole>().CapsuleToy(this.GetRuleDes());
		});
	}

	public void OnClickResetAward()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeBoxPrefab", delegate(UIMessageBox layer)
		{
			string _message = LanguageSystem.Instance.IDTable.GetUIString("CapsuleToy_CapsuleToy");
			PropConsumeBox consumeBox = layer.GetComponent<PropConsumeBox>();
			string consumeTip;
			// Resetting costs 0 once the final award is collected this round, and ResetConsume
			// otherwise.
			if (this.CheckFinalAwardState())
			{
				consumeTip = Common.FillString(_message, "0");
			}
			else
			{
				consumeTip = Common.FillString(_message, this.capsuleToyData["ResetConsume"].ToString());
			}
			consumeBox.Init(consumeTip, "00", true, "", "", delegate(int ret)
			{
				// Only result 2 sends the Reset request, and its answer reloads the whole page.
				if (ret == 2)
				{
					GameServer.Instance.Request("gachapon.php?do=Reset", null, delegate
					{
						this.RefreshPage();
					});
				}
			});
		});
	}

	public void OnClickCheck()
	{
		this.m_checkMark.SetActive(!this.m_checkMark.activeSelf);
		// RefreshPage reads this value back; while it is set, draws skip StarAnimation.
		PlayerPrefs.SetString("capsuleToy" + UserData.Instance.Info.UID, this.m_checkMark.activeSelf.ToString());
	}

	public void OnClickClose()
	{
		// User info is requested again on leaving, because draws here only change the local
		// capsuleToyData.
		UserData.Instance.RequestUserInfo();
		UISystem.Instance.Backward(base.gameObject);
	}

	public void OnClickLottery()
	{
		if (this.finalAwardID == -1)
		{
			this.OnClickSelectAwardPage();
			return;
		}
		this.m_exchangeTip2.text = global::Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CapsuleToy_ExchangeTip2"), this.GetStoneConsume());
		this.m_exchangeTip3.text = global::Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CapsuleToy_ExchangeTip3"), this.GetPropConsume());
		this.m_exchangeTipPage.SetActive(true);
	}

	private void ShowResult(JsonData result)
	{
		// AwardId is either "Final" or a one-based slot number.
		string awardId = result["AwardId"].ToString();
		bool roundOver = result["CurRoundOver"].ToString() == "1";
		JsonData award = this.SetAwardState(awardId);
		string awardType = award["AwardType"].ToString();
		string awardValue = award["AwardValue"].ToString();
		// The current stone cost is subtracted before SetNextConsume overwrites it, e.g. stone
		// 500, cost 100, next cost 150 gives 400 and a next cost of 150; reversing the two would
		// subtract 150.
		this.SetInoriStone(-int.Parse(this.GetStoneConsume()));
		this.SetNextConsume(result["UserNextPropConsume"].ToString(), result["UserNextStoneConsume"].ToString());
		// Type "88" adds AwardValue to the stone count, and item "529" adds AwardNum to the
		// currency, so the labels below already include the prize.
		if (awardType == "88")
		{
			this.SetInoriStone(int.Parse(awardValue));
		}
		else if (awardType == "10" && awardValue == "529")
		{
			this.SetCurrency(int.Parse(award["AwardNum"].ToString()));
		}
		this.m_inoriStone.text = this.GetInoriStone();
		this.m_currency.text = this.GetCurrency();
		this.m_consume.text = this.GetPropConsume();
		// A final award lights the received stamp for its kind; a numbered award lights its slot.
		if (awardId == "Final")
		{
			if (awardType == "10")
			{
				this.m_itemReceived.SetActive(true);
			}
			else
			{
				this.m_cardReceived.SetActive(true);
			}
		}
		else
		{
			// AwardId is 1-based here, hence awardNumber - 1.
			int awardNumber = int.Parse(awardId);
			// An id above the slot count leaves every stamp as it is.
			if (awardNumber <= this.m_awardList.Length)
			{
				this.m_awardList[awardNumber - 1].SetState(state: true);
			}
		}
		UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/SeasonReceiveAward", delegate(UIMessageBox box)
		{
			box.GetComponent<SeasonReceiveAward>().Init(new JsonData
			{
				award
			});
		});
		// Only at round end is everything fetched again, and SetFinalAward then clears
		// finalAwardID if the new round has no curRound.
		if (roundOver)
		{
			this.RefreshPage();
		}
	}

	/// <summary>
	/// Draws a random highlight index other than previousIndex and retries by recursion when the
	/// slot is already won: index 8 is skipped once GetFinalAward is set, and any other index is
	/// skipped when its RandomAward entry has Get "1".
	/// </summary>
	private int CalculateNext(int previousIndex)
	{
		int nextIndex = UnityEngine.Random.Range(0, this.checkboxList.Length);
		if (nextIndex == previousIndex)
		{
			return this.CalculateNext(previousIndex);
		}
		if (nextIndex == 8)
		{
			if (this.CheckFinalAwardState())
			{
				return this.CalculateNext(previousIndex);
			}
			return nextIndex;
		}
		// RandomAward is indexed here by position, not by key.
		if (this.GetRandomAward()[nextIndex]["Get"].ToString() == "1")
		{
			return this.CalculateNext(previousIndex);
		}
		return nextIndex;
	}

	/// <summary>
	/// Spins the highlight at 0.14 s steps until about 2.5 s (18 steps, about 2.52 s), then
	/// lengthens each step by 0.04 s (0.18, 0.22, 0.26, 0.30, 0.34) until past 3.5 s, pauses 0.40
	/// s, and lands on the result.
	/// </summary>
	private IEnumerator StarAnimation(JsonData data)
	{
		string awardId = data["AwardId"].ToString();
		// "Final" maps to 9 so that result - 1 is 8, the final-award highlight; numbered ids map
		// straight to their slot.
		int result = ((!(awardId == "Final")) ? int.Parse(awardId) : 9);
		float decelerationTime = duration - 1f;
		float consumeDuration = 0f;
		float interval = 0.14f;
		// Starting at 0 means the first step switches slot 0 off and keeps the first pick away
		// from it.
		int previousIndex = 0;
		while (true)
		{
			if (consumeDuration <= decelerationTime)
			{
				yield return new WaitForSeconds(interval);
				checkboxList[previousIndex].SetActive(false);
				previousIndex = CalculateNext(previousIndex);
				checkboxList[previousIndex].SetActive(true);
				consumeDuration += interval;
			}
			else
			{
				if (!(consumeDuration <= duration) || !(consumeDuration > decelerationTime))
				{
					break;
				}
				interval += 0.04f;
				yield return new WaitForSeconds(interval);
				checkboxList[previousIndex].SetActive(false);
				previousIndex = CalculateNext(previousIndex);
				checkboxList[previousIndex].SetActive(true);
				consumeDuration += interval;
			}
		}
		interval += 0.06f;
		yield return new WaitForSeconds(interval);
		// When the spin already rests on the target, the target is not switched off before it is
		// lit.
		if (previousIndex != result - 1)
		{
			checkboxList[previousIndex].SetActive(false);
		}
		checkboxList[result - 1].SetActive(true);
		yield return new WaitForSeconds(1f);
		// The idle state comes back before ShowResult, and the landing highlight is cleared after
		// the result box opens.
		m_lottery1.SetActive(true);
		m_lottery2.SetActive(false);
		ShowResult(data);
		checkboxList[result - 1].SetActive(false);
	}

	public void OnClickSelectAwardPage()
	{
		this.m_selectAwardPage.SetActive(true);
	}

	public void CloseSelectAwardPage()
	{
		this.m_selectAwardPage.SetActive(false);
	}

	public void OnClickSelectAwardConfirm()
	{
		// Confirming without a pick does nothing.
		if (this.selectIndex == -1)
		{
			return;
		}
		WWWForm form = new WWWForm();
		// selectIndex is zero-based and FinalId one-based; the returned AwardId becomes
		// finalAwardID and is used one-based against FinalAward.
		form.AddField("FinalId", (this.selectIndex + 1).ToString());
		GameServer.Instance.Request("gachapon.php?do=SelectFinalAward", form, delegate(GameServer.Response ret)
		{
			this.finalAwardID = int.Parse(ret.Data["AwardId"].ToString());
			this.m_selectAwardPage.SetActive(false);
			// selectIndex still holds the pick from before the request, so the right check mark is
			// cleared.
			this.m_checkList[this.selectIndex].SetActive(false);
			this.m_bestAwardSelectBtn.SetActive(false);
			JsonData chosenAward = this.GetFinalAward()[this.finalAwardID - 1];
			string awardType = chosenAward["AwardType"].ToString();
			string awardValue = chosenAward["AwardValue"].ToString();
			if (awardType == "4")
			{
				CardData cardForID = Singleton<CardDataBase>.Instance.GetCardForID(awardValue);
				this.m_bestAwardCard.Init(cardForID);
				this.m_bestAwardCard.gameObject.SetActive(true);
			}
			else if (awardType == "10")
			{
				this.m_bestAwardItem.Init(chosenAward, true);
				this.m_bestAwardName.text = global::Common.GetAwardNameByAwardType(awardType, awardValue);
				this.m_bestAwardItem.gameObject.SetActive(true);
				this.m_bestAwardName.gameObject.SetActive(true);
			}
		});
	}

	public void SelectAward(GameObject obj)
	{
		// The object's name must be the zero-based FinalAward position; won entries cannot be
		// picked, and only one check mark is lit at a time.
		int awardIndex = int.Parse(obj.name);
		if (!(this.GetFinalAward()[awardIndex]["Get"].ToString() == "1"))
		{
			if (this.selectIndex != -1)
			{
				this.m_checkList[this.selectIndex].SetActive(false);
			}
			this.selectIndex = awardIndex;
			this.m_checkList[this.selectIndex].SetActive(true);
		}
	}

	public void RefreshSelectAwardPage()
	{
		JsonData finalAward = this.GetFinalAward();
		int awardIndex = 0;
		foreach (DictionaryEntry item in (IDictionary)finalAward)
		{
			JsonData award = item.Value as JsonData;
			string awardType = award["AwardType"].ToString();
			string awardValue = award["AwardValue"].ToString();
			// Children are found by name and only switched on here; types other than "4" and "10"
			// show neither.
			if (awardType == "4")
			{
				Transform cardBig = this.m_selectAwardList[awardIndex].transform.Find("CardBig");
				cardBig.gameObject.SetActive(true);
				CardData cardForID = Singleton<CardDataBase>.Instance.GetCardForID(awardValue);
				cardBig.GetComponent<CardObject>().Init(cardForID);
			}
			else if (awardType == "10")
			{
				Transform itemNode = this.m_selectAwardList[awardIndex].transform.Find("item");
				itemNode.gameObject.SetActive(true);
				itemNode.Find("AwardItem").GetComponent<CommonReward>().Init(award, true);
				itemNode.Find("label").GetComponent<UILabel>().text = Common.GetAwardNameByAwardType(awardType, awardValue);
			}
			this.m_selectAwardList[awardIndex].transform.Find("received").gameObject.SetActive(award["Get"].ToString() == "1");
			awardIndex++;
		}
	}

	public void OnClickExchangeTipPageConfirm()
	{
		// Both values are compared as numbers; when stone is short, a notice is shown and the
		// prompt closes without a request.
		if (int.Parse(this.GetStoneConsume()) > int.Parse(this.GetInoriStone()))
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/RectConfirmBoxPrefab", delegate(UIMessageBox box)
			{
				(box as RectConfirmBox).Init("BattlePass_diamondShortage", "appUpdate_ok");
			});
			this.m_exchangeTipPage.SetActive(false);
			return;
		}
		// The in-flight state is shown before the request is sent.
		this.m_lottery1.SetActive(false);
		this.m_lottery2.SetActive(true);
		this.m_exchangeTipPage.SetActive(false);
		GameServer.Instance.Request("gachapon.php?do=RandUserAward", null, delegate(GameServer.Response ret)
		{
			// The animation is skipped when the checkbox is set or IsLastAward holds; IsLastAward
			// runs before ShowResult, so it sees the state from before this draw.
			if (this.m_checkMark.activeSelf || this.IsLastAward())
			{
				this.m_lottery1.SetActive(true);
				this.m_lottery2.SetActive(false);
				this.ShowResult(ret.Data);
			}
			else
			{
				StartCoroutine(StarAnimation(ret.Data));
			}
		});
	}

	public void OnClickExchangeTipPageCancel()
	{
		this.m_exchangeTipPage.SetActive(false);
	}

	private string GetRuleDes()
	{
		return this.capsuleToyData["AcTivityInfo"]["Desc"].ToString();
	}

	private string GetTime()
	{
		return this.capsuleToyData["AcTivityInfo"]["StartDate"].ToString() + "~" + this.capsuleToyData["AcTivityInfo"]["EndDate"].ToString();
	}

	private string GetInoriStone()
	{
		return this.capsuleToyData["InoriStone"].ToString();
	}

	private string GetCurrency()
	{
		return this.capsuleToyData["PropInfo"]["Num"].ToString();
	}

	private string GetPropConsume()
	{
		return this.capsuleToyData["UserNextPropConsume"].ToString();
	}

	private string GetStoneConsume()
	{
		return this.capsuleToyData["UserNextStoneConsume"].ToString();
	}

	private JsonData GetRandomAward()
	{
		return this.capsuleToyData["AcTivityInfo"]["RandomAward"];
	}

	private JsonData GetFinalAward()
	{
		return this.capsuleToyData["AcTivityInfo"]["FinalAward"];
	}

	private JsonData GetChoiceFinalAwardIndex()
	{
		return this.capsuleToyData["UserCurRoundInfo"]["FinalAwardInfo"];
	}

	private bool CheckFinalAwardState()
	{
		return this.capsuleToyData["UserCurRoundInfo"].Contains("GetFinalAward");
	}

	/// <summary>
	/// Counts RandomAward entries with Get "1" by position and adds one when GetFinalAward is
	/// present; true only for exactly 8.
	/// </summary>
	private bool IsLastAward()
	{
		int wonCount = 0;
		JsonData randomAward = this.GetRandomAward();
		for (int i = 0; i < randomAward.Count; i++)
		{
			if (randomAward[i]["Get"].ToString() == "1")
			{
				wonCount++;
			}
		}
		if (this.CheckFinalAwardState())
		{
			wonCount++;
		}
		return wonCount == 8;
	}

	private void SetNextConsume(string nextPropConsume, string nextStoneConsume)
	{
		this.capsuleToyData["UserNextPropConsume"] = nextPropConsume;
		this.capsuleToyData["UserNextStoneConsume"] = nextStoneConsume;
	}

	private void SetInoriStone(int value)
	{
		// The value is read as an int, the change is added, and the result is stored, e.g. "500"
		// and -100 give 400, which ToString returns as "400".
		this.capsuleToyData["InoriStone"] = int.Parse(this.capsuleToyData["InoriStone"].ToString()) + value;
	}

	private void SetCurrency(int value)
	{
		this.capsuleToyData["PropInfo"]["Num"] = int.Parse(this.capsuleToyData["PropInfo"]["Num"].ToString()) + value;
	}

	/// <summary>
	/// "Final" sets GetFinalAward, which CheckFinalAwardState tests by key, and marks the chosen
	/// FinalAward entry won unless finalAwardID is 3, so that entry stays selectable; a number
	/// marks the matching one-based RandomAward entry. The entry is returned for ShowResult to
	/// read.
	/// </summary>
	private JsonData SetAwardState(string index)
	{
		if (index == "Final")
		{
			this.capsuleToyData["UserCurRoundInfo"]["GetFinalAward"] = "1";
			JsonData chosenAward = this.capsuleToyData["AcTivityInfo"]["FinalAward"][this.finalAwardID - 1];
			if (this.finalAwardID != 3)
			{
				chosenAward["Get"] = "1";
			}
			return chosenAward;
		}
		JsonData award = this.capsuleToyData["AcTivityInfo"]["RandomAward"][int.Parse(index) - 1];
		award["Get"] = "1";
		return award;
	}
}
