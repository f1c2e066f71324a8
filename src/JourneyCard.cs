/*
 * Shows a card's name and head image for a card id and opens the card details window when the
 * image is clicked.
 */
using UnityEngine;
using System;
using LitJson;

public class JourneyCard : MonoBehaviour
{
    public StringIDLabel m_strlabelHint;
    public UITexture m_tex;
    string cardid;

    /// <summary>
    /// Returns false and hides the object when the id is not in the card database, so the caller
    /// can skip this entry.
    /// </summary>
    public bool Init( string id)
    {
        cardid = id;
        CardData cardData = Singleton<CardDataBase>.Instance.GetCardForID(cardid);
        if (cardData == null)
        {
            gameObject.SetActive(false);
            DebugLog.LogError("don't find Card  " + id);
            return false;
        }
        m_strlabelHint.text = cardData.CardName;
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(cardData.CardId), delegate (UnityEngine.Object asset)
        {
            m_tex.mainTexture = asset as Texture;
        });
        
        return true;
    }

   async void OnClickTex()
    {
        // Looks the card up again by the id saved in Init and waits for the details window before
        // calling ShowActSubscript on it.
        var cardWindow = await CardRuneDetailsWindow.ShowBaseCard(Singleton<CardDataBase>.Instance.GetCardForID(cardid), 0, "", "", 0, 0);
        cardWindow.ShowActSubscript();
    }
}
