/*
 * Shows one thief in detail and runs the fight against it. SetThief fills the title, level, flee
 * countdown, HP text and bar, and cooldown. OnLoad must run first, because it records the full bar
 * width that setHp scales from. A fight opens the battle window for m_n32ID. On a win the thief is
 * shown as caught and the awards are displayed; on a loss the thief's info is fetched again and
 * fed back through SetThief.
 */
using System;
using UnityEngine;

public class ThieveWar : UIWindow
{
	public enum ThieveType {
		eMysticThief,
		eEliteThief
	}

	public StringIDLabel m_strIDThieveType;
	public StringIDLabel m_strIDRunaway;

	public UILabel m_labelLevel;
	public UILabel m_labelAttack;

	public TimeCountdown m_labelRunawayTime;
	public TimeCountdown m_labelCDTime;

	public Transform m_haemalTrans;

	private string m_n32ID;
	/// <summary>
	/// Full x scale of the HP bar, captured in OnLoad; every later bar width is scaled against it.
	/// </summary>
	private float m_fHaemalLength;
	private Thief m_thief;

	public UITexture m_Text_Img;
	public UITexture m_Text_Img_Elite;
	
	public StringIDLabel m_lab_ThiefAppear;
	public UILabel m_Lab_Tips;

	
	protected override void OnLoad(UISystem.Navigation op)
	{
		m_fHaemalLength = m_haemalTrans.localScale.x;

		m_Lab_Tips.gameObject.SetActive ( false );
	}
	

	public void SetThief(Thief thief, int countdown) {
		m_thief = thief;
		m_n32ID = thief.ID;
		m_lab_ThiefAppear.stringID = "thiefTitle";
		m_Lab_Tips.gameObject.SetActive ( false );
		if (thief.Type == 1) {
			m_strIDThieveType.text = LanguageSystem.Instance.IDTable.GetUIString("mysticThief");
			m_Text_Img.gameObject.SetActive ( true );
			m_Text_Img_Elite.gameObject.SetActive ( false );
		}else if (thief.Type == 3) {
			// A type 3 thief gets its own title ID and the tips label, and its avatar is loaded
			// into m_Text_Img once the async load finishes.
			m_lab_ThiefAppear.stringID = "thiefTitle_3";
			m_strIDThieveType.text = thief.ThievesName;
			m_Text_Img.gameObject.SetActive ( true );
			m_Text_Img_Elite.gameObject.SetActive ( false );
			m_Lab_Tips.gameObject.SetActive ( true );
			ResourceSystem.LoadAsync(Common.GetCardHeadPath(thief.ThievesAvatar, thief.ThievesSex), delegate(UnityEngine.Object asset) {
				m_Text_Img.mainTexture = asset as Texture;
			});
		}
		else {
			m_strIDThieveType.text = "[8D4BBB]" + LanguageSystem.Instance.IDTable.GetUIString("eliteThief");
			m_Text_Img.gameObject.SetActive ( false );
			m_Text_Img_Elite.gameObject.SetActive ( true );
		}

		m_labelLevel.text = "LEVEL." + thief.TypeID;
		m_labelRunawayTime.setTime (thief.FleeTime);
		setHp (thief.HP, thief.HPMax);
		m_labelCDTime.setTime(countdown);
		
	}
	
	/// <summary>
	/// Shows the thief as caught: HP set to zero, which hides the bar, the flee timer set to zero,
	/// and the caught label. Does nothing once m_thief has been cleared.
	/// </summary>
	public void UpdateThief () {
		if (m_thief == null) {
			return;
		}

		setHp(0, m_thief.HPMax);
		m_labelRunawayTime.setTime(0);
		m_strIDRunaway.stringID = "catched";
	}
	
	private void setHp(int curHp, int maxHp) {
		// Uses the same coloring as the list rows: a ratio strictly between 0.2 and 0.5 is yellow,
		// 0.2 or less is red, and maxHp 0 or a ratio of 0.5 or more is plain.
		if(maxHp > 0 && curHp / (float) maxHp < 0.5f && curHp / (float) maxHp > 0.2f) {
			m_labelAttack.text = "[ffff00]" + curHp.ToString() + "[-]/" + maxHp.ToString();
		}
		else if(maxHp > 0 && curHp / (float) maxHp <= 0.2f) {
			m_labelAttack.text = "[ff0000]" + curHp.ToString() + "[-]/" + maxHp.ToString();
		}
		else {
			m_labelAttack.text = curHp.ToString() + "/" + maxHp.ToString();
		}

		Vector3 vTemp = m_haemalTrans.localScale;
		// The width is the full length times curHp over maxHp, so 200 * 30 / 120 = 50. Values
		// above the full length are clamped, and a width of zero or below hides the bar instead of
		// scaling it.
		vTemp.x = m_fHaemalLength*curHp/maxHp;
		if (vTemp.x>m_fHaemalLength) {
			vTemp.x = m_fHaemalLength;
		}
		if (vTemp.x<=0) {
			m_haemalTrans.gameObject.SetActive(false);
		}
		else {
			m_haemalTrans.localScale = vTemp;
			m_haemalTrans.gameObject.SetActive(true);
		}
	}


	private void NetSThievesFight() {
		UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", delegate(UIWindow layer) {
			layer.GetComponent<BattleGroundBase>().StartThiefBattle(m_n32ID, OnBattleResult);
		});
	}
	
	private void OnBattleResult(bool bWin, LitJson.JsonData result) {
		if (result == null) {
			return ;
		}
		
		//battle result
		if (result.Contains("Award")) {
			if (result["Award"].Contains("Coins")) {
				UserData.Instance.Info.Coins += Int32.Parse(result["Award"]["Coins"].ToString());
			}
		}
		if (result.Contains("User")) {
			UserData.Instance.Info.Exp = Int64.Parse(result["User"]["Exp"].ToString());
			UserData.Instance.Info.PrevExp = Int64.Parse(result["User"]["PrevExp"].ToString());
			int nextExp = 0;
			Int32.TryParse(result["User"]["NextExp"].ToString(), out nextExp);
			UserData.Instance.Info.NextExp = nextExp;
			if (UserData.Instance.Info.Level != Int64.Parse(result["User"]["Level"].ToString())) {
				UserData.Instance.RequestUserInfo();
			}
		}
		
		if (bWin) {
			DebugLog.Log("----: " + result.ToJson());

			// The thief is marked caught before any awards are shown.
			UpdateThief();
			
			if (result.Contains("AwardCards")) {
				bool showCards = false;
				// Holds the star, card name and invite code of an awarded card at or above
				// Common.Elite_Star_For_Share; if several cards qualify, the last one wins.
				string[] share_info = {"","","" }; 


				for (int i = 0; i < result["AwardCards"].Count; ++i) {

					CardData card = Singleton<CardDataBase>.Instance.GetCardForID(result["AwardCards"][i].ToString());

					if (card != null) {
						if( card.Star >= Common.Elite_Star_For_Share)
						{
							share_info[0] = card.Star.ToString();
							share_info[1] = card.CardName;
							share_info[2] = UserData.Instance.Info.InviteCode;
						}
						showCards = true;
						BonusShow.AddBonus("Card_" + result["AwardCards"][i].ToString());
					}
				}
				// Chip awards are only read when AwardCards is present.
				if (result.Contains("AwardChips")) {
					for (int i = 0; i < result["AwardChips"].Count; ++i) {
						if (Singleton<CardDataBase>.Instance.GetCardForID(result["AwardChips"][i]["ChipId"].ToString()) != null) {
							showCards = true;
							BonusShow.AddBonus("CardChip_" + result["AwardChips"][i]["ChipId"].ToString() + "_" + result["AwardChips"][i]["Num"].ToString());
						}
					}
				}
				if (showCards) {
					// Closing the bonus window refreshes the thief list and goes back. A type 3
					// thief with no shown cards goes back at once, while other types stay on this
					// window.
					BonusShow.Show(delegate(int res) {
						UserData.Instance.RequestThieves();
						UISystem.Instance.Backward(this.gameObject);
					});	
				}
				else {
					if(m_thief.Type == 3)
					{
						UserData.Instance.RequestThieves();
						UISystem.Instance.Backward(this.gameObject);
					}
				}
			}
			// Cleared so that a later UpdateThief does nothing. This comes after m_thief.Type has
			// been read above.
			m_thief = null;
		}
		else {
			// After a loss, loading is shown while the thief's current state is fetched.
			// NetRGetThievesInfo clears the loading indicator and, on success, rebuilds the view
			// with SetThief.
			UISystem.Instance.StartLoading(this.gameObject);
			NetSGetThievesInfo();
		}
	}
	
	private void NetSGetThievesInfo() {
		WWWForm form = new WWWForm();
		form.AddField("UserThievesId", m_n32ID);
		GameServer.Instance.Request("arena.php?do=GetThievesInfo", form, NetRGetThievesInfo);
	}
	
	private void NetRGetThievesInfo(GameServer.Response ret) {
		UISystem.Instance.OnLoadOK(this.gameObject);
		if (ret.Success) {
			Thief thief = new Thief(ret.Data["ThievesInfo"]);
			int countdown = Int32.Parse(ret.Data["Countdown"].ToString());
			
			SetThief(thief, countdown);
		}
	}

	private void NetSAwardThieves() {
		UISystem.Instance.StartLoading(this.gameObject);

		WWWForm form = new WWWForm();
		form.AddField("UserThievesId", m_n32ID);
		GameServer.Instance.Request("arena.php?do=AwardThieves", form, NetRGetThievesInfo);
	}

	private void NetRAwardThieves(GameServer.Response ret) {
		UISystem.Instance.OnLoadOK(this.gameObject);
		if (ret.Success) {
			Debug.Log("====: " + ret.Data.ToJson());
		}
	}

	private void OnFight() {
		NetSThievesFight();
	}

	private void OnAddFriend() {
		UISystem.Instance.CreateWindow("GUI/Society/friend/FriendListInterface");
	}
	
	private void OnBuyTime() {
		UserData.Instance.RequestBuyTime(UserData.ECoolTimeType.ThievesTime, m_labelCDTime.NowTime);
	}
	
	private void OnBuyThievesTime(GameServer.Response ret) {
		if (ret.Success) {
			m_labelCDTime.setTime(0);
		}
	}

	private void OnReturn() {
		// Asks for a fresh thief list before going back.
		UserData.Instance.RequestThieves();
		UISystem.Instance.Backward(this.gameObject);
	}

	private void OnClickCardGroup() {
		UISystem.Instance.CreateWindow("GUI/CardGroup/CardGroup");
	}
	
}
