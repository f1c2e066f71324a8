/*
 * Handles award grants for the evil wave mode. Every award goes through the default handling
 * first, then integral or coin awards are added to the current map's totals, which marks the map
 * data as changed for its next broadcast.
 */
using UnityEngine;
using LitJson;
using PathologicalGames;
public class EvilWaveAwardDataHandler:DefaultAwardDataHandler
{
    public override void HandleAward(AwardType AwardType, int AwardNum, string AwardId)
    {
        base.HandleAward(AwardType, AwardNum, AwardId);
        switch (AwardType)
        {
            case AwardType.EvilWave_Intergal:
                Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.Integral += AwardNum;
                break;
            case AwardType.EvilWave_Coin:
                {
                    Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.Tokens += AwardNum;
                    break;
                }
        }
    }
}
