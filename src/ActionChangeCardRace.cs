/// <summary>
/// Sets the race of every found target card to ValueInt as text, skips missing cards, and finishes
/// once.
/// </summary>
public class ActionChangeCardRace : BattleAction
{
	protected override void Work()
	{
		// Finishes immediately when Target is null.
		if (Target == null)
		{
			m_n32FinishCount = 1;
			OnFinish();
			return;
		}
		for (int i = 0; i < Target.Count; i++)
		{
			FighterBase.CardData card = FindCard(Target[i]);
			if (card == null)
			{
				continue;
			}
			card.ChangeRace(ValueInt.ToString());
		}
		m_n32FinishCount = 1;
		OnFinish();
	}
}
