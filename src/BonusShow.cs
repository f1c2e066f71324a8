using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static queue of pending reward strings, each formatted as a type key and fields joined by '_',
/// e.g. "CoinsExp_500_120" or "Card_1024".
/// </summary>
public class BonusShow
{
	private static Queue<string> m_queueBonus = new Queue<string>();
	public static Queue<Slider_MsgBox> m_queueMsg = new Queue<Slider_MsgBox>();

	public static void AddBonus(string bonus)
	{
		m_queueBonus.Enqueue(bonus);
	}

	public static int GetCount()
	{
		return m_queueBonus.Count;
	}

    public static bool isShowing { get; protected set; }

    public static event System.Action onShowFinished;

	/// <summary>
	/// Shows every queued reward as its own message box and empties the queue. With nothing queued,
	/// the finish handlers and callback run at once and callback gets 1.
	/// </summary>
	public static void Show(Action<int> callback = null)
	{
		UILayer.ZOrder Zorder = UILayer.ZOrder.Layer_MessageBox_Low;
		if (m_queueBonus.Count == 0)
		{
            isShowing = false;
            if (onShowFinished != null) 
            {
                onShowFinished();
            }
            // onShowFinished is cleared after it fires, so subscribers run once per Show and must
            // subscribe again for the next batch.
            onShowFinished = null;
			if (callback != null)
			{
				callback(1);
			}
			return;
		}
        isShowing = true;
		Action<int> finishedCallback = null;
		// The queue is drained here, but each box is set up later in the creation delegate; that
		// delegate tests m_queueBonus.Count to tell whether its box is the last one.
		while (m_queueBonus.Count > 0)
		{
			// Captured per loop iteration so each creation delegate reads its own reward string.
			string bonus = m_queueBonus.Dequeue();
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/BonusShowBox/BonusShowBox", Zorder, delegate(UIMessageBox layer)
			{
				Slider_MsgBox component = layer.GetComponent<Slider_MsgBox>();
				m_queueMsg.Enqueue(component);
				// Fields are positional: array[0] picks the layout and array[1..] are values, so a
				// string with too few fields throws in the case that reads them.
				string[] array = bonus.Split('_');
				switch (array[0])
				{
				case "CoinsExp":
					component.Init("Coin_Exp_Brief");
					component.Set("SetTitle", "congratulations5");
					component.Set("SetCoins", array[1]);
					component.Set("SetExp", array[2]);
					break;
				case "MazeCoinsExp":
					component.Init("Coin_Exp_Brief");
					component.Set("SetTitle", "congratulations6");
					component.Set("SetCoins", array[1]);
					component.Set("SetExp", array[2]);
					break;
				case "Coins":
					component.Init("Coin_Brief");
					component.Set("SetTitle", "恭喜你获得游戏币");
					component.Set("SetSprite", "icon_coin_1");
					component.Set("SetDiscp", array[1]);
					break;
				case "Lvup":
				{
					component.Init("Title_Brief");
					component.Set("SetTitle", "恭喜您升到了$0级");
					// One array serves both title and description formatting; element 0 is
					// overwritten before each FillString call.
					string[] paramList = new string[1]
					{
						UserData.Instance.Info.Level.ToString()
					};
					component.Set("FillTitle", paramList);
					component.Set("SetTexture", Common.GetCardHeadPath(UserData.Instance.Info.Avatar, UserData.Instance.Info.Sex.ToString()));
					// "Lvup_3_50" gives "COST+3, " plus the HP text with 50 filled in; a fourth
					// field adds the friend-limit text.
					string text = "COST+" + array[1] + ", ";
					text += LanguageSystem.Instance.IDTable.GetUIString("英雄血量+$0");
					paramList[0] = array[2];
					text = Common.FillString(text, paramList);
					if (array.Length >= 4)
					{
						text = text + ", " + LanguageSystem.Instance.IDTable.GetUIString("好友数量上限+$0");
						paramList[0] = array[3];
						text = Common.FillString(text, paramList);
					}
					component.Set("SetDiscp", text);
					break;
				}
				case "Cards":
				{
					component.Init("Icon_Brief");
					component.Set("SetTitle", "congratulations1");
					// An unknown card id still shows the box, with empty icon and name and one
					// star.
					CardData cardForID4 = Singleton<CardDataBase>.Instance.GetCardForID(array[1]);
					if (cardForID4 != null)
					{
						component.Set("SetTexture", Common.GetCardHeadPath(cardForID4.CardId));
						component.Set("SetDiscp", cardForID4.CardName);
						component.Set("SetStar", cardForID4.Star);
					}
					else
					{
						component.Set("SetTexture", "");
						component.Set("SetDiscp", "");
						component.Set("SetStar", 1);
					}
					component.Set("SetIconCount", array[2]);
					break;
				}
				case "Card":
				{
					component.Init("Icon_Brief");
					component.Set("SetTitle", "congratulations1");
					CardData cardForID3 = Singleton<CardDataBase>.Instance.GetCardForID(array[1]);
					if (cardForID3 != null)
					{
						component.Set("SetTexture", Common.GetCardHeadPath(cardForID3.CardId));
						component.Set("SetDiscp", cardForID3.CardName);
						component.Set("SetStar", cardForID3.Star);
					}
					else
					{
						component.Set("SetTexture", "");
						component.Set("SetDiscp", "");
						component.Set("SetStar", 1);
					}
					break;
				}
				case "MazeCard":
				{
					component.Init("Icon_Brief");
					component.Set("SetTitle", "congratulations2");
					CardData cardForID2 = Singleton<CardDataBase>.Instance.GetCardForID(array[1]);
					if (cardForID2 != null)
					{
						component.Set("SetTexture", Common.GetCardHeadPath(cardForID2.CardId));
						component.Set("SetDiscp", cardForID2.CardName);
						component.Set("SetStar", cardForID2.Star);
					}
					else
					{
						component.Set("SetTexture", "");
						component.Set("SetDiscp", "");
						component.Set("SetStar", 1);
					}
					break;
				}
				case "Contract":
				{
					component.Init("Icon_Brief");
					component.Set("SetTitle", "congratulations5");
					// The field after "Contract_" is split on '&': element 0 is the card id,
					// element 1 the contract level, element 3 the skill id read at level 15.
					string[] array2 = array[1].Split('&');
					CardData cardForID = Singleton<CardDataBase>.Instance.GetCardForID(array2[0]);
					if (cardForID != null)
					{
						component.Set("SetTexture", Common.GetCardHeadPath(cardForID.CardId));
						component.Set("SetDiscp", cardForID.CardName);
						component.Set("SetContractLev", array2[1]);
						if (array2[1] == "15")
						{
							SkillData skillData = Singleton<SkillDataBase>.Instance.GetSkillData(array2[3]);
							component.Set("SetContractSkillName", skillData.Name);
						}
						else
						{
							component.Set("SetContractSkillName", "");
						}
					}
					else
					{
						component.Set("SetTexture", "");
						component.Set("SetDiscp", "");
					}
					break;
				}
				case "Rune":
				{
					component.Init("Icon_Brief");
					component.Set("SetTitle", "congratulations3");
					RuneData runeForID = Singleton<RuneDataBase>.Instance.GetRuneForID(array[1]);
					if (runeForID != null)
					{
						component.Set("SetTexture", Common.GetRuneImgPath(runeForID.RuneId));
						component.Set("SetDiscp", runeForID.RuneName);
						component.Set("SetStar", runeForID.Star);
					}
					else
					{
						component.Set("SetTexture", "");
						component.Set("SetDiscp", "");
						component.Set("SetStar", 1);
					}
					break;
				}
				case "MazeRune":
				{
					component.Init("Icon_Brief");
					component.Set("SetTitle", "congratulations4");
					RuneData runeForID2 = Singleton<RuneDataBase>.Instance.GetRuneForID(array[1]);
					if (runeForID2 != null)
					{
						component.Set("SetTexture", Common.GetRuneImgPath(runeForID2.RuneId));
						component.Set("SetDiscp", runeForID2.RuneName);
						component.Set("SetStar", runeForID2.Star);
					}
					else
					{
						component.Set("SetTexture", "");
						component.Set("SetDiscp", "");
						component.Set("SetStar", 1);
					}
					break;
				}
				case "DragonGlass":
					component.Init("Icon_Brief");
					component.Set("SetTitle", "congratulations5");
					component.Set("SetTexture", ExplorersController.Instance.DragonIconURL);
					component.Set("SetDiscp", LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_13") + "X" + array[1]);
					break;
				case "Cash":
					component.Init("Icon_Brief");
					component.Set("SetTitle", "congratulations5");
					component.Set("SetDiscp", LanguageSystem.Instance.IDTable.GetUIString("Award_2") + array[1]);
					component.Set("SetSprite", "icon_dimond_2");
					break;
				case "InoriStone":
					component.Init("Icon_Brief");
					component.Set("SetTitle", "congratulations5");
					component.Set("SetPropImg", "00");
					component.Set("SetDiscp", LanguageSystem.Instance.IDTable.GetUIString("Award_88"));
					component.Set("SetInoriStone", array[1]);
					break;
				case "Ticket":
					component.Init("Icon_Brief");
					component.Set("SetTitle", "congratulations5");
					component.Set("SetDiscp", LanguageSystem.Instance.IDTable.GetUIString("Award_3") + array[1]);
					component.Set("SetSprite", "icon_piece_1");
					break;
				case "Chip":
					component.Init("Icon_Brief");
					component.Set("SetTitle", "congratulations5");
					component.Set("SetDiscp", LanguageSystem.Instance.IDTable.GetUIString("magicChip") + array[1]);
					component.Set("SetSprite", "icon_piece_large.jpg");
					break;
				case "JourneyPoint":
					component.Init("Point_Title");
					component.Set("SetTitle", "congratulations5");
					component.Set("SetCoins", array[1]);
					break;
				case "CrossServerStone":
					component.Init("CrossServer_Stone");
					component.Set("SetTitle", "congratulations5");
					component.Set("SetCoins", array[1]);
					break;
				case "TrialStone":
					component.Init("Trial_Stone");
					component.Set("SetTitle", "congratulations5");
					component.Set("SetTrialStones", array[1]);
					break;
				case "Prop":
				{
					component.Init("Prop_Brief");
					component.Set("SetTitle", "congratulations5");
					// The field after "Prop_" is split on '&' into prop id and amount, e.g.
					// "Prop_12&3" shows the name of prop 12 with " X 3".
					string[] array3 = array[1].Split('&');
					PropData propDataForID = Singleton<PropDataBase>.Instance.GetPropDataForID(array3[0]);
					component.Set("SetPropImg", array3[0]);
					component.Set("SetPropInfo", propDataForID.Name + " X " + array3[1]);
					break;
				}
				case "ConTicket":
					component.Init("ConTicket_Brief");
					component.Set("SetTitle", "congratulations5");
					component.Set("SetPropInfo", "契约券 X " + array[1]);
					break;
				case "JourneyPointLevel":
					component.Init("Point_Level");
					component.Set("SetPointTitle", "firewar_goal");
					component.Set("SetPointContent", "firewar_goalprice");
					component.Set("SetPoints", array[1]);
					break;
				case "CardChip":
				{
					component.Init("Chip_Brief");
					component.Set("SetTitle", "congratulations7");
					CardData cardForID5 = Singleton<CardDataBase>.Instance.GetCardForID(array[1]);
					if (cardForID5 != null)
					{
						component.Set("SetTexture", Common.GetCardHeadPath(cardForID5.CardId));
						component.Set("SetDiscp", cardForID5.CardName);
						component.Set("SetStar", cardForID5.Star);
					}
					else
					{
						component.Set("SetTexture", "");
						component.Set("SetDiscp", "");
						component.Set("SetStar", 1);
					}
					component.Set("SetIconCount", array[2]);
					break;
				}
				}
				// Only the box whose delegate sees an empty queue gets the finishing callback, so
				// the batch-level callback fires when that box slides out.
				if (m_queueBonus.Count == 0)
				{
					Slider_MsgBox slider_MsgBox = component;
					if (finishedCallback == null)
					{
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
					slider_MsgBox.SetCallback(finishedCallback);
				}
			});
		}
		// The loop has already emptied the queue.
		m_queueBonus.Clear();
	}
}
