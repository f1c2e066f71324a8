/*
 * One cell of the pray result grid: Init fills rarity, count and a card, rune or prop icon from a
 * JSON record and sets the decompose marker, whose active state is the item's selection. The owner
 * reads point and the marker, calls DecomposeRefresh when the filter changes, and is called back
 * through SelectItem whenever the player toggles the marker. OnClickCard opens a details view
 * chosen by the same type code that Init switched on.
 */
using UnityEngine;
using LitJson;
public class PrayResultItem : MonoBehaviour
{
    public GameObject m_pobjDecompose;
    public GameObject m_pobjCard;
    public UITexture m_texCard;
    public UILabel m_labNum;
    public UITexture m_texChip;
    public StarNumManager m_StarNumManager;
    public GameObject[] m_pobjRarity;//稀有度

    public UITexture mForm_ContSkill;
    public UITexture mForm_Cont;
    public UITexture mForm_Skillnew;
    public GameObject m_pobjSkill;
    public UILabel m_labSkillNew;

    public GameObject m_pobjProp;
    public UITexture m_texProp;
    public UITexture m_texUrBg;
    public UISprite m_sprProp;
    public UILabel decompose;
    public UILabel decomposeNum;
    private string rairtyId;
    private string goodsType;
    /// <summary>
    /// Decompose points this item adds to the owner's total while its marker is on.
    /// </summary>
    public int point;
    private LitJson.JsonData goodData;
    private RuneData m_runeData;
    private CardData m_cardData;
    private PropData m_propdata;
    public delegate void SelectItem(bool isRevise,int id);
    private SelectItem callback;
    /// <summary>
    /// No separate field: selection is the marker's active state, so setting either changes both.
    /// </summary>
    public bool Select
    {
        set
        {
            m_pobjDecompose.SetActive(value);
        }
        get
        {
            return m_pobjDecompose.activeSelf;
        }
    }
    public bool isDefault;
    /// <summary>
    /// 0-based grid position; the callback reports id + 1.
    /// </summary>
    private int id;
    public void Init(JsonData data,bool _isDefault,int _point, int _id, SelectItem _callback)
    {
        callback = _callback;
        goodData = data;
        decomposeNum.text = _point.ToString();
        isDefault = _isDefault;
        point = _point ;
        id = _id;
        if (m_texUrBg != null)
            m_texUrBg.gameObject.SetActive(false);
        // Only true turns the marker on; false leaves it as the prefab had it.
        if (_isDefault)
        {
            m_pobjDecompose.SetActive(true);
        }
        goodsType = data["Type"].ToString();
        rairtyId = data["RairtyId"].ToString();
        string num = data["Num"].ToString();
        // Rarity codes 1 to 4 each turn on one rarity object; code 1 also shows the UR background,
        // which later blocks toggling the marker. Other codes show none.
        if (data["RairtyId"].ToString() == "1")
        {
            if (m_texUrBg != null)
                m_texUrBg.gameObject.SetActive(true);
            m_pobjRarity[0].SetActive(true);
        }
        else if (data["RairtyId"].ToString() == "2")
            m_pobjRarity[1].SetActive(true);
        else if (data["RairtyId"].ToString() == "3")
            m_pobjRarity[2].SetActive(true);
        else if (data["RairtyId"].ToString() == "4")
            m_pobjRarity[3].SetActive(true);
        // A count of "0" hides the count label; cases 4 to 6 later set its text but never show it
        // again.
        if (num == "0")
        {
            m_labNum.gameObject.SetActive(false);
        }
        else
        {
            m_labNum.text = num;
        }
        // Type codes: 1, 3 and 7 load a card head, 2 a rune image, 4 to 6 a prop image with its
        // count. A failed card or rune lookup returns early, leaving the icon and stars hidden.
        switch (goodsType)
        {
            case "1":
                m_pobjProp.SetActive(false);
                m_pobjCard.SetActive(true);
                // Type 1 hides the count even though its text was set above.
                m_labNum.gameObject.SetActive(false);
                CardData cardInfo = Singleton<CardDataBase>.Instance.GetCardForID(data["ProductId"].ToString());
                m_cardData =  cardInfo;
                // Types 1 and 7 show SkillNew unless it is "0"; type 3 only checks that it is not
                // empty.
                if (data.Contains("SkillNew") && data["SkillNew"].ToString() != "0")
                {
                    mForm_Skillnew.gameObject.SetActive(true);
                    m_pobjSkill.SetActive(true);
                    m_labSkillNew.text = data["SkillNew"].ToString();
                }
                if (cardInfo == null)
                {
                    return;
                }
                // The texture is assigned when the async load finishes, so the icon can appear
                // after Init returns.
                ResourceSystem.LoadAsync(Common.GetCardHeadPath(cardInfo.CardId), delegate (Object assets)
                {
                    m_texCard.mainTexture = assets as Texture;
                    m_texCard.gameObject.SetActive(true);
                });
                m_StarNumManager.gameObject.SetActive(true);
                m_StarNumManager.setStarNum(cardInfo.Star);
                break;
            case "2":
                m_pobjProp.SetActive(false);
                m_pobjCard.SetActive(true);
                m_texChip.gameObject.SetActive(false);
                m_labNum.gameObject.SetActive(false);
                RuneData rune = Singleton<RuneDataBase>.Instance.GetRuneForID(data["ProductId"].ToString());
                m_runeData = rune;
                if (rune == null)
                {
                    return;
                }
                ResourceSystem.LoadAsync(Common.GetRuneImgPath(rune.RuneId), delegate (Object asset)
                {
                    m_texCard.mainTexture = asset as Texture;
                    m_texCard.gameObject.SetActive(true);
                });
                m_StarNumManager.gameObject.SetActive(true);
                m_StarNumManager.setStarNum(rune.Star);
                break;
            case "3":
                m_pobjProp.SetActive(false);
                m_pobjCard.SetActive(true);
                m_texChip.gameObject.SetActive(false);
				// Type 3 additionally shows mForm_Cont and, with a non-empty SkillNew,
				// mForm_ContSkill.
				mForm_Cont.gameObject.SetActive(true);
                m_labNum.gameObject.SetActive(false);
                CardData cradHData = Singleton<CardDataBase>.Instance.GetCardForID(data["ProductId"].ToString());
                m_cardData = cradHData;
                if (cradHData == null)
                {
                    return;
                }
                ResourceSystem.LoadAsync(Common.GetCardHeadPath(cradHData.CardId), delegate (Object asset)
                {
                    m_texCard.mainTexture = asset as Texture;
                    m_texCard.gameObject.SetActive(true);
                });
				if (data.Contains("SkillNew") && data["SkillNew"].ToString() != "")
				{
					mForm_ContSkill.gameObject.SetActive(true);
				}
                m_StarNumManager.gameObject.SetActive(true);
                m_StarNumManager.setStarNum(cradHData.Star);
                break;
            case "4":
                m_pobjProp.SetActive(true);
                m_pobjCard.SetActive(false);
                m_labNum.text = data["Num"].ToString();
                Common.LoadPropImg(data["ProductId"].ToString(), m_texProp);
                m_texProp.gameObject.SetActive(true);
                break;

            case "5":
                    m_pobjProp.SetActive(true);
                    m_pobjCard.SetActive(false);
                    m_labNum.text = data["Num"].ToString();
                    Common.LoadPropImg(data["ProductId"].ToString(), m_texProp);
                    m_texProp.gameObject.SetActive(true);
                break;
            case "6":
                    m_pobjProp.SetActive(true);
                    m_pobjCard.SetActive(false);
                    m_labNum.text = data["Num"].ToString();
                    Common.LoadPropImg(data["ProductId"].ToString(), m_texProp);
                    m_texProp.gameObject.SetActive(true);
                break;
            case "7":
                  m_pobjProp.SetActive(false);
                  m_pobjCard.SetActive(true);
                  // Type 7 shows the chip texture and keeps the count text, unlike types 1 to 3.
                  m_texChip.gameObject.SetActive(true);
                  m_labNum.text = data["Num"].ToString();
                  CardData cardTInfo = Singleton<CardDataBase>.Instance.GetCardForID(data["ProductId"].ToString());
                  m_cardData = cardTInfo;
                  if (data.Contains("SkillNew") && data["SkillNew"].ToString() != "0")
                  {
                      mForm_Skillnew.gameObject.SetActive(true);
                      m_pobjSkill.SetActive(true);
                      m_labSkillNew.text = data["SkillNew"].ToString();
                  }
                  if (cardTInfo == null)
                  {
                      return;
                  }
                  ResourceSystem.LoadAsync(Common.GetCardHeadPath(cardTInfo.CardId), delegate (Object assets)
                  {
                      m_texCard.mainTexture = assets as Texture;
                      m_texCard.gameObject.SetActive(true);
                  });
                  m_StarNumManager.gameObject.SetActive(true);
                  m_StarNumManager.setStarNum(cardTInfo.Star);
                break;
        }
    }
    private bool isRairty;
    private bool isType;
    /// <summary>
    /// Marks this item only if its rarity appears among the first five filter entries and its type
    /// among entries from index 5 on. Example: entries 0-4 include "2" and later ones include "4";
    /// an item with rarity 2 and type 4 is marked, one with rarity 2 and type 1 is not.
    /// </summary>
    public void DecomposeRefresh(JsonData data)
    {
        // Reset each call so an earlier match cannot carry over.
        isRairty = false;
        isType = false;
        // A filter whose only entry prints as "null" clears the marker.
        if (data.Count == 1 && data[0].ToString()=="null")
        {
            m_pobjDecompose.SetActive(false);
            return;
        }
        for (int i = 0; i < data.Count; i++)
        {
            if (i < 5)
            {
                if (data[i].ToString() == rairtyId)
                {
                    isRairty = true;
                }
            }
            else
            {
                if (data[i].ToString() == goodsType)
                {
                    isType = true;
                }
            }
        }
        if (isRairty && isType)
        {
            m_pobjDecompose.SetActive(true);
        }
        else
        {
            m_pobjDecompose.SetActive(false);
        }
    }
    private void OnClickCard()
    {
        // Types 1 and 3 build a UserCardInfo from the card id and SkillNew (type 3 also passes
        // Contract); type 2 shows the rune; 4 to 6 look the prop up and show its name and
        // description; 7 shows the base card.
        switch (goodsType)
        {
            case "1":
                // A SkillNew of "0" passes 0 and an empty skill string; any other value passes 15
                // with that value.
                if (goodData["SkillNew"].ToString() == "0")
                {
                    CardRuneDetailsWindow.ShowUserCard(new UserCardInfo("", m_cardData.CardId, 0, false, "", 0, 0, 0, 0, 0, "", 0, 0, null, null, null, null, 0),
                    CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
                }
                else
                {
                    CardRuneDetailsWindow.ShowUserCard(new UserCardInfo("", m_cardData.CardId, 15, false, goodData["SkillNew"].ToString(), 0, 0, 0, 0, 0, "", 0, 0, null, null, null, null, 0),
                    CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
                }
                break;
            case "2":
                CardRuneDetailsWindow.ShowBaseRune(m_runeData, null);
                break;
            case "3":
                string constact = goodData["Contract"].ToString();
                CardRuneDetailsWindow.ShowUserCard(new UserCardInfo("", m_cardData.CardId, 0, false, goodData["SkillNew"].ToString(), 0, 0, 0, 0, 0, constact, 0, 0, null, null, null, null, 0),
                    CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
                break;
            case "4":
                m_propdata = Singleton<PropDataBase>.Instance.GetPropDataForID(goodData["ProductId"].ToString());
                Singleton<EndlessPalaceControl>.Instance.ShowObjInfo(m_propdata.Name, m_propdata.Description);
                break;

            case "5":
                m_propdata = Singleton<PropDataBase>.Instance.GetPropDataForID(goodData["ProductId"].ToString());
                Singleton<EndlessPalaceControl>.Instance.ShowObjInfo(m_propdata.Name, m_propdata.Description);
                break;
            case "6":
                m_propdata = Singleton<PropDataBase>.Instance.GetPropDataForID(goodData["ProductId"].ToString());
                Singleton<EndlessPalaceControl>.Instance.ShowObjInfo(m_propdata.Name, m_propdata.Description);
                break;
            case "7":
                CardRuneDetailsWindow.ShowBaseCard(m_cardData, 0, "", "", 0, 0);
                break;
        }
    }
    private void OnClickIsSelect()
    {
        // Items showing the UR background cannot be toggled.
        if (m_texUrBg&& m_texUrBg.gameObject.activeSelf)
            return;
        Select = !Select;
        m_pobjDecompose.SetActive(Select);
        // The owner gets the new state and a 1-based id, which it turns back into an itemState
        // index with id-1.
        callback(Select,id + 1);
    }
}
