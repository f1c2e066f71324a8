/*
 * Shows one skin as an icon, a rarity badge and a flicker effect for a given card and skin.
 */
using UnityEngine;

public class CardSkinObject : MonoBehaviour
{
    public UITexture m_skin_icon;
    public UITexture m_skin_rarity;
    public UILabel m_skin_name;

    private SkinData m_skinData;

    public void SetSkinData(string cardId, int skinId) {
        // The lookup key is the card id string with the skin id appended, so card "12" with skin 3
        // looks up "123". An unknown key leaves the object unchanged.
        SkinData _data = SkinDataBase.Instance.GetSkinForID(cardId + skinId);
        if (_data == null) return;
        m_skinData = _data;
        Common.LoadCardHead(cardId, m_skin_icon, skinId);
        SetSkinRaity(m_skinData.SkinRaity);
        //追加卡牌皮肤闪烁效果
        Common.LoadCardSkinHeadFliker(CardDataBase.Instance.GetCardForID(cardId), skinId, transform, 0.9f);
    }
    /// <summary>
    /// A rarity above 0 shows a badge loaded asynchronously from a per-rarity texture path. Every
    /// language other than "chs" uses the English path, and a rarity of 0 or below hides the badge.
    /// </summary>
    public void SetSkinRaity(int raity) {
        if (raity > 0)
        {
            m_skin_rarity.gameObject.SetActive(true);
            string path = "";
            if (GameClient.Instance.m_strLanguage == "chs")
            {
                path = "Localization/chs/textures/text/text_skin_rarity_" + raity;
            }
            else
            {
                path = "Localization/en/textures/text/text_skin_rarity_" + raity;
            }
            ResourceSystem.LoadAsync(path, (UnityEngine.Object asset) =>
            {
                m_skin_rarity.mainTexture = asset as Texture;
            });
        }
        else m_skin_rarity.gameObject.SetActive(false);
    }
}
