/*
 * Fills one reward slot in a mail from a JSON entry. The AwardType string picks a branch. Resource
 * types set the label and show the header sprite. Cards, card pieces, runes and items show the
 * texture, with the star row shown or hidden as needed. Textures load asynchronously, so the image
 * can appear after the label. A type with no branch leaves the slot as the prefab set it. Types 4,
 * 5 and 7 return early, before any UI change, when the database lookup finds nothing.
 */
using UnityEngine;

public class EmailAward : UnityEngine.MonoBehaviour
{
  public UITexture m_uitexCardTex;// 用于显示该实例持有的卡牌头像
  public UISprite m_uiHeaderSprite;// 显示资源类奖励的头像
  public StarNumManager m_StarNumManager;
  public UITexture m_texChip;
  public UILabel m_LabelValue;
  /// <summary>
  /// The entry must contain AwardType and AwardValue, and also AwardNum for types 7 and 10. Types
  /// are compared as strings, so "1" matches but a numeric 1 is compared through its ToString text.
  /// </summary>
  public void InitEamilAward(LitJson.JsonData data)
  {
    //更新邮件内奖励获得
    UnityEngine.Debug.Log(data["AwardType"]);
    // 根据奖励类型动态创建
    if (data["AwardType"].ToString() == "1")
    {
      // Types 1, 2, 3 and 6 share this layout and differ only in sprite. For example, AwardValue
      // 500 gives the label " X 500".
      m_LabelValue.text = " X " + data["AwardValue"].ToString();
      m_uiHeaderSprite.spriteName = "icon_coin_1";
      m_uiHeaderSprite.gameObject.SetActive(true);
    }
    else if (data["AwardType"].ToString() == "2")
    {
      m_LabelValue.text = " X " + data["AwardValue"].ToString();
      m_uiHeaderSprite.spriteName = "icon_dimond_2";
      m_uiHeaderSprite.gameObject.SetActive(true);
    }
    else if (data["AwardType"].ToString() == "3")
    {
      m_LabelValue.text = " X " + data["AwardValue"].ToString();
      m_uiHeaderSprite.spriteName = "icon_piece_1";
      m_uiHeaderSprite.gameObject.SetActive(true);
    }
    // 奖励类型为体力
    else if (data["AwardType"].ToString() == "6")
    {
      m_LabelValue.text = " X " + data["AwardValue"].ToString();
      m_uiHeaderSprite.spriteName = "button_rect_stimina";
      m_uiHeaderSprite.gameObject.SetActive(true);
    }
    else if (data["AwardType"].ToString() == "4")
    {
      // For type 4, AwardValue is the card id. An unknown id returns here and leaves the slot
      // blank.
      CardData card = GameDefine.Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
      if (card == null) return;

      // The label is the localized "Award_4" string, a space and the card's name.
      m_LabelValue.text = LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString()) + " " + card.CardName;
      //获取相应信息展示相应UI
      ResourceSystem.LoadAsync(Common.GetCardHeadPath(card.CardId),
            delegate(UnityEngine.Object asset)
            {
              m_uitexCardTex.mainTexture = asset as Texture;
            }
      );
      // The texture object is shown straight away, and mainTexture is filled in later when the
      // load completes.
      m_uitexCardTex.gameObject.SetActive(true);
      m_StarNumManager.setStarNum(card.Star);
      m_StarNumManager.gameObject.SetActive(true);
    }
    else if (data["AwardType"].ToString() == "5")
    {
      RuneData _rune = GameDefine.Singleton<RuneDataBase>.Instance.GetRuneForID(data["AwardValue"].ToString());
      if (_rune == null) return;

      // This builds the label from the localized "Award_5" string plus the rune name. The rune's
      // image and star count follow, in the same way as for cards.
      m_LabelValue.text = LanguageSystem.Instance.IDTable.GetUIString("Award_" + data["AwardType"].ToString()) + " " + _rune.RuneName;
      //获取相应信息展示相应UI
      ResourceSystem.LoadAsync(Common.GetRuneImgPath(_rune.RuneId),
            delegate(UnityEngine.Object asset)
            {
              m_uitexCardTex.mainTexture = asset as Texture;
            }
      );
      m_uitexCardTex.gameObject.SetActive(true);
      m_StarNumManager.setStarNum(_rune.Star);
      m_StarNumManager.gameObject.SetActive(true);
    }
    else if (data["AwardType"].ToString() == "7")
    {
      // Type 7 also looks up a card by AwardValue.
      CardData card = GameDefine.Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
      if (card == null) return;

      // Unlike type 4, the label shows the AwardNum count rather than the card name.
      m_LabelValue.text = " X " + data["AwardNum"].ToString();
      //获取相应信息展示相应UI
      ResourceSystem.LoadAsync(Common.GetCardHeadPath(card.CardId),
            delegate(UnityEngine.Object asset)
            {
              m_uitexCardTex.mainTexture = asset as Texture;
            }
      );
      m_uitexCardTex.gameObject.SetActive(true);
      m_StarNumManager.setStarNum(card.Star);
      m_StarNumManager.gameObject.SetActive(true);

      // The chip marker is shown only in this branch.
      m_texChip.gameObject.SetActive(true);
    }
    else if (data["AwardType"].ToString() == "9")
    {
        m_LabelValue.text =  " X " + data["AwardValue"].ToString();
        // A fixed image path is used here, and the star row is hidden.
        ResourceSystem.LoadAsync("Imgs/powerBattle/stone",
            delegate(UnityEngine.Object asset)
            {
                m_uitexCardTex.mainTexture = asset as Texture;
            }
      );
      m_uitexCardTex.gameObject.SetActive(true);
      m_StarNumManager.gameObject.SetActive(false);
    }
    else if (data["AwardType"].ToString() == "10")
    {
      // The item image is loaded by Common.LoadPropImg straight into the card texture.
      Common.LoadPropImg(data["AwardValue"].ToString(), m_uitexCardTex);
      m_uitexCardTex.gameObject.SetActive(true);
      m_StarNumManager.gameObject.SetActive(false);
      // AwardValue goes through int.Parse, so it must be numeric. For example, value 3 and
      // AwardNum 5 give the "ui_devilTrials_material3" text, then the "ui_devilTrials_award_10"
      // text, then " X 5".
      m_LabelValue.text = LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_material" + int.Parse(data["AwardValue"].ToString())) + " " + LanguageSystem.Instance.IDTable.GetUIString("ui_devilTrials_award_10") + " X " + data["AwardNum"].ToString();
    }
    else if (data["AwardType"].ToString() == "11")
    {
        ResourceSystem.LoadAsync("UIAtlas/devilTrials/shilianzhizheng_60",
        delegate(UnityEngine.Object asset)
        {
            m_uitexCardTex.mainTexture = asset as Texture;
            // Only this branch calls MakePixelPerfect, which sizes the widget to the texture once
            // it has loaded.
            m_uitexCardTex.MakePixelPerfect();
        });
        m_uitexCardTex.gameObject.SetActive(true);
        m_StarNumManager.gameObject.SetActive(false);
        m_LabelValue.text =  " X " + data["AwardValue"].ToString();
    }
  }
}
