/*
 * Message box that shows a card's head image and confirms itself when clicked.
 */
using UnityEngine;

public class RevertTipBox : UIMessageBox
{
	public UITexture CardTex;

	public void Init(string cardid)
	{
		ResourceSystem.LoadAsync(Common.GetCardHeadPath(cardid), (asset) =>
		{
			CardTex.mainTexture = asset as Texture;
		});
	}

	private void OnClick()
	{
		Confirm();
	}
}
