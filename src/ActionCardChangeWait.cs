/*
 * Shifts the wait value by ValueInt for every card on both sides when Target is null, otherwise
 * for each listed target, then finishes once.
 */
using System;

public class ActionCardChangeWait : BattleAction
{
	protected override void Work()
	{
		if (Target == null)
		{
			battleGround.Attacker.ChangeWaitForAll(ValueInt);
			battleGround.Defender.ChangeWaitForAll(ValueInt);
		}
		else
		{
			for (int i = 0; i < Target.Count; i++)
			{
				try
				{
					FindCard(Target[i]).ChangeWait(ValueInt, OP == OpCode.OP_TargetChangeWait);
				}
				catch (Exception)
				{
				}
			}
		}
		m_n32FinishCount = 1;
		OnFinish();
	}
}
