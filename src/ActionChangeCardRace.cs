/// <summary>
/// Sets each target's race to ValueInt as a string.
/// </summary>
public class ActionChangeCardRace : BattleAction
{
	protected override void Work()
	{
		// Returns without OnFinish when Target is null.
		if (Target == null)
		{
			return;
		}
		for (int i = 0; i < Target.Count; i++)
		{
			FighterBase.CardData card = FindCard(Target[i]);
			card.ChangeRace(ValueInt.ToString());
		}
		m_n32FinishCount = 1;
		OnFinish();
	}
}
