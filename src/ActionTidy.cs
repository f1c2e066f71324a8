/// <summary>
/// Tidies both sides' cards and expects two OnFinish calls, one per side.
/// </summary>
public class ActionTidy : BattleAction
{
	protected override void Work()
	{
		m_n32FinishCount = 2;
		battleGround.Attacker.TidyCard(OnFinish);
		battleGround.Defender.TidyCard(OnFinish);
	}
}
