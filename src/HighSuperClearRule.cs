/*
 * Message box that only closes itself through the UI system on click.
 */
using UnityEngine;

public class HighSuperClearRule : UIMessageBox
{
	private void OnClickClose()
	{
		UISystem.Instance.DestroyMessageBox(base.gameObject);
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	protected override void OnLoad(UISystem.Navigation op)
	{
	}
}
