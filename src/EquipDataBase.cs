/*
 * Stores no equipment of its own: builds EquipData objects from CardDataBase entries, where an
 * equipment ID plus 20000 gives its card ID.
 */
using System.Collections.Generic;

public class EquipDataBase : Singleton<EquipDataBase>
{
	private List<EquipData> res = new List<EquipData>();

	public EquipData GetForEquipId(string EquipId)
	{
		if (EquipId == null)
		{
			return null;
		}
		// Example: "15" becomes card ID "20015". A non-numeric ID makes int.Parse throw.
		int cardId = int.Parse(EquipId) + 20000;
		return GetEquipForCardId(cardId.ToString());
	}

	public EquipData GetEquipForCardId(string CardId)
	{
		CardData cardForID = Singleton<CardDataBase>.Instance.GetCardForID(CardId);
		if (cardForID == null)
		{
			return null;
		}
		return new EquipData(cardForID.OriginalData);
	}

	/// <summary>
	/// Scans card IDs 20001 to 20999 and caches the matches. The scan reruns only while the list is
	/// empty, so a call made before the cards load retries on the next call. Once filled, the list
	/// no longer follows CardDataBase refreshes.
	/// </summary>
	public List<EquipData> GetAllEquip()
	{
		if (res.Count == 0)
		{
			res = new List<EquipData>();
			for (int i = 20001; i < 21000; i++)
			{
				EquipData equipForCardId = GetEquipForCardId(i.ToString());
				// Card 20100 is left out even when it exists.
				if (equipForCardId != null && !(equipForCardId.CardId == "20100"))
				{
					res.Add(equipForCardId);
				}
			}
		}
		return res;
	}
}
