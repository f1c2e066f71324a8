/*
 * Fills a row of contract card slots from a JSON card list. Init keeps only the entries whose
 * CardId is from 10000 to 19999 and packs them to the front of an array. setContractCards then
 * binds them to the slots in order. Slots at or beyond openNum are locked and the rest are
 * unlocked. Each bound slot opens a card details window for the current battleground season when
 * clicked.
 */
using LitJson;
using UnityEngine;

public class BattleGround_Contract : MonoBehaviour
{
    private int openNum = 6;
    public GameObject[] cards;

    public void Init(JsonData data)
    {
        // The array keeps the input's full length, so slots after the last matching card stay null
        // and are skipped later; with null data it is empty and every open slot is only unlocked.
        JsonData[] Cards = new JsonData[data == null ? 0 : data.Count];
        if (data == null)
        {
            setContractCards(Cards);
            return;
        }

        int index = 0;
        for (int i = 0; i < data.Count; i++)
        {
            JsonData json_0 = data[i];
            if (int.Parse(json_0["CardId"].ToString()) >= 10000 && int.Parse(json_0["CardId"].ToString()) < 20000)
            {
                Cards[index] = json_0;
                index++;
            }
        }

        setContractCards(Cards);
    }

    void setContractCards(JsonData[] cardkeys)
    {
        for (int i = 0; i < cards.Length; i++)
        {
            ContractElement contractelement = cards[i].GetComponent<ContractElement>();

            if (i >= openNum)
            {
                contractelement.setLock(true, false);
                continue;
            }

            contractelement.setLock(false, false);

            if (i < cardkeys.Length)
            {
                if (cardkeys[i] == null)
                    continue;

                contractelement.setCardID(cardkeys[i]["UserCardId"].ToString(), true, true, cardkeys[i]);

                contractelement.onClick = onGUIClickContract;
            }
        }
    }

    void onGUIClickContract(string cardId, UserCardInfo cardInfo)
    {
        var seasonId = UISystem.Instance.FindWindow<BattleGroundWindow>().Season;
        var options = new CardRuneDetailsWindow.Options
        {
            btnUp = CardRuneDetailsWindow.ButtonType.Hide,
            btnDown = CardRuneDetailsWindow.ButtonType.Hide,
            seasonSpecific = seasonId,
            spellDescSpecialMode = true,
        };
        if (cardInfo != null)
            CardRuneDetailsWindow.ShowUserCard(cardInfo, options);
        else
            CardRuneDetailsWindow.ShowUserCard(cardId, options);
    }
}
