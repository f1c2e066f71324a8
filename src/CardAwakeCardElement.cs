/*
 * Shows one SelectCardAwake slot for each card given and hides the rest.
 */
using UnityEngine;

public class CardAwakeCardElement : MonoBehaviour
{
    public SelectCardAwake[] cardObj;

    public void Init(UserCardInfo[] info)
    {
        for (int i = 0; i < cardObj.Length; ++i)
        {
            cardObj[i].gameObject.SetActive(false);
        }
        // cardObj needs at least as many slots as info has cards.
        for (int i = 0; i < info.Length; ++i)
        {
            cardObj[i].gameObject.SetActive(true);
            cardObj[i].Init(info[i]);
        }
    }
}
