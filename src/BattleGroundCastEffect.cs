/*
 * Base for spell-cast banner effects: subclasses implement Play and call finish when done, which
 * raises onPlayFinished for any subscribers.
 */
using System;
using UnityEngine;

public abstract class BattleGroundCastEffect : MonoBehaviour
{
	public UISprite spriteBackground;

	public UILabel labelSpellName;

	public abstract void Play();

	public event Action onPlayFinished;

	protected void finish()
	{
		if (this.onPlayFinished != null)
		{
			this.onPlayFinished();
		}
	}

	public void SetSpellName(string name)
	{
		labelSpellName.text = name;
	}

	public virtual void SetSide(bool isActive)
	{
	}
}
