/*
 * Message box that looks a recruited card id up in the card database, puts the card's name into
 * the success tip, and confirms on close.
 */
using UnityEngine;
public class EvilWaveRecruitSuccess:UIMessageBox
{
   public UILabel CardName;
   public void Init(string cardId)
   {
       CardData card= Singleton<CardDataBase>.Instance.GetCardForID(cardId);
       CardName.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("EvilWave_Recruit_Success_Tip"), new string[] { card.CardName });
   }
   /// <summary>
   /// 关闭按钮
   /// </summary>
   public void  CloseSelf()
   {
       Confirm();
   }

}
