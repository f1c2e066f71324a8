/*
 * Shows one unlock condition of a newbie task stage and records on the parent NewbieTask whether
 * it is met. The condition at index 0 compares the highest reached stage with a required stage id;
 * any other index compares days since registration with a required count. A met condition is
 * dimmed and ticked and sets its slot in the parent's unlockId to 1. The parent's isUnlocked is
 * then recomputed from slot 0 alone, or from slots 0 and 1.
 */
using System;
using LitJson;
using UnityEngine;

public class NewbieTaskUnlockItem : MonoBehaviour
{
	/// <summary>
	/// Writes its result into the parent's unlockId at index, so the parent's unlockId must hold at
	/// least conditionCount entries.
	/// </summary>
	public void init(JsonData data, int registerDays, int maxMap, int index, int conditionCount)
	{
		int requiredValue = int.Parse(data["Value"].ToString());
		string conditionType = data["Type"].ToString();
		if (index == 0)
		{
			MapDataBase.StageData stageData = Singleton<MapDataBase>.Instance.GetStageData(requiredValue.ToString());
			// The tip shows the stage as map id and one-based rank, then its name. For example,
			// MapID 3 with Rank 0 gives "3-1".
			this.mLabUnlockTips.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("NewbieTask_UnlockTip1"), new string[]
			{
				stageData.MapID + "-" + (stageData.Rank + 1).ToString(),
				stageData.Name
			});
			if (maxMap >= requiredValue)
			{
				this.mLabUnlockTips.alpha = 0.4f;
				this.mSprState.alpha = 0.4f;
				this.mSprMark.alpha = 0.6f;
				this.mSprTick.alpha = 1f;
				this.mSprTick.gameObject.SetActive(true);
				this.mlabOngoing.gameObject.SetActive(false);
				// Slots are only ever set to 1 here; an unmet condition leaves its slot as it was.
				base.GetComponentInParent<NewbieTask>().unlockId[index] = 1;
			}
			else
			{
				this.mLabUnlockTips.alpha = 1f;
				this.mSprState.alpha = 1f;
				this.mSprMark.alpha = 1f;
				this.mlabOngoing.gameObject.SetActive(true);
				this.mSprTick.gameObject.SetActive(false);
			}
		}
		else
		{
			this.mLabUnlockTips.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("NewbieTask_UnlockTip2"), new string[]
			{
				requiredValue.ToString()
			});
			if (registerDays >= requiredValue)
			{
				this.mLabUnlockTips.alpha = 0.4f;
				this.mSprState.alpha = 0.4f;
				this.mSprMark.alpha = 0.6f;
				this.mSprTick.alpha = 1f;
				this.mSprTick.gameObject.SetActive(true);
				this.mlabOngoing.gameObject.SetActive(false);
				base.GetComponentInParent<NewbieTask>().unlockId[index] = 1;
			}
			else
			{
				this.mLabUnlockTips.alpha = 1f;
				this.mSprState.alpha = 1f;
				this.mSprMark.alpha = 1f;
				this.mlabOngoing.gameObject.SetActive(true);
				this.mSprTick.gameObject.SetActive(false);
			}
		}
		// With two conditions, the first item's call may run before slot 1 is written, so the
		// final value comes from whichever item is initialised last.
		if (conditionCount == 1)
		{
			base.GetComponentInParent<NewbieTask>().isUnlocked = ((base.GetComponentInParent<NewbieTask>().unlockId[0] == 1) ? 1 : 0) != 0;
		}
		else
		{
			NewbieTask newbieTask = base.GetComponentInParent<NewbieTask>();
			int bothMet;
			if (base.GetComponentInParent<NewbieTask>().unlockId[0] != 1 || base.GetComponentInParent<NewbieTask>().unlockId[1] != 1)
			{
				bothMet = 0;
			}
			else
			{
				bothMet = 1;
			}
			newbieTask.isUnlocked = (bothMet != 0);
		}
		// English layout tilts the tick by -45 degrees, enlarges it by 1.2 and moves it 20 to the
		// right; other languages only reset the rotation.
		if (LanguageSystem.Instance.lang == "en")
		{
			this.mSprTick.transform.localEulerAngles = new Vector3(0f, 0f, -45f);
			Vector3 localScale = this.mSprTick.transform.localScale;
			localScale.Scale(new Vector3(1.2f, 1.2f, 1f));
			this.mSprTick.transform.localScale = localScale;
			Vector3 localPosition = this.mSprTick.transform.localPosition;
			localPosition.x += 20f;
			this.mSprTick.transform.localPosition = localPosition;
		}
		else
		{
			this.mSprTick.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
		}
	}

	public UILabel mLabUnlockTips;

	public UISprite mSprState;

	public UISprite mSprMark;

	public UITexture mSprTick;

	public UILabel mlabOngoing;
}
