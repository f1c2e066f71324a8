/*
 * Runs the expedition main screen: each load or refresh calls RequestStarExpeditionData, which
 * fetches the current state from the server and rebuilds labels, avatar, health bar, ticket count
 * and the mission map from the JSON reply. Button handlers either open other windows or send
 * further requests, and several of them end by calling RequestStarExpeditionData again so the
 * screen is redrawn from a fresh reply. Fields such as the ticket counts, purchase strings, preset
 * card group, begin and card-group flags and OpenEntryStatus are only written inside that reply
 * callback, so every handler acts on whatever the last successful reply left. The map itself is
 * rebuilt by Map, and ShowSliderHP relies on m_HPScaleMax, which the same callback captures first.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class StarExpeditionInterface : UIWindow
{
	/// <summary>
	/// Only overwritten when the reply has ActSeason, so a missing key keeps the previous value (0
	/// at start); above zero it selects the second title and is passed to the reward and shop
	/// windows as their season flag.
	/// </summary>
	public int Season { get; protected set; }
	public UILabel m_stateName;
	public UILabel m_stateRequire;
	public UILabel m_BP;
	public UILabel m_Tickets;	
	public UILabel m_stateDate;
	public UILabel m_exchangeDate;

	public UITexture m_texAvatar;
	public UILabel m_playerName;
	public UILabel m_labelHP;
	public UISprite m_spriteHP;
	public UISprite m_spriteHPBG;
	public UILabel m_5s_RemainingCard;
	public UILabel m_4s_RemainingCard;
	public UITexture m_mapBackGround;
	public GameObject m_enemyPoint;
	public Transform m_enemyPointParent;
	public GameObject m_ShowEnemies;
	public GameObject statenull;
	public GameObject rulsInfo;
	public UIButton setcards;
	/// <summary>
	/// Index 0 is shown for every language except "en", index 1 only for "en".
	/// </summary>
	public GameObject[] m_roles;
	/// <summary>
	/// Index 0 is shown while Season is 0 or less, index 1 once Season is above zero.
	/// </summary>
	public GameObject[] m_titles;
	
	[Header("开始远征")]
	public GameObject m_beigin;
	[Header("开始战斗")]	
	public GameObject m_fighting;
	[Header("配置卡组")]	
	public GameObject m_cardsConfig;
	/// <summary>
	/// Flipped by OnIntroduce to show or hide the rules panel.
	/// </summary>
	bool isopenrul = false;

	/// <summary>
	/// Full-length scale of the health bar, copied from the background sprite in each reply;
	/// ShowSliderHP scales x against it.
	/// </summary>
	Vector3 m_HPScaleMax;
	JsonData m_jsData;
	/// <summary>
	/// False while openstatus is 0, true once the expedition has started; OnShop refuses to open
	/// the store while false.
	/// </summary>
	bool isStarExpeditionBegin;
	/// <summary>
	/// Parsed from ticketNum; OnBeginStarExpedition refuses locally when it is 0 or less.
	/// </summary>
	int ticketsNum;
	int ticketsNumMax;
	/// <summary>
	/// Read from the lowercase "ticketExpand" key, and only in the not-started branch.
	/// </summary>
	int ticketExpand;
	/// <summary>
	/// Ticket price as text from "TicketExpand"; shown in the purchase box and subtracted from the
	/// player's cash after a successful purchase.
	/// </summary>
	string buyticekt;
	/// <summary>
	/// Remaining purchases as text from "surplus"; a purchase is refused before any request when it
	/// parses to 0 or less.
	/// </summary>
	string buyticekt_maxnumber;
	/// <summary>
	/// True only when CardGroupStatus is "1"; OnFighting sends the player to card setup instead of
	/// battle while false.
	/// </summary>
	bool isCardStatu = false;

    protected override void OnLoad(UISystem.Navigation op)
	{
		RequestStarExpeditionData();
	}

	protected override void OnRefresh(UISystem.Navigation op)
	{
		RequestStarExpeditionData();
	}

    /// <summary>
    /// Rebuilt on every reply and handed to the team-creation window; it stays empty when the
    /// server sends preCardGroup as "0".
    /// </summary>
    List<JsonData> preCardGRoup = null;

	/// <summary>
	/// Shows the loading state, posts an empty form and, on a network or server failure, clears
	/// loading and navigates back from this window; otherwise the callback fills the screen in a
	/// fixed order.
	/// </summary>
	void RequestStarExpeditionData()
	{
		UISystem.Instance.StartLoading(gameObject);

		WWWForm form = new WWWForm();//可不加

		GameServer.Instance.Request("/pve.php?do=Default", form, delegate(GameServer.Response res)
		{
			if ( res.NetError || !res.Success )
			{
				UISystem.Instance.OnLoadOK(gameObject);
				UISystem.Instance.Backward(gameObject);
				return;
			}

			UISystem.Instance.OnLoadOK(gameObject);

			// Language toggle: "en" hides the stage name label and swaps which role object is
			// visible.
			if(GameClient.Instance.m_strLanguage == "en"){

				m_stateName.gameObject.SetActive(false);
				m_roles[0].gameObject.SetActive(false);
				m_roles[1].gameObject.SetActive(true);

			}else{

				m_roles[0].gameObject.SetActive(true);
				m_roles[1].gameObject.SetActive(false);

			}

			// A successful response with no body also navigates back instead of drawing an empty
			// screen.
			JsonData d = res.Body;
			
			if(d == null)
			{
				Debug.LogError("找不到数据");
				UISystem.Instance.Backward(gameObject);
				return;
			}
            if (d.Contains("ActSeason"))
            {
                this.Season = (int)d["ActSeason"];
            }

            m_titles[0].gameObject.SetActive(this.Season <= 0);
            m_titles[1].gameObject.SetActive(this.Season > 0);

            preCardGRoup = new List<JsonData>();
            // The string "0" means no preset group; otherwise each element is copied one by one.
            if (d["preCardGroup"].ToString() != "0")
            {
                for (int i = 0; i < d["preCardGroup"].Count; i++)
                {
                    preCardGRoup.Add(d["preCardGroup"][i]);
                }
            }
		
			// Parsing through ToString accepts both a JSON number and a numeric string.
			ticketsNum = int.Parse(d["ticketNum"].ToString());
			ticketsNumMax = int.Parse(d["ticketMax"].ToString());

			// NGUI colour tags colour only the current count, e.g. 3 of 5 becomes
			// "[64f0ff]3[-]/5".
			m_Tickets.text = "[64f0ff]"+ticketsNum.ToString()+"[-]/" +ticketsNumMax.ToString();
			
			m_stateDate.text = LanguageSystem.Instance.IDTable.GetUIString ("Misterioso_FightingEnd") +d["fightEndTime"].ToString();
			m_exchangeDate.text =  LanguageSystem.Instance.IDTable.GetUIString ("Misterioso_ExchangeEnd") + d["actEnd"].ToString();

			// Captured before any ShowSliderHP call below so the bar is scaled against its full
			// length.
			m_HPScaleMax = m_spriteHPBG.transform.localScale;
			ResourceSystem.LoadAsync(Common.GetCardHeadPath(UserData.Instance.Info.Avatar,UserData.Instance.Info.Sex.ToString()), delegate(Object asset)
			{
				// The load finishes later, so it checks that the texture component still exists
				// and the asset loaded before assigning.
				if( m_texAvatar && asset)
				{
					m_texAvatar.mainTexture = asset as Texture;
				}
			});
			m_playerName.text = UserData.Instance.Info.NickName;

			// figntStatus 1 enables both buttons; once the expedition has started, the card-config
			// button is set again from openstatus further down.
			m_beigin.GetComponent<UIButton>().isEnabled = int.Parse(d["figntStatus"].ToString()) == 1;
			m_cardsConfig.GetComponent<UIButton>().isEnabled = int.Parse(d["figntStatus"].ToString()) == 1;

			m_stateRequire.text = string.Empty;
	
			buyticekt_maxnumber = d["surplus"].ToString();
			buyticekt = d["TicketExpand"].ToString();

			m_BP.text = d["CurrentPoint"].ToString();

			// EntryStatus "1" sets OpenEntryStatus, which OnAllTheme checks; the life counter is
			// shown only when EntryHP is also present, as EntryHP/InitHP.
			if (d.Contains("EntryStatus") && d["EntryStatus"].ToString() == "1")
			{
				OpenEntryStatus = true;
				if (d.Contains("EntryHP"))
				{
					lifeNum.transform.parent.gameObject.SetActive(true);
					SetLifeNum(d["EntryHP"].ToString(), d["InitHP"].ToString());
				}
				else
				{
					lifeNum.transform.parent.gameObject.SetActive(false);
				}
			}
			else
			{
				OpenEntryStatus = false;
				lifeNum.transform.parent.gameObject.SetActive(false);
			}

			// The background texture path ends in the map id.
			if (d.Contains("mapId"))
			{
				ResourceSystem.LoadAsync("UIAtlas/StarExpedition/map/ditu_"+d["mapId"].ToString(), delegate(Object a)
				{
					m_mapBackGround.mainTexture = a as Texture;
				});

				int missionNum = int.Parse(d["MissionNum"].ToString()); 
				int mapId = int.Parse(d["mapId"].ToString());
				// On map 0 the count is raised by one because Map treats marker 0 of map 0 as a
				// hidden start point; e.g. mapId 0 with MissionNum 2 gives 3, so markers 1 and 2
				// show as cleared and marker 3 becomes the current fight.
				if (mapId == 0)
				{
					missionNum ++;
				}
				
				Map(mapId,d["missionID"] , d["Coordinate"] , missionNum);
			}
			else
			{
				// Without mapId this draws map 0 with missionNum 0: marker 0 matches the current
				// index but has its fight elements hidden as the map-0 start, and all later
				// markers are greyed, so no marker is clickable.
				Map(0, d["missionID"], d["Coordinate"], 0);
				ResourceSystem.LoadAsync("UIAtlas/StarExpedition/map/ditu_0", delegate(Object a)
				{
					m_mapBackGround.mainTexture = a as Texture;
				});
			}

			// When openstatus is 0 the requirement text is empty; otherwise a localized default is
			// used when Condition is absent or "0", and the server's Condition text when it is
			// set.
			if (!d.Contains("Condition") || d["Condition"].ToString() == "0")
			{
				if (int.Parse(d["openstatus"].ToString()) == 0)
				{
					m_stateRequire.text = string.Empty;
					
					
				}
				else
				{
					m_stateRequire.text = LanguageSystem.Instance.IDTable.GetUIString("StarExpeditionVector");
				}
			}
			else
			{
				if (int.Parse(d["openstatus"].ToString()) == 0)
				{
					m_stateRequire.text = string.Empty;
				}
				else
				{
					m_stateRequire.text = d["Condition"].ToString();
				}
				
			}


			// 远征未开始
			if (int.Parse(d["openstatus"].ToString()) == 0)
			{
				// The not-started branch shows "-" for the card counts, fills the health bar with
				// HP/HP, disables card setup and returns before anything reads the nested "data"
				// object.
				ticketExpand = int.Parse(d["ticketExpand"].ToString());

				isStarExpeditionBegin = false;
				
				m_5s_RemainingCard.text = "-";
				m_4s_RemainingCard.text = "-";
				m_beigin.SetActive(true);
				
				m_fighting.SetActive(false);
				m_stateName.transform.parent.gameObject.SetActive(false);
				statenull.SetActive (true);
				ShowSliderHP( int.Parse(d["HP"].ToString()), int.Parse(d["HP"].ToString()));
				setcards.isEnabled = false;
				return;
			}
			// From here the expedition has started and the reply is expected to hold "data".
			setcards.isEnabled = true;
			m_beigin.SetActive(false);
			m_fighting.SetActive(true);
            // Stage progress comes from data.ThroughMissionNum only while figntStatus is 1;
            // otherwise the empty-state object is shown.
            if (int.Parse(d["figntStatus"].ToString()) == 1)
            {
				statenull.SetActive (false);
				m_stateName.transform.parent.gameObject.SetActive(true);
                m_stateName.text = d["data"]["ThroughMissionNum"].ToString();
            }
            else
            {
                m_stateName.transform.parent.gameObject.SetActive(false);
				statenull.SetActive (true);

            }
			isStarExpeditionBegin = true;
            // Replaces the earlier figntStatus-based enable with an openstatus-based one.
            m_cardsConfig.GetComponent<UIButton>().isEnabled = int.Parse(d["openstatus"].ToString()) == 1;

            if (d["CardGroupStatus"].ToString() == "1")
            {
                isCardStatu = true;
            }
            else
            {
                isCardStatu = false;
            }

			// d now points at the nested object, so the following reads use its keys, e.g.
			// FiveAliveNum 3 and FiveNum 5 give "(3/5)".
			d = d["data"];
			m_5s_RemainingCard.text = "(" + d["FiveAliveNum"] + "/" + d["FiveNum"] + ")";
			m_4s_RemainingCard.text = "(" + d["FourAliveNum"] + "/" + d["FourNum"] + ")";
			ShowSliderHP( int.Parse(d["SurplusHp"].ToString()), int.Parse(d["HpInit"].ToString()));
		});
	}


	//************************地图相关**************************
	void Map(int mapId,JsonData missionID , JsonData Coordinate,int missionNum)
	{
		// Destroy is deferred to the end of the frame, so the child count stays stable while this
		// loop removes the old markers.
		for(int i = 0; i < m_enemyPointParent.childCount; i++)
		{
			Destroy (m_enemyPointParent.GetChild(i).gameObject);
		}

		// With no coordinate list a single marker is placed at a fixed position with the guanka1
		// texture and all state indicators hidden, so it cannot be clicked.
		if (Coordinate == null)
		{
			// 洞
			GameObject go = GameObject.Instantiate(m_enemyPoint, m_enemyPointParent);
			Transform tr = go.transform;
			tr.localPosition = new Vector3(-93, 17, 0);
            tr.Find("OK").gameObject.SetActive(false);
            tr.Find("Fight").gameObject.SetActive(false);
            tr.Find("Effect").gameObject.SetActive(false);
            tr.Find("Tip").gameObject.SetActive(false);

            ResourceSystem.LoadAsync("UIAtlas/StarExpedition/map/guanka1", delegate (Object a) {
                Texture tex = a as Texture;
                Transform background = tr.Find("BG");
                background.GetComponent<UITexture>().mainTexture = tex;
                // Caps the longer side at 150 and keeps the aspect ratio with integer math, e.g.
                // 300x200 gives 150x100, 100x300 gives 50x150, and a texture within 150 on both
                // sides keeps its scale.
                if (tex.width > 150 && tex.width >= tex.height)
                {
                    background.localScale = new Vector3(150, tex.height * 150 / tex.width);
                }
                else if (tex.height > 150)
                {
                    background.localScale = new Vector3(tex.width * 150 / tex.height, 150);
                }
            });
			
			
			return;
		}

		// Each coordinate is an "x_y" string; only x and y are filled. The list is indexed by
		// mission position, so it needs at least as many entries as missionID.
		Vector3[]point = new Vector3[Coordinate.Count];
		for (int i = 0; i < Coordinate.Count; i ++)
		{
			string[] arrStr = Coordinate[i].ToString().Split('_');
			point[i].x = float.Parse(arrStr[0]);
			point[i].y = float.Parse(arrStr[1]);
		}

		// A marker's state depends on its index compared with missionNum: lower is cleared (OK
		// shown), equal is the current fight, higher is locked and greyed.
		for (int i = 0; i < missionID.Count; i++)
		{
			GameObject go = GameObject.Instantiate(m_enemyPoint, m_enemyPointParent);
			Transform tr = go.transform;
			// Keeps the prefab's own z.
			tr.localPosition = new Vector3(point[i].x, point[i].y, tr.localPosition.z);
			ResourceSystem.LoadAsync("UIAtlas/StarExpedition/map/guanka"+missionID[i].ToString(), delegate(Object a)
			{
				Texture tex = a as Texture;
				Transform background = tr.Find("BG");
				background.GetComponent<UITexture>().mainTexture = tex;
				if (tex.width > 150 && tex.width >= tex.height)
				{
					background.localScale = new Vector3(150, tex.height * 150 / tex.width);
				}
				else if (tex.height > 150)
				{
					background.localScale = new Vector3(tex.width * 150 / tex.height, 150);
				}
			});
			
			if (i < missionNum)
			{
                tr.Find("OK").gameObject.SetActive(true);
                tr.Find("Fight").gameObject.SetActive(false);
                tr.Find("Effect").gameObject.SetActive(false);
                tr.Find("Tip").gameObject.SetActive(false);

				// Marker 0 of map 0 is the start point, so its OK mark is hidden as well.
				if (mapId == 0 && i == 0)
				{
                    tr.Find("OK").gameObject.SetActive(false);
				}
			}
			else if (i == missionNum)
			{
                tr.Find("OK").gameObject.SetActive(false);
                tr.Find("Fight").gameObject.SetActive(true);
                tr.Find("Effect").gameObject.SetActive(true);
                tr.Find("Tip").gameObject.SetActive(true);

                // Clicking the current marker's effect sends MapClick to this window.
                UIButtonMessage msg = tr.Find("Effect").GetComponent<UIButtonMessage>();
				msg.target = gameObject;
				msg.functionName = "MapClick";

				// The map-0 start marker never offers a fight, even when it is the current index.
				if (mapId == 0 && i == 0)
				{
					tr.Find("Fight").gameObject.SetActive(false);
					tr.Find("Effect").gameObject.SetActive(false);
					tr.Find("Tip").gameObject.SetActive(false);
				}
			}
			else
			{
                tr.Find("OK").gameObject.SetActive(false);
                tr.Find("Fight").gameObject.SetActive(false);
                tr.Find("Effect").gameObject.SetActive(false);
                tr.Find("Tip").gameObject.SetActive(false);

                Common.setGrayColor(tr.Find("BG").gameObject, true);			

			}
		}
	}
    //************************地图相关**************************

	// 显示进度条
	void ShowSliderHP(float hp , float hpMax )
	{
		m_labelHP.text = hp.ToString() + "/" + hpMax.ToString();
		// Bar length is proportional to hp, e.g. hp 30, max 120 and a full x scale of 200 give 50.
		m_spriteHP.transform.localScale = new Vector3( hp/hpMax*m_HPScaleMax.x, m_HPScaleMax.y , m_HPScaleMax.z );
	}

    // 配置卡组

    void OnCardGroup()
    {
        // Opens the card and rune setup window with Init(true, "", 0).
        UISystem.Instance.CreateWindow("GUI/StarExpedition/StarExpeditionCardsRunesSet", delegate (UIWindow layer) {
            (layer as StarExpeditionCardsRunesSet).Init(true, "", 0);
        });
    }
    /// <summary>
    /// Fetches the card group first, then opens the same setup window from the callback.
    /// </summary>
    void RequestConfigurationCard()
	{
		UISystem.Instance.StartLoading(gameObject);
		WWWForm form = new WWWForm();
		GameServer.Instance.Request("pve.php?do=GetCardGroup", form, OnNetGetConfigurationCard);
	}

	/// <summary>
	/// On failure this window navigates back; on success the setup window is opened.
	/// </summary>
	void OnNetGetConfigurationCard(GameServer.Response res)
	{
		if ( res.NetError || !res.Success )
		{
			UISystem.Instance.OnLoadOK(gameObject);
			UISystem.Instance.Backward(gameObject);
			return;
		}
		UISystem.Instance.OnLoadOK(gameObject);
		UISystem.Instance.CreateWindow("GUI/StarExpedition/StarExpeditionCardsRunesSet", delegate (UIWindow layer) {
			(layer as StarExpeditionCardsRunesSet).Init(true, "", 0);
		});
	}

	void OnBeginStarExpedition()
	{			
		// Checked against the count from the last reply, with no request sent.
		if(ticketsNum <= 0)
		{
			Message("StarExpeditionNotIntilize3");//入场卷不足
			return;
		}
		GameServer.Instance.Request("/pve.php?do=StartPve",new WWWForm(),ConfirmCanBegin);
	}
	
	/// <summary>
	/// Status 1 opens team creation with the preset card group, false as its flag, and a refresh
	/// callback; any other status shows the missing-ticket message after BonusShow.Show calls back.
	/// </summary>
	void ConfirmCanBegin(GameServer.Response obj)//远征指定检查
	{
		UISystem.Instance.OnLoadOK(gameObject);
		if ( obj.NetError || !obj.Success )
		{
			UISystem.Instance.Backward(gameObject);
			return;
		}
	
        if(int.Parse(obj.Body["status"].ToString())==1)
		{
            //创建队伍
            UISystem.Instance.CreateWindow("GUI/StarExpedition/StarExpeditionCreaTeam", delegate (UIWindow layer) {
                (layer as StarExpeditionCreaTeam).Init(() => { RequestStarExpeditionData(); }, false, preCardGRoup);
			});
			return;	
		}
        BonusShow.Show(delegate (int ret2) {
            //缺少准入券
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer) {			
                layer.GetComponent<AlphaBox>().Init("StarExpeditionLackofAdmissionTickets", "dialog_sclose");
            });
        });
     }
	
	/// <summary>
	/// Fighting needs a configured card group; otherwise card setup opens with a prompt.
	/// </summary>
	void OnFighting()
	{
        if (!isCardStatu)
        {
            //创建队伍
            OnCardGroup();
            Message("StarExpeditionNotIntilize2");
            return;
        }
        UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", delegate (UIWindow layer) {
            BattleGroundBase bg = layer.GetComponent<BattleGroundBase>();
			bg.isStarExpedBattle = true;
			// OnBattleResult refreshes the screen whether the battle was won or lost.
			bg.StartPVEBattle(OnBattleResult);
        });

    }

	void OnBattleResult(bool bWin , JsonData result)
	{
        RequestStarExpeditionData();
	}

	void OnStartReset()//远征重置
	{
		// Asks for confirmation before any reset request is sent.
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate (UIMessageBox layer) 
		{
			AgreeCancelBox box = layer.GetComponent<AgreeCancelBox>();
			box.Init ("StarExpeditioChizhi");
			box.Format ();
			box.SetCallback(OnClickSureStartReset);
		});
	}

	void OnClickSureStartReset(int ret)
	{
		// 1 is the agree button.
		if(ret==1)
		{
			GameServer.Instance.Request("/pve.php?do=ResetPve",new WWWForm(),RequestReset);
		}
	}
	
	void RequestReset(GameServer.Response obj)
	{
        UISystem.Instance.OnLoadOK(gameObject);
        if (obj.NetError || !obj.Success)
		{
			return;
		}
		
		// The screen is only redrawn when the server reports status 1.
		if(int.Parse(obj.Body["status"].ToString())==1)
		{
			RequestStarExpeditionData();
		}
		
	}

	void MapClick()
	{
		Debug.Log(123123123312123);
		// Shows the enemy panel when its reference is set.
		if (m_ShowEnemies)
		{
			m_ShowEnemies.SetActive(true);
		}
	}
	void OnRanking()
	{
		UISystem.Instance.CreateWindow("GUI/StarExpedition/StarExpeditionRanking", delegate (UIWindow layer) {

		});
	}

	void OnPauseReward()
	{
		UISystem.Instance.CreateWindow ("GUI/StarExpedition/StarExpeditionjiangli", delegate(UIWindow layer) {
            layer.GetComponent<StarExpeditionJiangli>().ShowTitle(Season > 0);
		});
	}

	void OnShop()
	{
		// The store is only available once the expedition has started.
		if(!isStarExpeditionBegin)
		{
            BonusShow.Show(delegate (int ret2) {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer) {
                    layer.GetComponent<AlphaBox>().Init("StarExpeditionNotIntilizeForShop", "dialog_sclose");
                });
            });
            return;
		}
		UISystem.Instance.CreateWindow ("GUI/StarExpedition/StarExpeditionSecretStore", delegate(UIWindow layer) {
            layer.GetComponent<StarExpeditionSecretStore>().ShowTitle(Season > 0);
		});
	}
	
	void OnClickAddCnt()
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelRechargeBoxPrefab", delegate (UIMessageBox layer) {

			AgreeCancelRechargeBox rechargeBox = layer.GetComponent<AgreeCancelRechargeBox>();
			// The price and remaining-purchase strings are passed in as message arguments.
			rechargeBox.Init("StarExpeditionBuyTickets",new string[]{buyticekt,buyticekt_maxnumber});
			rechargeBox.SetCallback(delegate(int a) {
				if(a==1)
				{
					// Checked on the last known remaining count, before any request.
					if(int.Parse(buyticekt_maxnumber) <= 0)
					{
						Message("StarExpeditionBuyTicketsMaxNumber");
						return;
					}
					GameServer.Instance.Request("pve.php?do=BuyTicket",null,Onbuytickets);
					
				}
			});
		});
	}
	
	
	void Onbuytickets(GameServer.Response obj)
	{
		UISystem.Instance.OnLoadOK(gameObject);
		if ( obj.NetError || !obj.Success )
		{
			UISystem.Instance.Backward(gameObject);	
			return;
		}
		
		// Cash is reduced locally by the ticket price before the refresh request.
		UserData.Instance.Info.Cash  -= int.Parse(buyticekt);
		
		RequestStarExpeditionData();
		
	}

	void Message(string text)
	{
		UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer) {			
			layer.GetComponent<AlphaBox>().Init(text, "dialog_sclose");
		});
	}

	void OnIntroduce()
	{
		isopenrul = !isopenrul;
		rulsInfo.SetActive(isopenrul);
	}

	/// <summary>
	/// Opens the battle scene in replay mode using the record endpoint.
	/// </summary>
	void OnZDHF()//战斗回放
	{
        UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", delegate (UIWindow layer) {
            BattleGroundBase bg = layer.GetComponent<BattleGroundBase>();
			bg.isStarExpedBattle = true;
			bg.StartPVERecord("/pve.php?do=GetRecord", null);
        });
	}

    [Header("剩余生命")]
    public UILabel lifeNum;

    /// <summary>
    /// Shows remaining life as "left/right", e.g. "3/5".
    /// </summary>
    void SetLifeNum(string left, string right)
    {
        lifeNum.text = left + "/" + right;
    }

    [Header("所有主题")]
    public GameObject obj_AllTheme;
    void OnAllTheme()
    {
        // The theme panel only opens when the last reply had EntryStatus "1"; otherwise a
        // not-yet-open message is shown.
        if (OpenEntryStatus)
        {
            obj_AllTheme.SetActive(true);
        }
        else
        {
            obj_AllTheme.SetActive(false);

            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("CardGrowth_Notyetopen", "dialog_sclose");
            });
        }
    }

    void OnAllThemeClose()
    {
        obj_AllTheme.SetActive(false);
    }

    /// <summary>
    /// Set in each data reply from EntryStatus.
    /// </summary>
    bool OpenEntryStatus = false;

    #region 各种奇技淫巧
    public void OnLinkClicked(string linkText)
    {
        // Closes any open details box first so that only one is shown.
        CardRuneDetailsBox popup = UISystem.Instance.FindMessageBox<CardRuneDetailsBox>();
        if (popup != null)
            popup.Cancel();

        var PrefabPath = "GUI/CommonWindows/CardRuneInfo/CardRuneDetailsKeywordBoxPrefab";
        // Links beginning with "card" use the card box; all others use the keyword box.
        if (linkText.StartsWith("card"))
            PrefabPath = "GUI/CommonWindows/CardRuneInfo/CardRuneDetailsCardBoxPrefab";

        UISystem.Instance.CreateMessageBox(PrefabPath, UILayer.ZOrder.Layer_Dialogue, delegate (UIMessageBox layer)
        {
            popup = layer as CardRuneDetailsBox;
            popup.Init(linkText);
        });
    }
    #endregion

    /// <summary>
    /// Opens team creation with the preset card group, true as its flag, and a refresh callback.
    /// </summary>
    void OnPreGroup()
    {
        //创建队伍
        UISystem.Instance.CreateWindow("GUI/StarExpedition/StarExpeditionCreaTeam", delegate (UIWindow layer)
        {
            (layer as StarExpeditionCreaTeam).Init(() => { RequestStarExpeditionData(); }, true, preCardGRoup);
        });
    }

	public void Backward()
	{
		UISystem.Instance.Backward(gameObject);
	}
	
	public void Test()
	{
		
	}
	

}
