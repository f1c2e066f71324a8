/*
 * Runs the main-screen first-recharge reward box: an idle animation loop, and a pop-up panel
 * listing the rewards of the welfare entry with Id "1001". The animation is chained through
 * timers. BoxShake plays the shake tween, its finish opens the lid and lights up, and
 * OnBoxAnimFinished later closes the lid and schedules the next shake. Meanwhile Update twinkles
 * random stars whenever the box is not shaking. RequestWelfareData sets button visibility and lays
 * out the awards, and a claim goes through OnAckReceive, which shows the bonuses before hiding the
 * controller.
 */
using UnityEngine;
using LitJson;

public class FirstPayController : MonoBehaviour
{
	private const string FirstPayID = "1001";

	public TweenRotation	m_tweenBox;
	public GameObject		m_objBoxCover;
	public GameObject		m_objLight;
	public StarPlayer[]		m_stars;
	public GameObject		m_objFirstPayPanel;
	public GameObject		m_objMask;
	public GameObject		m_objContent;
	public GameObject		m_objBtnRecharge;
	public GameObject		m_objBtnRecieve;
	public WelfareAward		m_bigAward;
	public WelfareAward[]	m_smallAwards;

	public UITexture firstPaybg;
	public TimeCountdown m_Timelimit;
	public UILabel m_Timelimittxt;

	float m_fBoxCoverMoveTime = 0.6f;
	Vector3 m_vecBoxCoverClose = new Vector3(0, 0, -18f);
	float m_fStarShiningDeley = 2f;

	private MainInterface m_mainInterface;
	private bool m_bInLoading;
	private bool m_bBoxShaking;
	private float m_fCounter;
	private Vector3[] m_vecPosRecords;


	public void Init(MainInterface main)
	{
		m_mainInterface = main;
		m_objMask.GetComponent<UIWidget>().alpha = 0;
		m_objContent.transform.localScale = Vector3.zero;
		m_objFirstPayPanel.SetActive(false);

		// Small-award positions are recorded once, so later layouts can average them without drift
		// from earlier moves.
		int num = m_smallAwards.Length;
		m_vecPosRecords = new Vector3[num];
		while ((--num) > -1)
		{
			m_vecPosRecords[num] = m_smallAwards[num].transform.localPosition;
		}
		m_tweenBox.onFinished = BoxCoverOpen;
		GameClient.Instance.NextTick(BoxShake, Random.Range(0f, 3f));
		this.RequestWelfareData(false, null);
	}

	private void BoxShake()
	{
		// Delayed callbacks can fire after the object is destroyed. Unity's bool check on a
		// destroyed component returns false, so these returns stop work on a dead controller.
		if (!this)
			return;
		
		m_tweenBox.Reset();
		// The assignment sets the shaking flag and passes true to Play in one step, which pauses
		// the star twinkles in Update.
		m_tweenBox.Play(m_bBoxShaking = true);
	}

	private void BoxCoverOpen(UITweener t)
	{
		m_bBoxShaking = false;

		TweenRotation tr = TweenRotation.Begin(m_objBoxCover, m_fBoxCoverMoveTime, Quaternion.identity);
		tr.delay = 0.1f;
		tr.method = UITweener.Method.EaseInOut;
		TweenAlpha ta = TweenAlpha.Begin(m_objLight, m_fBoxCoverMoveTime, 1f);
		ta.delay = 0.1f;
		ta.method = UITweener.Method.EaseInOut;

		// The same alpha tween is reused for a steady glow. onFinished is cleared so this setup
		// runs once, and PingPong then swings the light between 1 and 0.6 every 0.6 seconds.
		ta.onFinished = (UITweener tw) =>
		{
			m_fCounter = 0;
			m_fStarShiningDeley = Random.Range(0f, 2f);

			(tw as TweenAlpha).from = 1f;
			(tw as TweenAlpha).to = 0.6f;
			(tw as TweenAlpha).duration = 0.6f;

			TweenAlpha _t = tw as TweenAlpha;
			_t.Reset();
			_t.onFinished = null;
			_t.style = UITweener.Style.PingPong;
			_t.method = UITweener.Method.Linear;
			_t.Play(true);
		};

		GameClient.Instance.NextTick(OnBoxAnimFinished, Random.Range(3f, 6f));
	}

	private void OnBoxAnimFinished()
	{
		if (!this)
			return;
		
		TweenRotation tr = TweenRotation.Begin(m_objBoxCover, m_fBoxCoverMoveTime, Quaternion.Euler(m_vecBoxCoverClose));
		tr.method = UITweener.Method.EaseInOut;
		TweenAlpha ta = TweenAlpha.Begin(m_objLight, m_fBoxCoverMoveTime, 0f);
		ta.method = UITweener.Method.EaseInOut;

		// The next shake waits between 1.8 and 2.6 seconds, since three lid-move times make 1.8.
		GameClient.Instance.NextTick(BoxShake, Random.Range(m_fBoxCoverMoveTime * 3, 2.6f));
	}

	private void Update()
	{
		if (m_bBoxShaking)
			return;

		m_fCounter += Time.deltaTime;
		if (m_fCounter > m_fStarShiningDeley)
		{
			m_fCounter = 0;
			m_fStarShiningDeley = Random.Range(0.3f, 2.5f);
			m_stars[Random.Range(0, m_stars.Length)].Play();
		}
	}

	#region Button Click
	private void OnClickBtnFirstPay()
	{
		// Blocks repeat clicks while a welfare request is still pending.
		if (m_bInLoading)
			return;

		this.RequestWelfareData(true, () =>
		{
			if (!this)
				return;

			m_objFirstPayPanel.SetActive(true);
			TweenAlpha.Begin(m_objMask, 0.2f, 0.75f);
			TweenScale.Begin(m_objContent, 0.2f, Vector3.one);
		});
	}

	private void RequestWelfareData(bool showLoading, System.Action callback)
	{
		m_bInLoading = true;

		if (showLoading)
		{
			UISystem.Instance.StartLoading(m_mainInterface.gameObject);
		}

		// request from server
		GameServer.Instance.Request("shop.php?do=GetWelfare", null, (GameServer.Response res) =>
		{
			if (!this)
				return;
			
			m_bInLoading = false;
			if (showLoading)
			{
				UISystem.Instance.OnLoadOK(m_mainInterface.gameObject);
			}
			if (!res.Success)
				return;

			JsonData data = null;
			int count = 0;
			if (res.Data.Contains("PayWelfare"))
			{
				data = res.Data["PayWelfare"];
				count = data.Count;

				for (int i = 0; i < count; i++)
				{
					// Get "2" hides this controller and the main interface's first-pay entry. "1"
					// shows the receive button and "0" the recharge button; any other value shows
					// neither. data then switches to this entry's Award list, or to null if it has
					// none.
					if (data[i]["Id"].ToString() == FirstPayID)
					{
						string get = data[i]["Get"].ToString();
						gameObject.SetActive(get != "2");
						if (get == "2")
						{
							m_mainInterface.m_pobjFirstPay.gameObject.SetActive(false);
						}
						m_objBtnRecieve.SetActive(get == "1");
						m_objBtnRecharge.SetActive(get == "0");
						data = data[i].Contains("Award") ? data[i]["Award"] : null;
						break;
					}
				}
			}
			if (data == null)
			{
				return;
			}

			count = data.Count;
			if (count < 1)
				return;

			// The first award fills the big slot and the rest fill the small slots in order;
			// unused small slots are hidden.
			m_bigAward.Init(data[0]);
			int maxSmaller = m_smallAwards.Length;
			for (int i = 0; i < maxSmaller; i++)
			{
				if (i + 1 < count)
				{
					m_smallAwards[i].gameObject.SetActive(true);
					m_smallAwards[i].Init(data[i + 1]);
				}
				else
				{
					m_smallAwards[i].gameObject.SetActive(false);
				}
			}

			int maxItemCount = count - 1;
			// With fewer items than slots, each item is placed at the mean of step+1 recorded
			// slots starting at its own index, which centers the group. For 2 items in 4 slots,
			// step is 2, so item 0 averages slots 0 to 2 and item 1 averages slots 1 to 3.
			if (maxItemCount <= maxSmaller)
			{
				int step = maxSmaller - maxItemCount;
				for (int i = 0; i < maxItemCount; i++)
				{
					Vector3 vec = Vector3.zero;
					for (int j = i; j < i + step + 1; j++)
					{
						vec += m_vecPosRecords[j];
					}
					m_smallAwards[i].transform.localPosition = vec / (step + 1);
				}
			}

			if (callback != null)
				callback();
		});
	}

	private void OnClickCloseFirstPay()
	{
		this.CloseFirstPay(null);
	}

	private void CloseFirstPay(System.Action callback)
	{
		TweenAlpha.Begin(m_objMask, 0.2f, 0f);
		TweenScale.Begin(m_objContent, 0.2f, Vector3.zero).onFinished = (tween) =>
		{
			if (!this)
				return;
			
			m_objFirstPayPanel.SetActive(false);
			if (callback != null)
				callback();
		};
	}

	private void OnClickBtnRecharge()
	{
		// Recharge opens the store only when an ID card or phone is bound; otherwise a
		// binding-choice box opens.
		if(UserPassportData.isIDCardBound || UserPassportData.isPhoneBound){
			UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew",(layer)=>{
				layer.GetComponent<UIStoreNew>().OnClickJinnzhuan();
			});
		}else{
			UISystem.Instance.CreateMessageBox("GUI/Store/ChooseBindingTypeMessagebox",(box)=>{});
		}
	}

	private void OnClickBtnRecieve()
	{
		WWWForm form = new WWWForm();
		form.AddField("type", "1");
		form.AddField("id", FirstPayID);
		UISystem.Instance.StartLoading(m_mainInterface.gameObject);
		GameServer.Instance.Request("shop.php?do=RecieveAward", form, OnAckReceive);
	}

	private void OnAckReceive(GameServer.Response res)
	{
		UISystem.Instance.OnLoadOK(m_mainInterface.gameObject);
		if (!res.Success || res.Data == null)
			return;

		// The reply holds either an Award list or a single award object, and both go through
		// AddBonus.
		if (res.Data.Contains("Award"))
		{
			for (int i = 0, count = res.Data["Award"].Count; i < count; i++)
			{
				this.AddBonus(res.Data["Award"][i]);
			}
		}
		else
		{
			this.AddBonus(res.Data);
		}

		// After the bonus display returns, user data is refreshed and the panel closes, then the
		// controller hides itself.
		BonusShow.Show((int ret) =>
		{
			UserData.Instance.RequestUserInfo();
			this.CloseFirstPay(() => gameObject.SetActive(false));
		});
	}

	private void AddBonus(JsonData data)
	{
		string awardType = data.Contains("AwardType") ? data["AwardType"].ToString() : null;
		// Award codes 1 to 5 map to bonus names, and missing or other codes add nothing. Type "4"
		// with value "500" becomes "Coins_500".
		awardType =
			awardType == "1" ? "Card" :
			awardType == "2" ? "Rune" :
			awardType == "3" ? "Ticket" :
			awardType == "4" ? "Coins" :
			awardType == "5" ? "Cash" : null;

		if (awardType == null)
			return;

		awardType += "_" + data["AwardValue"].ToString();
		BonusShow.AddBonus(awardType);
	}
	#endregion
}
