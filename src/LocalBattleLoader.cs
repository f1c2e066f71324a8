/*
 * Lets a user set up a local test battle between an attacking and a defending side and send it to
 * a battle service. On load it restores the saved service URL and has each PlayerForm restore its
 * side. It then points the client at fixed hosts and holds the load-finished signal until the
 * resource check completes. Start builds a CreateReq from both forms, serializes it to UTF-8 JSON
 * and hands it, with a normalized URL and the timeout, to a new battle ground window. Update logs
 * in, refreshes static data and re-checks resources, ending the loading state on each exit path.
 */
using System;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;

public class LocalBattleLoader : UIWindow
{
	public PlayerForm formATK;
	public PlayerForm formDEF;

	public UIInput inputServiceURL;
	public UIInput inputTimeout;
	public UIInput inputSeason;

	/// <summary>
	/// JSON shape of one side; JsonProperty maps each C# name to its wire key, so they may differ,
	/// e.g. Hp is sent as "HP" and NoShuffle as "no_shuffle".
	/// </summary>
	public class Player
	{
		[JsonProperty("Uid")]
		public long Uid { get; set; }

		[JsonProperty("NickName")]
		public string NickName { get; set; }

		[JsonProperty("Sex")]
		public long Sex { get; set; }

		[JsonProperty("Avatar")]
		public long Avatar { get; set; }

		[JsonProperty("Level")]
		public long Level { get; set; }

		[JsonProperty("HP")]
		public long Hp { get; set; }

		[JsonProperty("RemainHP")]
		public long RemainHp { get; set; }

		[JsonProperty("Auto")]
		public bool Auto { get; set; }

		[JsonProperty("no_shuffle")]
		public bool NoShuffle { get; set; }

		[JsonProperty("Cards")]
		public Card[] Cards { get; set; }

		[JsonProperty("Runes")]
		public Rune[] Runes { get; set; }

		[JsonProperty("Contracts")]
		public Contract[] Contracts { get; set; }

		[JsonProperty("HeroSpells")]
		public string[] HeroSpells { get; set; }
	}

	public class Card
	{
		[JsonProperty("UserCardId")]
		public long UserCardId { get; set; }

		[JsonProperty("CardId")]
		public long CardId { get; set; }

		[JsonProperty("Level")]
		public long Level { get; set; }

		[JsonProperty("SkillNew")]
		public string SkillNew { get; set; }

		[JsonProperty("Evolution")]
		public long Evolution { get; set; }
	}

	public class Rune
	{
		[JsonProperty("RuneId")]
		public long RuneId { get; set; }

		[JsonProperty("UserRuneId")]
		public long UserRuneId { get; set; }

		[JsonProperty("Level")]
		public long Level { get; set; }
	}

	/// <summary>
	/// Inherits Card, so a contract serializes with all Card keys plus ContractCondition.
	/// </summary>
	public class Contract : Card
	{
		[JsonProperty("ContractCondition")]
		public long ContractCondition { get; set; }
	}

	/// <summary>
	/// Request body for the battle service; Season stays 0 when the season input does not parse as
	/// an integer.
	/// </summary>
	public class CreateReq
	{
		[JsonProperty("atk")]
		public Player ATK { get; set; }

		[JsonProperty("def")]
		public Player DEF { get; set; }

		[JsonProperty("timeout")]
		public int Timeout { get; set; }

		[JsonProperty("season")]
		public int Season { get; set; }
	}

	protected override void OnLoad(UISystem.Navigation op)
	{
		// Restore last used service URL
		var url = PlayerPrefs.GetString("local_battle_service_url");
		if (!string.IsNullOrEmpty(url))
		{
			inputServiceURL.text = url;
		}

		// Init player forms
		formATK.Init("atk");
		formDEF.Init("def");

		GameClient.Instance.m_strHost = "http://p3.game.example/";
		ResourceSystem.Instance.SetUpdateUrl("http://cdn.game.example/mkhx");
		// Keeps the navigation in its loading state until OnLoadOK runs in the resource check
		// callback below.
		op.startLoading = true;
		ResourceSystem.Instance.Check(() =>
		{
			UISystem.Instance.OnLoadOK(gameObject);
		});
	}
		
	public void OnBtnStartClick()
	{
		// The URL is saved before anything is parsed, so it persists even when int.Parse below
		// throws on a non-numeric timeout and aborts the click.
		PlayerPrefs.SetString("local_battle_service_url", inputServiceURL.text);
		PlayerPrefs.Save();

		var req = new CreateReq
		{
			ATK = formATK.Get(),
			DEF = formDEF.Get(),
			Timeout = int.Parse(inputTimeout.text)
		};
		// Fixed ids and nicknames overwrite whatever the forms produced, and the defending side is
		// always set to automatic play.
		req.ATK.Uid = 1001;
		req.ATK.NickName = "进攻方";
		req.DEF.Uid = 1002;
		req.DEF.NickName = "防守方";
		req.DEF.Auto = true;
		int season;
		if (int.TryParse(inputSeason.text, out season))
		{
			req.Season = season;
		}

		// Serialized here, outside the window callback, so the bytes reflect the form state at
		// click time.
		var reqBuf = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(req));

		UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", (layer) =>
		{
			var battleGround = layer as BattleGroundWindow;
			var url = this.inputServiceURL.text;
			if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
				!url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				url = "http://" + url;
			}
			battleGround.StartLocalTestBattle(url, reqBuf, req.Timeout);
		});
	}

	public void OnBtnUpdateClick()
	{
		// Loading starts here; every failure branch below and the final resource check call
		// OnLoadOK to end it.
		UISystem.Instance.StartLoading(gameObject);

		// 初始化通行证请求
		PP.PassportServer.Init(GameClient.Instance.m_strPassPortLoginURL, GameClient.Instance.UDID,GameClient.Instance.m_strClientType, GameClient.Instance.m_strReleaseChannel, GameClient.Instance.m_strGameName, GameClient.Instance.m_strLocale);

		PP.PassportAccount.LoginByUserName("<USERNAME>", "<PASSWORD>", "", (ppresp) => {
			// On a failed passport login this ends the loading state and returns.
			if (!ppresp.Success)
			{
				UISystem.Instance.OnLoadOK(gameObject);
				return;
			}
				
			// GS_IP in the returned passport data is replaced with the fixed host before the data
			// is written by writePassPort.
			ppresp.data["returnObjs"]["GS_IP"] = "http://p3.game.example/";
			UserPassportData.writePassPort(ppresp.data["returnObjs"].ToJson());

			GameServer.Instance.LoginForPassport((GameServer.Response ret) => {
				if (ret.Success == false)
				{
					UISystem.Instance.OnLoadOK(gameObject);
					return;
				}
				// Static data is updated only after a successful game-server login; a failed
				// update also shows a message box.
				DatabaseController.UpdateAll(true,(bool success)=>{
					if(success==false)
					{
						UISystem.Instance.OnLoadOK(gameObject);
						GeneralMessageBoxController.Pop("", "获取静态数据失败!", click => { });
						return;
					}

					ResourceSystem.Instance.Check(() =>
					{
						UISystem.Instance.OnLoadOK(gameObject);
					});
				});
			});
		});
	}
}
