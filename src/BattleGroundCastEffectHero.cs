/*
 * Slides a cast banner in from the left, then shifts it vertically while fading its background and
 * spell-name label, and calls finish once the DOTween sequence ends.
 */
using DG.Tweening;
using UnityEngine;

public class BattleGroundCastEffectHero : BattleGroundCastEffect
{
	public bool up;

	public override void Play()
	{
		Transform root = base.transform.Find("trans-root");
		// Starts 250 units left so the first tween slides it to x = 0 in 0.35 seconds.
		root.localPosition = new Vector3(-250f, 0f, 0f);

		spriteBackground.alpha = 1f;
		DG.Tweening.Core.DOGetter<float> getBackgroundAlpha = () => spriteBackground.alpha;
		DG.Tweening.Core.DOSetter<float> setBackgroundAlpha = delegate (float value) { spriteBackground.alpha = value; };

		labelSpellName.alpha = 1f;
		DG.Tweening.Core.DOGetter<float> getLabelAlpha = () => labelSpellName.alpha;
		DG.Tweening.Core.DOSetter<float> setLabelAlpha = delegate (float value) { labelSpellName.alpha = value; };

		Sequence sequence = DOTween.Sequence();
		sequence.Append(root.DOLocalMoveX(0f, 0.35f));
		// The drift and both fades all start at 1.25 seconds and last 0.75 seconds, so the
		// sequence runs 2.0 seconds; with up set, the root moves to y = -40, otherwise to +40.
		sequence.Insert(1.25f, root.DOLocalMoveY(up ? -40 : 40, 0.75f));
		sequence.Insert(1.25f, DOTween.To(getBackgroundAlpha, setBackgroundAlpha, 0f, 0.75f));
		sequence.Insert(1.25f, DOTween.To(getLabelAlpha, setLabelAlpha, 0f, 0.75f));
		// Appended after every tween, so it runs only once the full 2.0 seconds have elapsed.
		sequence.AppendCallback(finish);
		sequence.Play();
	}
}
