/*
 * Spawns cast effects from a prefab under this object and keeps the live ones stacked by depth,
 * re-laying out the list whenever an effect is added or finishes.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleGroundCastEffectManager : MonoBehaviour
{
	private List<BattleGroundCastEffect> effects = new List<BattleGroundCastEffect>();
	public BattleGroundCastEffect objPrefabEffect;

	private void Start()
	{
		Vector3 localPosition = base.transform.localPosition;
		// Shifts the whole effect layer 2000 units along negative z once at start.
		localPosition.z -= 2000f;
		base.transform.localPosition = localPosition;
	}

	public BattleGroundCastEffect createEffect()
	{
		BattleGroundCastEffect battleGroundCastEffect = Object.Instantiate(
			objPrefabEffect, base.transform);
		// When an effect finishes, it is dropped from the list and destroyed, and the rest are
		// re-stacked so their depths close the gap.
		battleGroundCastEffect.onPlayFinished += delegate
		{
			effects.Remove(battleGroundCastEffect);
			Object.Destroy(battleGroundCastEffect.gameObject);
			updateEffects();
		};
		effects.Add(battleGroundCastEffect);
		updateEffects();
		return battleGroundCastEffect;
	}

	private void updateEffects()
	{
		for (int i = 0; i < effects.Count; i++)
		{
			// Each index steps 5 units along negative z; for example, the third effect (i = 2)
			// sits at z = -10.
			effects[i].gameObject.transform.localPosition = new Vector3(0f, 0f, -5 * i);
		}
	}
}
