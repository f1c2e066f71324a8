/*
 * Plays a spell-cast banner as one DOTween sequence: the background fades in while the spell name
 * fades, grows and punches, then everything shrinks and fades out, and finish fires at the end.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;

public class BattleGroundCastEffectCard : BattleGroundCastEffect
{
	public UISprite spriteBackgroundRight;

	public override void Play()
	{
		Transform root = base.transform.Find("trans-root");
		// The sequence ends with the root at scale zero, so it is reset here or a second Play
		// would stay invisible.
		root.localScale = Vector3.one;
		spriteBackground.alpha = 0f;
		DOGetter<float> getter = () => (spriteBackground.alpha);
		DOSetter<float> setter = delegate(float value)
		{
			spriteBackground.alpha = value;
		};
		labelSpellName.transform.localScale = Vector3.one * 12f;
		labelSpellName.alpha = 0f;
		DOGetter<float> getter2 = () => (labelSpellName.alpha);
		DOSetter<float> setter2 = delegate(float value)
		{
			labelSpellName.alpha = value;
		};
		Sequence sequence = DOTween.Sequence();
		sequence.Append(DOTween.To(getter, setter, 1f, 1f));
		sequence.Insert(0.2f, DOTween.To(getter2, setter2, 1f, 0.2f));
		sequence.Insert(0.2f, labelSpellName.transform.DOScale(24f, 0.2f));
		sequence.Insert(0.4f, labelSpellName.transform.DOPunchScale(Vector3.one * 2f, 0.65f, 3));
		// The outro starts at 1.1s, after the punch (0.4s + 0.65s) is done; the root shrink takes
		// 0.3s, so the callback appended below runs at 1.4s.
		sequence.Insert(1.1f, root.DOScale(0f, 0.3f));
		sequence.Insert(1.1f, DOTween.To(getter, setter, 0f, 0.2f));
		sequence.Insert(1.1f, DOTween.To(getter2, setter2, 0f, 0.2f));
		sequence.AppendCallback(finish);
		sequence.Play();
	}

	public override void SetSide(bool isActive)
	{
		// Both background halves always share one sprite, chosen by whether this side is active.
		spriteBackground.spriteName = (isActive ? "bg_gongji" : "bg_fangyu");
		spriteBackgroundRight.spriteName = spriteBackground.spriteName;
	}
}
