/*
 * Collects bonus strings in a static queue and, on Show, turns every pending string into its own
 * slider message box. AddBonus only enqueues. Show drains the queue and asks UISystem to create
 * one BonusShowBox per string. Each box's creation callback parses its string and pushes setter
 * names and values into the box's content through Slider_MsgBox.Set. A box whose creation callback
 * sees an empty queue receives the shared finishing callback, which clears isShowing, fires
 * onShowFinished once and calls the caller's callback with 1; calling Show with nothing queued
 * runs that same finishing sequence at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BonusShow
{
	/// <summary>
	/// Pending bonus strings of the form key_value_value, where the first underscore-separated
	/// field names the kind of bonus.
	/// </summary>
	private static Queue<string> m_queueBonus = new Queue<string>();
	/// <summary>
	/// Every box created by Show is added here; nothing in this class removes them.
	/// </summary>
	public static Queue<Slider_MsgBox> m_queueMsg = new Queue<Slider_MsgBox>();

	public static void AddBonus(string bonus)
	{
		m_queueBonus.Enqueue(bonus);
	}

	public static int GetCount()
	{
		return m_queueBonus.Count;
	}

    /// <summary>
    /// True from the moment Show starts creating boxes until the finishing sequence runs.
    /// </summary>
    public static bool isShowing { get; protected set; }

    /// <summary>
    /// Handlers fire once per finishing sequence; the event is set to null right after, so they
    /// must be subscribed again before the next Show.
    /// </summary>
    public static event System.Action onShowFinished;

	public static void Show(Action<int> callback = null)
	{
		// All bonus boxes share one low message-box layer.
		UILayer.ZOrder Zorder = UILayer.ZOrder.Layer_MessageBox_Low;
		// With an empty queue there is nothing to wait for, so the finishing sequence runs
		// synchronously before returning.
		if (m_queueBonus.Count == 0)
		{
            isShowing = false;
            if (onShowFinished != null) 
            {
                onShowFinished();
            }
            onShowFinished = null;
			if (callback != null)
			{
				callback(1);
			}
			return;
		}
        isShowing = true;
		// Created lazily by the first box that finds the queue empty and then reused, so any later
		// box that also sees an empty queue gets this same delegate.
		Action<int> finishedCallback = null;
		while (m_queueBonus.Count > 0)
		{
			// The string is dequeued before CreateMessageBox, so a creation callback that runs
			// right away already sees the count without this entry; the last string leaves the
			// count at zero.
			string bonus = m_queueBonus.Dequeue();
			// Each iteration declares its own bonus variable, so each delegate keeps the string it
			// was made for even if it runs after the loop has moved on.
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/BonusShowBox/BonusShowBox", Zorder, delegate(UIMessageBox layer)
			{
				Slider_MsgBox msgBox = layer.GetComponent<Slider_MsgBox>();
				m_queueMsg.Enqueue(msgBox);
				// Fields are positional: fields[0] picks the layout and fields[1..] are values, so a
				// string with too few fields throws in the case that reads them.
				string[] fields = bonus.Split('_');
				// A key with no matching case calls no msgBox.Init, so no content layout is loaded
				// for that box, yet it is still queued and can still receive the finishing
				// callback.
				switch (fields[0])
				{
				// Example: "CoinsExp_500_120" splits into ["CoinsExp", "500", "120"], so 500 goes
				// to SetCoins and 120 to SetExp.
				case "CoinsExp":
					msgBox.Init("Coin_Exp_Brief");
					msgBox.Set("SetTitle", "congratulations5");
					msgBox.Set("SetCoins", fields[1]);
					msgBox.Set("SetExp", fields[2]);
					break;
				case "MazeCoinsExp":
					msgBox.Init("Coin_Exp_Brief");
					msgBox.Set("SetTitle", "congratulations6");
					msgBox.Set("SetCoins", fields[1]);
					msgBox.Set("SetExp", fields[2]);
					break;
				case "Coins":
					msgBox.Init("Coin_Brief");
					msgBox.Set("SetTitle", "恭喜你获得游戏币");
					msgBox.Set("SetSprite", "icon_coin_1");
					msgBox.Set("SetDiscp", fields[1]);
					break;
				case "Lvup":
				{
					msgBox.Init("Title_Brief");
					// paramList is one reused slot: it first carries the player's current level
					// into the title, then fields[2] and, when present, fields[3] into the
					// description, each written just before the FillTitle or FillString call that
					// reads it.
					msgBox.Set("SetTitle", "恭喜您升到了$0级");
					string[] paramList = new string[1]
					{
						UserData.Instance.Info.Level.ToString()
					};
					msgBox.Set("FillTitle", paramList);
					msgBox.Set("SetTexture", Common.GetCardHeadPath(UserData.Instance.Info.Avatar, UserData.Instance.Info.Sex.ToString()));
					// Example: "Lvup_2_100" gives ["Lvup", "2", "100"]; the description starts as
					// "COST+2, " plus the looked-up text, and FillString gets "100". A fourth
					// field appends a second looked-up string and calls FillString again with
					// fields[3] on the whole accumulated description; with three fields that step
					// is skipped.
					string description = "COST+" + fields[1] + ", ";
					description += LanguageSystem.Instance.IDTable.GetUIString("英雄血量+$0");
					paramList[0] = fields[2];
					description = Common.FillString(description, paramList);
					if (fields.Length >= 4)
					{
						description = description + ", " + LanguageSystem.Instance.IDTable.GetUIString("好友数量上限+$0");
						paramList[0] = fields[3];
						description = Common.FillString(description, paramList);
					}
					msgBox.Set("SetDiscp", description);
					break;
				}
				// Cards, Card, MazeCard and CardChip share the same lookup: an unknown card id
				// still shows the box, with an empty texture path, empty name and one star. Only
				// Cards and CardChip read a count from fields[2].
				case "Cards":
				{
					msgBox.Init("Icon_Brief");
					msgBox.Set("SetTitle", "congratulations1");
					CardData card = Singleton<CardDataBase>.Instance.GetCardForID(fields[1]);
					if (card != null)
					{
						msgBox.Set("SetTexture", Common.GetCardHeadPath(card.CardId));
						msgBox.Set("SetDiscp", card.CardName);
						msgBox.Set("SetStar", card.Star);
					}
					else
					{
						msgBox.Set("SetTexture", "");
						msgBox.Set("SetDiscp", "");
						msgBox.Set("SetStar", 1);
					}
					msgBox.Set("SetIconCount", fields[2]);
					break;
				}
				case "Card":
				{
					msgBox.Init("Icon_Brief");
					msgBox.Set("SetTitle", "congratulations1");
					CardData card = Singleton<CardDataBase>.Instance.GetCardForID(fields[1]);
					if (card != null)
					{
						msgBox.Set("SetTexture", Common.GetCardHeadPath(card.CardId));
						msgBox.Set("SetDiscp", card.CardName);
						msgBox.Set("SetStar", card.Star);
					}
					else
					{
						msgBox.Set("SetTexture", "");
						msgBox.Set("SetDiscp", "");
						msgBox.Set("SetStar", 1);
					}
					break;
				}
				case "MazeCard":
				{
					msgBox.Init("Icon_Brief");
					msgBox.Set("SetTitle", "congratulations2");
					CardData card = Singleton<CardDataBase>.Instance.GetCardForID(fields[1]);
					if (card != null)
					{
						msgBox.Set("SetTexture", Common.GetCardHeadPath(card.CardId));
						msgBox.Set("SetDiscp", card.CardName);
						msgBox.Set("SetStar", card.Star);
					}
					else
					{
						msgBox.Set("SetTexture", "");
						msgBox.Set("SetDiscp", "");
						msgBox.Set("SetStar", 1);
					}
					break;
				}
				case "Contract":
				{
					msgBox.Init("Icon_Brief");
					msgBox.Set("SetTitle", "congratulations5");
					// fields[1] holds an ampersand-separated list: [0] card id, [1] contract
					// level, [3] skill id; index 2 is not read. Example: "Contract_7&15&x&9" looks
					// up card 7, sends level "15" and, since the level is exactly "15", uses skill
					// 9's name. Level and skill name are sent only for a known card.
					string[] contractFields = fields[1].Split('&');
					CardData card = Singleton<CardDataBase>.Instance.GetCardForID(contractFields[0]);
					if (card != null)
					{
						msgBox.Set("SetTexture", Common.GetCardHeadPath(card.CardId));
						msgBox.Set("SetDiscp", card.CardName);
						msgBox.Set("SetContractLev", contractFields[1]);
						if (contractFields[1] == "15")
						{
							SkillData skillData = Singleton<SkillDataBase>.Instance.GetSkillData(contractFields[3]);
							msgBox.Set("SetContractSkillName", skillData.Name);
						}
						else
						{
							msgBox.Set("SetContractSkillName", "");
						}
					}
					else
					{
						msgBox.Set("SetTexture", "");
						msgBox.Set("SetDiscp", "");
					}
					break;
				}
				// Rune and MazeRune differ only in title id; an unknown rune id gets the same
				// empty texture, empty name and one star as an unknown card.
				case "Rune":
				{
					msgBox.Init("Icon_Brief");
					msgBox.Set("SetTitle", "congratulations3");
					RuneData rune = Singleton<RuneDataBase>.Instance.GetRuneForID(fields[1]);
					if (rune != null)
					{
						msgBox.Set("SetTexture", Common.GetRuneImgPath(rune.RuneId));
						msgBox.Set("SetDiscp", rune.RuneName);
						msgBox.Set("SetStar", rune.Star);
					}
					else
					{
						msgBox.Set("SetTexture", "");
						msgBox.Set("SetDiscp", "");
						msgBox.Set("SetStar", 1);
					}
					break;
				}
				case "MazeRune":
				{
					msgBox.Init("Icon_Brief");
					msgBox.Set("SetTitle", "congratulations4");
					RuneData rune = Singleton<RuneDataBase>.Instance.GetRuneForID(fields[1]);
					if (rune != null)
					{
						msgBox.Set("SetTexture", Common.GetRuneImgPath(rune.RuneId));
						msgBox.Set("SetDiscp", rune.RuneName);
						msgBox.Set("SetStar", rune.Star);
					}
					else
					{
						msgBox.Set("SetTexture", "");
						msgBox.Set("SetDiscp", "");
						msgBox.Set("SetStar", 1);
					}
					break;
				}
				case "DragonGlass":
					msgBox.Init("Icon_Brief");
					msgBox.Set("SetTitle", "congratulations5");
					msgBox.Set("SetTexture", ExplorersController.Instance.DragonIconURL);
					msgBox.Set("SetDiscp", LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_13") + "X" + fields[1]);
					break;
				case "Cash":
					msgBox.Init("Icon_Brief");
					msgBox.Set("SetTitle", "congratulations5");
					msgBox.Set("SetDiscp", LanguageSystem.Instance.IDTable.GetUIString("Award_2") + fields[1]);
					msgBox.Set("SetSprite", "icon_dimond_2");
					break;
				case "InoriStone":
					msgBox.Init("Icon_Brief");
					msgBox.Set("SetTitle", "congratulations5");
					msgBox.Set("SetPropImg", "00");
					msgBox.Set("SetDiscp", LanguageSystem.Instance.IDTable.GetUIString("Award_88"));
					msgBox.Set("SetInoriStone", fields[1]);
					break;
				case "Ticket":
					msgBox.Init("Icon_Brief");
					msgBox.Set("SetTitle", "congratulations5");
					msgBox.Set("SetDiscp", LanguageSystem.Instance.IDTable.GetUIString("Award_3") + fields[1]);
					msgBox.Set("SetSprite", "icon_piece_1");
					break;
				case "Chip":
					msgBox.Init("Icon_Brief");
					msgBox.Set("SetTitle", "congratulations5");
					msgBox.Set("SetDiscp", LanguageSystem.Instance.IDTable.GetUIString("magicChip") + fields[1]);
					msgBox.Set("SetSprite", "icon_piece_large.jpg");
					break;
				case "JourneyPoint":
					msgBox.Init("Point_Title");
					msgBox.Set("SetTitle", "congratulations5");
					msgBox.Set("SetCoins", fields[1]);
					break;
				case "CrossServerStone":
					msgBox.Init("CrossServer_Stone");
					msgBox.Set("SetTitle", "congratulations5");
					msgBox.Set("SetCoins", fields[1]);
					break;
				case "TrialStone":
					msgBox.Init("Trial_Stone");
					msgBox.Set("SetTitle", "congratulations5");
					msgBox.Set("SetTrialStones", fields[1]);
					break;
				case "Prop":
				{
					msgBox.Init("Prop_Brief");
					msgBox.Set("SetTitle", "congratulations5");
					// fields[1] is split on '&' into prop id and amount, so "Prop_12&3" shows the
					// image for prop 12 and its name followed by " X 3".
					string[] propFields = fields[1].Split('&');
					PropData prop = Singleton<PropDataBase>.Instance.GetPropDataForID(propFields[0]);
					msgBox.Set("SetPropImg", propFields[0]);
					msgBox.Set("SetPropInfo", prop.Name + " X " + propFields[1]);
					break;
				}
				case "ConTicket":
					msgBox.Init("ConTicket_Brief");
					msgBox.Set("SetTitle", "congratulations5");
					msgBox.Set("SetPropInfo", "契约券 X " + fields[1]);
					break;
				case "JourneyPointLevel":
					msgBox.Init("Point_Level");
					msgBox.Set("SetPointTitle", "firewar_goal");
					msgBox.Set("SetPointContent", "firewar_goalprice");
					msgBox.Set("SetPoints", fields[1]);
					break;
				case "CardChip":
				{
					msgBox.Init("Chip_Brief");
					msgBox.Set("SetTitle", "congratulations7");
					CardData card = Singleton<CardDataBase>.Instance.GetCardForID(fields[1]);
					if (card != null)
					{
						msgBox.Set("SetTexture", Common.GetCardHeadPath(card.CardId));
						msgBox.Set("SetDiscp", card.CardName);
						msgBox.Set("SetStar", card.Star);
					}
					else
					{
						msgBox.Set("SetTexture", "");
						msgBox.Set("SetDiscp", "");
						msgBox.Set("SetStar", 1);
					}
					msgBox.Set("SetIconCount", fields[2]);
					break;
				}
				}
				// Count reaches zero once the loop has taken the last string and stays zero after
				// the Clear below. Which boxes get the finishing callback therefore depends on
				// when UISystem runs this delegate: if it runs right away, only the last box; if
				// after Show returns, every box.
				if (m_queueBonus.Count == 0)
				{
					Slider_MsgBox lastBox = msgBox;
					if (finishedCallback == null)
					{
						// Closing the box that holds this delegate ends the show; it repeats the
						// empty-queue branch above, so isShowing, onShowFinished and callback
						// behave the same either way.
						finishedCallback = delegate(int click)
						{
                            isShowing = false;
                            if (onShowFinished != null)
                            {
                                onShowFinished();
                            }
                            onShowFinished = null;
							if (callback != null)
							{
								callback(1);
							}
						};
					}
					lastBox.SetCallback(finishedCallback);
				}
			});
		}
		// The loop exits only once the queue is empty, so the queue starts empty for the next
		// AddBonus and Show.
		m_queueBonus.Clear();
	}
}
