/*
 * Shows one maze piece. Init picks the sprite from the absolute item code and drops the swords
 * overlay for the player, corners, downstairs and finished upstairs. SetDepth places the sprites
 * in their row's depth band, and StepTo tweens the piece to a target and hands the finish to a
 * callback.
 */
using UnityEngine;
using System;
public class MazeItem : MonoBehaviour
{
	public UISprite m_pobjSprite;
	public UISprite m_pobjSwords;
	private int m_n32Type;
	public TweenPosition m_pobjTweener;
	private Action m_pfuncCallback;
	/// <summary>
	/// bLeft mirrors the stairs: downstairs turns 180 degrees outside the left column, upstairs
	/// inside it. Other codes keep the prefab's sprite and swords.
	/// </summary>
	public void Init(int type, bool bFinished, bool bLeft)
	{
		m_n32Type = type;
		switch (Mathf.Abs(type))
		{
		case 0:
			m_pobjSprite.spriteName = "chess_piece_1";
			Destroy(m_pobjSwords.gameObject);
			m_pobjSwords = null;
			break;
		case 3:
			m_pobjSprite.spriteName = "chess_piece_4";
			break;
        case 100:
            m_pobjSprite.spriteName = "brazier";
            Destroy(m_pobjSwords.gameObject);
            m_pobjSwords = null;
            break;
		case 2:
			m_pobjSprite.spriteName = "treasure_close";
			break;
		case 4:
			m_pobjSprite.spriteName = "downstairs";
			Destroy(m_pobjSwords.gameObject);
			m_pobjSwords = null;
			if (!bLeft)
			{
				m_pobjSprite.transform.localEulerAngles = new Vector3(0, 180, 0);
			}
			break;
		case 5:
			m_pobjSprite.spriteName = "upstairs";
			if (bFinished)
			{
				Destroy(m_pobjSwords.gameObject);
				m_pobjSwords = null;
			}
			if (bLeft)
			{
				m_pobjSprite.transform.localEulerAngles = new Vector3(0, 180, 0);
			}
			
			break;
		default:
			break;
		}
		m_pobjSprite.MakePixelPerfect();
	}
	public void SetDepth(int y)
	{
		m_pobjSprite.depth = y * 5 + 1;
		if (m_pobjSwords != null)
		{
			m_pobjSwords.depth = y * 5 + 2;
		}
		// The player piece (type 0) draws above the swords in its row.
		if(m_n32Type==0)
		{
			m_pobjSprite.depth = y * 5 + 3;
		}
		
	}
	/// <summary>
	/// Plays the tween once from the current position to the target; when it finishes, the tween
	/// sends OnStepArrive to this object.
	/// </summary>
	public void StepTo(Vector3 position, Action cb)
	{
		m_pobjTweener.enabled = true;
		m_pfuncCallback = cb;
		m_pobjTweener.style = UITweener.Style.Once;
		m_pobjTweener.from = transform.localPosition;
		m_pobjTweener.to = position;
		m_pobjTweener.eventReceiver = gameObject;
		m_pobjTweener.callWhenFinished = "OnStepArrive";
		m_pobjTweener.Reset();
	}
	private void OnStepArrive()
	{
		m_pobjTweener.enabled = false;
		// The callback goes through GameClient.NextTick instead of running inside the tween's
		// finish message.
		GameClient.Instance.NextTick(m_pfuncCallback);

	}
}
