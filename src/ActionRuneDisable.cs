/// <summary>
/// Sets the rune named by UUID to a count of ValueInt, logs if it is absent, and finishes once
/// either way.
/// </summary>
public class ActionRuneDisable : BattleAction
{
	protected override void Work()
	{
		FighterBase.RuneData runeData = FindRune(UUID);
		if (runeData == null)
		{
			DebugLog.LogError("Rune didn't found!ID:" + UUID);
			m_n32FinishCount = 1;
			OnFinish();
		}
		else
		{
			runeData.FightRune.SetCount(ValueInt);
			m_n32FinishCount = 1;
			OnFinish();
		}
	}
}
