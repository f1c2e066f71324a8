/*
 * Shows the arena opponent screen: on load or refresh it asks the server for opponents and the
 * player's fight info, builds up to three opponent rows and fills the zone, next-zone reward,
 * rank, score and fight-count displays. Selection goes upward and back down: a row sends
 * OnClickThieve with its id, this window stores it in m_strSelect and broadcasts OnCancelSelect so
 * rows update their highlight. OnClickFight needs a selection, opens the battle window and gets
 * results through OnBattleResult, which updates cached user data and shows card rewards. Buying
 * battles confirms the price in a box, then calls the server and updates the count and price
 * locally.
 */
using UnityEngine;
using System;
using LitJson;

public class GetOpponent : UIWindow {

	/// <summary>
	/// Prefab cloned once per opponent row; each clone must carry a GetOpponentItem component.
	/// </summary>
	public GameObject m_objThieveElement;

	public UIGrid m_gridParent;

	public UILabel m_labelCurRank;

	public UILabel m_labelCurPoint;

	public UILabel m_labelNextPoint;

	public GameObject m_objNext;
	
	public UITexture m_uitexCardTex;
	
	public UISprite m_uiHeaderSprite;
	
	public UILabel m_Value;
    public StarNumManager m_StarNumManager;
    public UITexture m_texBK;
	/// <summary>
	/// Price of the next battle purchase; shown in the confirmation box, deducted from cached cash
	/// after a successful buy, then replaced by the server's next price.
	/// </summary>
	int m_nBuyBattlesCash;
	/// <summary>
	/// Fight count; at 5 or more the countdown's parent object is hidden, below 5 it is shown.
	/// </summary>
	int m_nFightCount;
	int m_nWinNum;
	public StringIDLabel m_SLabelLostNum;

	public StringIDLabel m_SLabelWinNum;

    public StringIDLabel m_warzonename1;

    public StringIDLabel m_warzonename2;

    public UISprite m_warUp;

    public UISprite m_warPicZone;

    public TimeCountdown m_CDTime;

    /// <summary>
    /// Current war zone, 1 until a server reply arrives; it builds the zone sprite and label IDs
    /// and is passed to the rank window.
    /// </summary>
    int m_WarZone = 1;

    /// <summary>
    /// NextZoneReward array from the last reply, read later by OnClickCard.
    /// </summary>
    JsonData m_JsNextAward;
    /// <summary>
    /// Selected opponent id; cleared on every reload, so Fight does nothing until a row is clicked
    /// again.
    /// </summary>
    string m_strSelect;
	/// <summary>
	/// Seeds price and counts before the server reply; NetRGetOpponent overwrites all of them when
	/// it succeeds.
	/// </summary>
	public void Init(int cash ,int winNum,int fightCount)
	{
		m_nBuyBattlesCash = cash;
		m_nWinNum = winNum;
		m_nFightCount = fightCount;
		m_SLabelWinNum.Format( m_nWinNum.ToString());
		m_SLabelLostNum.Format( m_nFightCount.ToString());
	}

	protected override void OnLoad (UISystem.Navigation op)
	{
		// Load marks loading on the navigation op, while refresh calls StartLoading itself; both
		// route the reply to NetRGetOpponent.
		op.startLoading = true;
		WWWForm form = new WWWForm ();
		GameServer.Instance.Request ("arenaking.php?do=GetOpponent" , form , NetRGetOpponent);
	}
	
	protected override void OnRefresh (UISystem.Navigation op)
	{
		WWWForm form = new WWWForm ();
		GameServer.Instance.Request ("arenaking.php?do=GetOpponent" , form , NetRGetOpponent);
		UISystem.Instance.StartLoading(gameObject);
	}

	void NetRGetOpponent(GameServer.Response ret)
	{
		// Loading ends on both outcomes; a failed reply navigates back out of the window.
		UISystem.Instance.OnLoadOK (gameObject);
		if ( ret.Success )
		{
            m_strSelect = null;
			// Destroy only takes effect at the end of the frame, so DetachChildren is also needed
			// to pull the old rows out of the grid before Reposition lays out the new ones.
			for (int i = 0; i < m_gridParent.transform.childCount; i ++)
			{
				Destroy(m_gridParent.transform.GetChild(i).gameObject);
			}
			m_gridParent.transform.DetachChildren();
			// Opponents are keyed by the strings "1", "2", "3" rather than array positions, and
			// the loop stops after three; with 5 entries only rows _1 to _3 are built.
			for( int i = 1 ; i <= ret.Data["Opponents"].Count ; i++)
			{
                if (i>3)
                {
                     break;
                }
				GameObject objThieveElement = Instantiate(m_objThieveElement);
				objThieveElement.transform.parent = m_gridParent.transform;
				// Parenting keeps the world transform, so local position and scale are reset to
				// sit correctly inside the grid.
				objThieveElement.transform.localPosition = new Vector3(0,0,-1);
				objThieveElement.transform.localScale = new Vector3(1,1,1);
				objThieveElement.name = "_" + i.ToString();
				objThieveElement.GetComponent<GetOpponentItem>().Init( ret.Data["Opponents"][i.ToString()] );
			}
			m_gridParent.Reposition();


            m_WarZone= int.Parse(ret.Data["UserFightInfo"]["WarZone"].ToString());
            m_warzonename1.stringID = "warzone_"+m_WarZone;
            m_CDTime.setTime(int.Parse(ret.Data["UserFightInfo"]["RecoverCD"].ToString()));
            // The arrow shows "top" when the next zone is higher, "down" when lower, and is hidden
            // when equal or absent; zone 3 with NextWarZone 4 gives "top".
            if (ret.Data["UserFightInfo"].Contains("NextWarZone"))
            {
                int nextZone = int.Parse(ret.Data["UserFightInfo"]["NextWarZone"].ToString());
                if (nextZone > m_WarZone)
                {
                    m_warUp.spriteName = "top";
                }
                else  if (nextZone < m_WarZone)
                {
                    m_warUp.spriteName = "down";
                }
                else {
                    m_warUp.gameObject.SetActive(false);
                }
            }
            else {
                m_warUp.gameObject.SetActive(false);
            }
		    // Hidden up front; only the coin, diamond, piece and prop branches show it again.
		    m_Value.gameObject.SetActive(false);
            // Zones run up to 6, so in zone 6 no next-zone preview is filled and the second zone
            // name is cleared.
            if (m_WarZone+1 <= 6)
            {
                m_warzonename2.stringID = "warzone_"+(m_WarZone+1);
                m_JsNextAward = ret.Data["UserFightInfo"]["NextZoneReward"];
                m_objNext.SetActive (true);
                // AwardType chooses the preview: 1, 2 and 3 show an icon with "X"+AwardValue; 4
                // and 6 show a card head with stars, 6 also showing the background; 10 shows a
                // prop image with "X"+AwardNum; any other type hides the preview.
                if (ret.Data["UserFightInfo"]["NextZoneReward"][0]["AwardType"].ToString() == "1")
                {
                    m_uiHeaderSprite.spriteName ="icon_coin_1";
                    m_Value.text = "X"+ret.Data["UserFightInfo"]["NextZoneReward"][0]["AwardValue"].ToString();
                    m_Value.gameObject.SetActive(true);
                    m_uiHeaderSprite.gameObject.SetActive(true);
                    m_StarNumManager.gameObject.SetActive(false);
                    m_uitexCardTex.gameObject.SetActive(false);
                    m_texBK.gameObject.SetActive(false);
                }
                else if (ret.Data["UserFightInfo"]["NextZoneReward"][0]["AwardType"].ToString() == "2")
                {
                    m_uiHeaderSprite.spriteName ="icon_dimond_2";
                    m_Value.text = "X"+ret.Data["UserFightInfo"]["NextZoneReward"][0]["AwardValue"].ToString();
                    m_Value.gameObject.SetActive(true);
                    m_uiHeaderSprite.gameObject.SetActive(true);
                    m_StarNumManager.gameObject.SetActive(false);
                    m_uitexCardTex.gameObject.SetActive(false);
                    m_texBK.gameObject.SetActive(false);
                }
                else if (ret.Data["UserFightInfo"]["NextZoneReward"][0]["AwardType"].ToString() == "3")
                {
                    m_uiHeaderSprite.spriteName ="icon_piece_1";
                    m_Value.text = "X"+ret.Data["UserFightInfo"]["NextZoneReward"][0]["AwardValue"].ToString();
                    m_Value.gameObject.SetActive(true);
                    m_uiHeaderSprite.gameObject.SetActive(true);
                    m_StarNumManager.gameObject.SetActive(false);
                    m_uitexCardTex.gameObject.SetActive(false);
                    m_texBK.gameObject.SetActive(false);
                }
                else if (ret.Data["UserFightInfo"]["NextZoneReward"][0]["AwardType"].ToString() == "4")
                {
                    // An unknown card id returns from the whole handler, so rank, score and counts
                    // below are not updated on that reply.
                    CardData data = Singleton<CardDataBase>.Instance.GetCardForID(ret.Data["UserFightInfo"]["NextZoneReward"][0]["AwardValue"].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    string picName = Common.GetCardHeadPath(data.CardId);
                    // The texture arrives later through the callback, while the card object is
                    // switched on straight away.
                    ResourceSystem.LoadAsync(picName, (asset) => {
                        m_uitexCardTex.mainTexture = asset as Texture;
                    }); 
                    m_uitexCardTex.gameObject.SetActive(true);
                    m_uiHeaderSprite.gameObject.SetActive(false);
                    m_Value.gameObject.SetActive(false);
                    m_StarNumManager.setStarNum(data.Star);
                    m_StarNumManager.gameObject.SetActive(true);
                    m_texBK.gameObject.SetActive(false);
                }
                else if (ret.Data["UserFightInfo"]["NextZoneReward"][0]["AwardType"].ToString() =="6")
                {
                    CardData data = Singleton<CardDataBase>.Instance.GetCardForID(ret.Data["UserFightInfo"]["NextZoneReward"][0]["AwardValue"].ToString());
                    if (data == null)
                    {
                        return;
                    }
                    string picName = Common.GetCardHeadPath(data.CardId);
                    ResourceSystem.LoadAsync(picName, (asset) => {
                        m_uitexCardTex.mainTexture = asset as Texture;
                    }); 
                    m_uitexCardTex.gameObject.SetActive(true);
                    m_uiHeaderSprite.gameObject.SetActive(false);
                    m_Value.gameObject.SetActive(false);
                    m_StarNumManager.setStarNum(data.Star);
                    m_StarNumManager.gameObject.SetActive(true);
                    m_texBK.gameObject.SetActive(true);
                }
                else if (ret.Data["UserFightInfo"]["NextZoneReward"][0]["AwardType"].ToString() =="10")
                {
                    PropData data = Singleton<PropDataBase>.Instance.GetPropDataForID(ret.Data["UserFightInfo"]["NextZoneReward"][0]["AwardValue"].ToString());
                    Common.LoadPropImg(data.PropId,m_uitexCardTex);
                    m_uitexCardTex.gameObject.SetActive(true);
                    m_uiHeaderSprite.gameObject.SetActive(false);
                    m_Value.text = "X"+ret.Data["UserFightInfo"]["NextZoneReward"][0]["AwardNum"].ToString();
                    m_Value.gameObject.SetActive(true);
                    m_StarNumManager.gameObject.SetActive(false);
                    m_texBK.gameObject.SetActive(false);
                }
                else{
                    m_objNext.SetActive (false);
                }
            }
            else {
                m_warzonename2.stringID ="";
            }

            // Zone emblem sprite is built from the number, for example zone 2 gives "jjc2".
            m_warPicZone.spriteName = "jjc"+m_WarZone;

            m_labelCurRank.text = ret.Data["UserFightInfo"]["Rank"].ToString();
			m_labelCurPoint.text = ret.Data["UserFightInfo"]["Score"].ToString();

            m_SLabelWinNum.Format( ret.Data["UserFightInfo"]["Win"].ToString());
			// FightCount feeds both the label and m_nFightCount, which drives the countdown
			// visibility below.
			string killNum = ret.Data["UserFightInfo"]["FightCount"].ToString();
			m_SLabelLostNum.Format( killNum);
			m_nBuyBattlesCash = int.Parse(ret.Data["UserFightInfo"]["BuyBattlesCash"].ToString());
			m_nFightCount = int.Parse(killNum);
            // Same 5-fight threshold as in NetRFreshSkill after a purchase.
            if (m_nFightCount >= 5)
            {
                m_CDTime.transform.parent.gameObject.SetActive(false);
            }
            else {
                m_CDTime.transform.parent.gameObject.SetActive(true);
            }
		}
		else
		{
			UISystem.Instance.Backward (gameObject);
		}
	}

    /// <summary>
    /// Opens details only for card rewards: type 4 as a base card, type 6 as a user card marked as
    /// a fragment; other types do nothing.
    /// </summary>
    async void OnClickCard()
    {
        if (m_JsNextAward.IsArray && m_JsNextAward.Count > 0 && m_JsNextAward[0]["AwardType"].ToString() == "4")
        {
            CardData data = Singleton<CardDataBase>.Instance.GetCardForID(m_JsNextAward[0]["AwardValue"].ToString());
            if (data == null)
            {
                return;
            }

            await CardRuneDetailsWindow.ShowBaseCard(data.CardId);
        }
        if(m_JsNextAward.IsArray &&  m_JsNextAward.Count>0 && m_JsNextAward[0]["AwardType"].ToString() == "6"){

            CardData data = Singleton<CardDataBase>.Instance.GetCardForID(m_JsNextAward[0]["AwardValue"].ToString());
            if (data == null)
            {
                return;
            }

            var window = await CardRuneDetailsWindow.ShowUserCard(data.CardId,CardRuneDetailsWindow.ButtonType.None,CardRuneDetailsWindow.ButtonType.None);
            window.isFragment = true;
        }
    }

	/// <summary>
	/// Needs a selected opponent; the battle starts only once the battle window exists, and its
	/// result returns through OnBattleResult.
	/// </summary>
	void OnClickFight()
	{
		if (string.IsNullOrEmpty (m_strSelect))
		{
			return ;
		}

		UISystem.Instance.StartLoading (gameObject);
		UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", delegate (UIWindow layer)
		                               {
			layer.GetComponent<BattleGroundBase>().StartArenakingBattle( m_strSelect , OnBattleResult );
		},Color.clear);
	}

    /// <summary>
    /// A null result stops after ending loading; otherwise coins are added, experience values
    /// replaced, NextExp falls back to 0 when unparsable, and a level change requests fresh user
    /// info.
    /// </summary>
    void OnBattleResult(bool bWin, JsonData result)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (result == null)
        {
            return;
        }

        if (result.Contains("Award"))
        {
            if (result["Award"].Contains("Coins"))
            {
                UserData.Instance.Info.Coins = UserData.Instance.Info.Coins + long.Parse(result["Award"]["Coins"].ToString());
            }
        }

        if (result.Contains("User"))
        {
            UserData.Instance.Info.Exp = long.Parse(result["User"]["Exp"].ToString());
            UserData.Instance.Info.PrevExp = long.Parse(result["User"]["PrevExp"].ToString());

            long temp = 0;
            long.TryParse(result["User"]["NextExp"].ToString(), out temp);

            UserData.Instance.Info.NextExp = temp;

            if (UserData.Instance.Info.Level != int.Parse(result["User"]["Level"].ToString()))
            {
                UserData.Instance.RequestUserInfo();
            }
        }

        // Rewards are shown only for wins that carry AwardCards.
        if (bWin)
        {
            if (result.Contains("AwardCards"))
            {
                bool isCard = false;
                string[] txt = new string[3];
                txt[0] = "";
                txt[1] = "";
                txt[2] = "";
                for (int i = 0; i < result["AwardCards"].Count; i++)
                {
                    CardData cardInfoData = Singleton<CardDataBase>.Instance.GetCardForID(result["AwardCards"][i].ToString());
                    if (cardInfoData != null)
                    {
                        if (cardInfoData.Star >= Common.Elite_Star_For_Share)
                        {
                            txt[0] = cardInfoData.Star.ToString();
                            txt[1] = cardInfoData.CardName;
                            txt[2] = UserData.Instance.Info.InviteCode;
                        }
                        isCard = true;
                        // Each known card is queued as "Card_" + id; chips below as "CardChip_" +
                        // id + "_" + count.
                        BonusShow.AddBonus("Card_" + result["AwardCards"][i].ToString());
                    }
                }

                if (result.Contains("AwardChips"))
                {
                    for (int i = 0; i < result["AwardChips"].Count; i++)
                    {
                        CardData cardInfoData = Singleton<CardDataBase>.Instance.GetCardForID(result["AwardChips"][i]["ChipId"].ToString());
                        if (cardInfoData != null)
                        {
                            isCard = true;
                            BonusShow.AddBonus("CardChip_" + result["AwardChips"][i]["ChipId"].ToString() + "_" + result["AwardChips"][i]["Num"].ToString());
                        }
                    }
                }
                
                // When anything was queued, closing the reward display also navigates back out of
                // this window.
                if (isCard)
                {
                    BonusShow.Show(delegate(int res)
                    {
                        UISystem.Instance.Backward(gameObject);
                    });
                }
            }
        }
    }

	void OnReturn()
	{
		UISystem.Instance.Backward(gameObject);
	}

	void OnClickBattleList()
	{
		UISystem.Instance.CreateWindow ("GUI/Arenaking/ArenakingFightRecord", delegate (UIWindow layer) {

		});
	}
	/// <summary>
	/// A repeat click on the selected id is ignored; otherwise the broadcast reaches every row so
	/// the matching one highlights and the others cancel.
	/// </summary>
	void OnClickThieve(string id)
	{
		if (id.Equals (m_strSelect)) 
		{
			return ;
		}

		m_strSelect = id;

		transform.BroadcastMessage ("OnCancelSelect" , m_strSelect);
	}

	void OnClickRank()
	{
		// Rank window opens on the current zone.
		UISystem.Instance.CreateWindow ("GUI/Arenaking/ArenakingRank", delegate (UIWindow layer) {
            layer.GetComponent<ArenakingRank>().Init(m_WarZone,true);
		});
	}

	void OnBuyBattlesCash()
	{
		UISystem.Instance.CreateMessageBox ("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate (UIMessageBox layer) {
			AgreeCancelBox warning = layer.GetComponent<AgreeCancelBox>();
			warning.Init("buyPvpBattlesTips$0");
			warning.Format(m_nBuyBattlesCash.ToString());
			warning.SetCallback(delegate (int ret)
			                    {
									// Only result 1 from the box sends the purchase.
									if (ret == 1)
									{
										NetSBuyBattles();
									}
			});
		});
	}

	void NetSBuyBattles()
	{
		UISystem.Instance.StartLoading (gameObject);
		WWWForm form = new WWWForm ();
		// The reply is handled by NetRFreshSkill.
		GameServer.Instance.Request ("arenaking.php?do=BuyBattles" , form , NetRFreshSkill);
	}
	
	void NetRFreshSkill(GameServer.Response ret)
	{
		UISystem.Instance.OnLoadOK (gameObject);
		if (ret.Success)
		{
			// Deducts the price the player saw, then takes the next price from NextCash; a count
			// of 4 becomes 5, which hides the countdown.
			UserData.Instance.Info.Cash -= m_nBuyBattlesCash;
			m_nBuyBattlesCash = int.Parse(ret.Data["NextCash"].ToString());
			m_nFightCount ++;
			string killNum = (m_nFightCount).ToString();
			m_SLabelLostNum.Format( killNum);
            if (m_nFightCount >= 5)
            {
                m_CDTime.transform.parent.gameObject.SetActive(false);
            }
            else {
                m_CDTime.transform.parent.gameObject.SetActive(true);
            }
		}
	}

	void OnClickRevengeList()
	{
		// Opens the revenge list with no setup.
		UISystem.Instance.CreateWindow ("GUI/Arenaking/ArenakingRevengeList", delegate (UIWindow layer) {
			
		});
	}
}
