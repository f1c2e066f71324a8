/// <summary>
/// Finishes at once without doing any work when played.
/// </summary>
public class ActionNull : BattleAction
{
	protected override void Work()
	{
		OnFinish();
	}
}
