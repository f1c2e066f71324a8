/*
 * Applies a buff from a record entry: it finds the card by UUID, builds the buff from the Extra
 * JSON with its id taken from Value, focuses the battle area, then adds the buff and recalculates
 * both sides' season buff stats before finishing.
 */
using LitJson;
using Newtonsoft.Json;

public class ActionBuffPlant : BattleAction
{
	protected override void Work()
	{
		FighterBase.CardData card = FindCard(UUID);
		if (card == null)
		{
			DebugLog.LogError("Error: Card " + UUID + " not found");
			OnFinish();
		}
		else
		{
			if (Extra == null)
			{
				DebugLog.LogError("执行战报 卡牌添加Buff 失败: extra 字段为空无法解析 Buff 实体数据");
				OnFinish();
				return;
			}
			FighterBase.BuffData buff = JsonConvert.DeserializeObject<FighterBase.BuffData>(Extra.ToJson());
			buff.buffId = ValueInt;
			int battleCardIndex = battleGround.BattleAreaFocusIndex;
			// Cards that are not fighting keep the current focus index.
			if (card.m_eStatus == FighterBase.CardData.Status.Fighting)
			{
				battleCardIndex = card.currFighter.GetBattleCardIndex(card);
			}
			battleGround.BattleAreaFocusOn(battleCardIndex, delegate
			{
				card.AddBuff(buff);
				battleGround.Attacker.CalcSeasonBuffStat(buff.effect);
				battleGround.Defender.CalcSeasonBuffStat(buff.effect);
				OnFinish();
			});
		}
	}
}
