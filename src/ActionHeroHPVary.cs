/*
 * Applies ValueInt as an HP change to the hero of each target: ids starting with "atk" pick the
 * attacker, and all others pick the defender. Each nonzero change adds one pending OnFinish, which
 * is passed to ChangeHP.
 */
using System;

public class ActionHeroHPVary : BattleAction
{
	protected override void Work()
	{
		if (Target == null || Target.Count == 0)
		{
			m_n32FinishCount = 1;
			OnFinish();
			return;
		}
		FighterBase fighterBase = null;
		m_n32FinishCount = 0;
		bool critical = false;
		if (m_pobjActionData.Contains("Extra") && m_pobjActionData["Extra"].Equals("critical"))
		{
			critical = true;
		}
		foreach (string targetId in Target)
		{
			fighterBase = ((!targetId.StartsWith("atk")) ? battleGround.Defender : battleGround.Attacker);
			if (ValueInt != 0)
			{
				m_n32FinishCount++;
				fighterBase.ChangeHP(ValueInt, critical, OnFinish);
			}
		}
		if (m_n32FinishCount == 0)
		{
			m_n32FinishCount = 1;
			OnFinish();
		}
	}
}
