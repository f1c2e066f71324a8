/*
 * Shows one album card slot. Init shows a race icon placeholder, HaveCard toggles a lock overlay,
 * and Active loads the card's head texture and stars and records the card id so a click opens its
 * details.
 */
using UnityEngine;

public class CardElement : MonoBehaviour
{
	public UITexture m_uitexCardTex;
	public UISprite m_uiHeaderSprite;
    public UISprite m_uiHeaderSpriteunlock;
    public StarNumManager m_StarNumManager;
    string m_strID = "";



    public void Init(CardData cardInfo)
  {
    // Clearing the id keeps the slot unclickable until Active runs.
    m_strID = "";
    m_StarNumManager.setStarNum(cardInfo.Star);
    // The star count is set now but stays hidden until Active shows it.
    m_StarNumManager.gameObject.SetActive(false);

    // A Race outside "1" to "6" keeps whatever sprite name was set before.
    if (cardInfo.Race == "1")   //王国
    {
      m_uiHeaderSprite.spriteName = "icon_wangguo.jpg";

    }
    else if (cardInfo.Race == "2")  //森林
    {
      m_uiHeaderSprite.spriteName = "icon_senlin.jpg";
    }
    else if (cardInfo.Race == "3") //蛮荒
    {
      m_uiHeaderSprite.spriteName = "icon_manhuan.jpg";
    }
    else if (cardInfo.Race == "4") //地狱
    {
      m_uiHeaderSprite.spriteName = "icon_diyu.jpg";
    }
    else if (cardInfo.Race == "5") //魔族
    {
      m_uiHeaderSprite.spriteName = "icon_mozu.jpg";
    }
    else if (cardInfo.Race == "6") //神族
    {
      m_uiHeaderSprite.spriteName = "icon_shenzu.jpg";
    }
    m_uiHeaderSprite.gameObject.SetActive(true);
  }
  public void HaveCard(string havecard)
  {
        // Only the exact string "0" shows the lock; every other value hides it.
        if (havecard == "0")
        {
            m_uiHeaderSpriteunlock.gameObject.SetActive(true);
        }
        else
        {
            m_uiHeaderSpriteunlock.gameObject.SetActive(false);
        }
  }

  public void Active (CardData info, int skinId = 0)
	{
    m_strID = info.CardId;
    Common.LoadCardHead(info.CardId, m_uitexCardTex, skinId);
        Common.LoadCardSkinHeadFliker(info, skinId, this.transform, 0.8f);
        m_uitexCardTex.gameObject.SetActive(true);
		m_uiHeaderSprite.gameObject.SetActive(false);
        m_StarNumManager.gameObject.SetActive(true);

  }
  void OnClickCard()
  {
    // An empty id means Active has not run since Init.
    if (m_strID != "")
    {
      CardRuneDetailsWindow.ShowBaseCard(m_strID);
    }
  }
}
