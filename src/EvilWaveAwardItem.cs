/*
 * Fills one award slot from a JSON award entry. Init reads the numeric AwardType field and picks
 * how to draw the award: an icon sprite, a card or rune head, or a texture loaded from resources
 * or downloaded. It then sets the count label and reports the type, count and id to an optional
 * handler. The award type and the card data built during Init are kept in fields, so OnClickRange
 * can later open the matching detail window. The card head object is created by the first
 * card-style award and reused on later Init calls, where it is only shown or hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class EvilWaveAwardItem : MonoBehaviour
{
    public UISprite m_sprHeaderPic;//header sprite mode
    public GameObject m_headform;//header form
    public UILabel m_lblAwardCount;//Award count Tip
    public Transform m_tranCardParent;//Card Use
    public UITexture m_texHeaderPic;   //HeaderPic tex
    public UISprite m_evilWaveIcon;     //Evil Wave Icon
    public UITexture m_NewMember;    //New Member
    /// <summary>
    /// Set by Init and read by OnClickRange to decide which detail window, if any, a click opens.
    /// </summary>
    AwardType awardType;
    string cardId;
    private JsonData m_JsData;    //JsonData
    /// <summary>
    /// Null until a card-style award creates it, so every branch checks it before toggling it.
    /// </summary>
    private CardObject m_cardObj = null; //Card Head
    /// <summary>
    /// Looked up in the Card branch; OnClickRange uses it only when the current type is
    /// AwardType.Card.
    /// </summary>
    private CardData m_cardData;
    /// <summary>
    /// Built in the EvilWave_Card branch and shown by OnClickRange when that is the current type.
    /// </summary>
    private UserCardInfo m_userCard;//user card

    /// <summary>
    /// 初始化界面
    /// </summary>
    /// <param name="data"></param>
    public void Init(JsonData data, IAwardDataHandler awardDataHandler = null)
    {
        // A null entry leaves the slot untouched, and the handler is not called.
        if (data == null) return;
        int awardCount = 0;
        string awardId = "";
        // The type arrives as a number converted through text; a number outside the enum reaches
        // the default branch, and non-numeric text makes int.Parse throw a FormatException.
        awardType = (AwardType)int.Parse(data["AwardType"].ToString());
        m_JsData = data;
        // Each call starts with the header form shown and its sprite unrotated; the card-style
        // branches hide the form again.
        m_headform.SetActive(true);
        m_sprHeaderPic.transform.localEulerAngles = Vector3.zero;
        switch (awardType)
        {
            case AwardType.Coin:
                if (m_cardObj)
                {
                    m_cardObj.gameObject.SetActive(false);
                }
                m_sprHeaderPic.gameObject.SetActive(true);
                m_sprHeaderPic.spriteName = "icon_coin_1";
                // For coins, AwardValue is the amount itself, so the same text feeds the label
                // and, parsed, the reported count; e.g. AwardValue 500 shows "500" and reports
                // count 500 with an empty id.
                m_sprHeaderPic.transform.localScale = new Vector3(70, 70, 0);
                m_lblAwardCount.text = data["AwardValue"].ToString();
                awardCount = int.Parse(data["AwardValue"].ToString());
                break;
            case AwardType.Christal:
                if (m_cardObj)
                {
                    m_cardObj.gameObject.SetActive(false);
                }
                m_sprHeaderPic.gameObject.SetActive(true);
                m_sprHeaderPic.spriteName = "icon_dimond_2";
                m_sprHeaderPic.transform.localScale = new Vector3(70, 70, 0);
                m_lblAwardCount.text = data["AwardValue"].ToString();
                awardCount = int.Parse(data["AwardValue"].ToString());
                break;
            case AwardType.Ticket:
                if (m_cardObj)
                {
                    m_cardObj.gameObject.SetActive(false);
                }
                m_sprHeaderPic.gameObject.SetActive(true);
                // Unlike the coin and crystal branches, this branch leaves the sprite scale as it
                // was.
                m_sprHeaderPic.spriteName = "icon_piece_1";
                m_lblAwardCount.text = data["AwardValue"].ToString();
                awardCount = int.Parse(data["AwardValue"].ToString());
                break;
            // Here AwardValue is a card id, not a count, so the count is fixed at 1 and the id is
            // reported.
            case AwardType.Card:
                //Card
                m_headform.SetActive(false);
                if (m_cardObj)
                {
                    m_cardObj.gameObject.SetActive(true);
                }
                else
                {
                    m_cardObj = CardObject.Create(CardObject.Type.Head, m_tranCardParent);
                }
                m_cardObj.independentPanel = false;
                m_sprHeaderPic.gameObject.SetActive(false);
                // Kept in a field so a later click can open this card's details.
                m_cardData = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
                m_cardObj.Init(m_cardData);
                m_cardObj.showWait = false;
                m_lblAwardCount.text = "1";
                awardCount = 1;
                awardId = data["AwardValue"].ToString();
                break;
            case AwardType.Rune:
                m_headform.SetActive(false);
                if (m_cardObj)
                {
                    m_cardObj.gameObject.SetActive(true);
                }
                RuneObject runeObject = RuneObject.Create(RuneObject.Type.Head, m_tranCardParent);
                runeObject.independentPanel = false;
                m_sprHeaderPic.gameObject.SetActive(false);
                // AwardValue is the rune id; as with cards, the count is fixed at 1.
                RuneData rune = Singleton<RuneDataBase>.Instance.GetRuneForID(data["AwardValue"].ToString());
                runeObject.Init(rune);
                runeObject.showHalo = false;
                m_lblAwardCount.text = "1";
                awardCount = 1;
                awardId = data["AwardValue"].ToString();
                break;
            // Ticket_Card uses AwardValue as the card id and the separate AwardNum field as the
            // count, and passes true as the second Init argument.
            case AwardType.Ticket_Card:
                m_headform.SetActive(false);
                if (m_cardObj)
                {
                    m_cardObj.gameObject.SetActive(true);
                }
                else
                {
                    m_cardObj = CardObject.Create(CardObject.Type.Head, m_tranCardParent);
                }
                m_cardObj.independentPanel = false;
                m_sprHeaderPic.gameObject.SetActive(false);
                CardData ticketData = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
                m_cardObj.Init(ticketData, true);
                m_cardObj.showWait = false;
                m_lblAwardCount.text = data["AwardNum"].ToString();
                awardCount = int.Parse(data["AwardNum"].ToString());
                awardId = data["AwardValue"].ToString();
                break;
            // Skill awards draw into the texture, not the sprite: AwardValue names the image
            // loaded by Common.LoadPropImg, and AwardNum gives the count.
            case AwardType.Skill:
                if (m_cardObj)
                {
                    m_cardObj.gameObject.SetActive(false);
                }
                Common.LoadPropImg(data["AwardValue"].ToString(), m_texHeaderPic);
                m_texHeaderPic.gameObject.SetActive(true);
                m_sprHeaderPic.gameObject.SetActive(false);
                m_lblAwardCount.text = data["AwardNum"].ToString();
                awardCount = int.Parse(data["AwardNum"].ToString());
                awardId = data["AwardValue"].ToString();
                break;
            case AwardType.UltimateCard:
                {
                    // The texture is assigned inside the load callback, while the lines after it
                    // run at once; here AwardValue is the count and no id is reported.
                    ResourceSystem.LoadAsync("UIAtlas/strengthen/shangcheng_qiyuequan", (asset) =>
                    {
                        m_texHeaderPic.mainTexture = asset as Texture;
                    });
                    if (m_cardObj)
                    {
                        m_cardObj.gameObject.SetActive(false);
                    }
                    m_texHeaderPic.gameObject.SetActive(true);
                    m_sprHeaderPic.gameObject.SetActive(false);
                    m_lblAwardCount.text = data["AwardValue"].ToString();
                    awardCount = int.Parse(data["AwardValue"].ToString());
                    break;
                }
            case AwardType.Essence:
                {
                    ResourceSystem.LoadAsync("UIAtlas/strengthen/Hero/longjin_icon", (asset) =>
                    {
                        m_texHeaderPic.mainTexture = asset as Texture;
                    });
                    if (m_cardObj)
                    {
                        m_cardObj.gameObject.SetActive(false);
                    }
                    m_texHeaderPic.gameObject.SetActive(true);
                    m_sprHeaderPic.gameObject.SetActive(false);
                    m_lblAwardCount.text = data["AwardValue"].ToString();
                    awardCount = int.Parse(data["AwardValue"].ToString());
                    break;
                }
            // Shows the separate event icon with the amount from AwardValue; the reported id stays
            // empty.
            case AwardType.EvilWave_Coin:
                m_evilWaveIcon.gameObject.SetActive(true);
                m_evilWaveIcon.spriteName = "jiaoyidaibi_icon";
                m_lblAwardCount.text = data["AwardValue"].ToString();
                awardCount = int.Parse(data["AwardValue"].ToString());
                break;
            case AwardType.EvilWave_Intergal:
                m_evilWaveIcon.gameObject.SetActive(true);
                m_evilWaveIcon.spriteName = "gongxunjifen_icon";
                m_lblAwardCount.text = data["AwardValue"].ToString();
                awardCount = int.Parse(data["AwardValue"].ToString());
                break;
            case AwardType.EvilWave_Adventure:
                m_texHeaderPic.gameObject.SetActive(true);
                // AwardValue is the adventure id, matched against AventureId to get the image id
                // that serves both as the cache key suffix and as the file name.
                string imgId = Singleton<EvilWaveDataCenter>.Instance.AdventureInfos.Find(m => m.AventureId == int.Parse(data["AwardValue"].ToString())).ImgId;
                var imgid = "EvilWave_Adventure_" + imgId;
                awardId = data["AwardValue"].ToString();
                // A texture cached in UserData under the prefixed key is reused; otherwise it is
                // downloaded and cached, so later items with the same image skip the request.
                if (UserData.Instance.m_objTextureData.ContainsKey(imgid))
                {
                    m_texHeaderPic.mainTexture = UserData.Instance.m_objTextureData[imgid];
                }
                else
                {
                    WebRequest.GetUrl("http://cdn.example/game/fullimg/EvilWave/Experience/" + imgId + ".png", delegate (UnityEngine.Networking.UnityWebRequest res)
                    {
                        // On a failed request, the texture is left as it was and nothing is
                        // cached.
                        if (!string.IsNullOrEmpty(res.error)) return;

                        Texture2D t2d = (res.downloadHandler as UnityEngine.Networking.DownloadHandlerTexture).texture;
                        m_texHeaderPic.mainTexture = t2d;
                        UserData.Instance.AddTexture(imgid, t2d);
                    });
                }

                // Adventure awards take their count from AwardNum, not AwardValue.
                awardCount = int.Parse(data["AwardNum"].ToString());
                m_lblAwardCount.text = data["AwardNum"].ToString();
                break;
            case AwardType.EvilWave_Card:
                //Card
                m_headform.SetActive(false);
                if (m_cardObj)
                {
                    m_cardObj.gameObject.SetActive(true);
                }
                else
                {
                    m_cardObj = CardObject.Create(CardObject.Type.Head, m_tranCardParent);
                }
                m_cardObj.independentPanel = false;
                m_sprHeaderPic.gameObject.SetActive(false);
                // Event cards show the new-member marker and hide the count label, although the
                // label text and the reported count are still set to 1.
                m_NewMember.gameObject.SetActive(true);
                m_lblAwardCount.gameObject.SetActive(false);
                // The UserCardInfo is built from the card id in AwardValue with fixed values for
                // the other arguments, so the head and the detail window work from user-card data
                // instead of the base card.
                m_userCard = new UserCardInfo
                    (
                        "0",
                        data["AwardValue"].ToString(),
                        15,
                        true
                    );
                m_cardObj.Init(m_userCard);
                m_cardObj.showWait = false;
                m_lblAwardCount.text = "1";
                awardCount = 1;
                awardId = data["AwardValue"].ToString();
                break;
            // The count stays 0 and the id empty, as first set, but the handler is still called.
            case AwardType.EvilWaveTrendValue:

                break;
            default:
                awardId = "";
                awardCount = 0;
                break;
        }

        // Runs after the switch for every non-null entry, including unknown types, which report
        // count 0 and an empty id.
        awardDataHandler?.HandleAward(awardType, awardCount, awardId);
    }

    /// <summary>
    /// Opens a detail window only for Card and EvilWave_Card, using the data stored by the last
    /// Init; every other type does nothing.
    /// </summary>
    private void OnClickRange()
    {
        switch (awardType)
        {
            case AwardType.Card:
                if (m_cardData != null)
                {
                    CardRuneDetailsWindow.ShowBaseCard(m_cardData);
                }
                break;
            case AwardType.EvilWave_Card:
                if (m_userCard != null)
                    CardRuneDetailsWindow.ShowUserCard(m_userCard);
                break;
            default:
                break;
        }
    }
}
