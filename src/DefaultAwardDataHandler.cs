/*
 * Adds the award amount to the matching total on the shared user record: coins, cash for Christal,
 * or tickets. Any other award type changes nothing.
 */
using UnityEngine;

public class DefaultAwardDataHandler : IAwardDataHandler
{
   public virtual void HandleAward(AwardType AwardType, int AwardNum, string AwardId)
   {
      switch (AwardType)
      {
         case AwardType.Coin:
            UserData.Instance.Info.Coins += AwardNum;
            break;
         case AwardType.Christal:
            UserData.Instance.Info.Cash += AwardNum;
            break;
         case AwardType.Ticket:
            UserData.Instance.Info.Ticket += AwardNum;
            break;
      }
   }
}
