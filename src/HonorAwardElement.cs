/*
 * Draws one award row: rank-kind label, rank number, award-kind label, amount, and either a
 * card-head texture or a sprite icon. SetHonorAward sets the head, rank, coin amount and award
 * kind in one call from a numeric code. SetRankType, SetAwardType, SetRankNum and SetAwardNum set
 * single parts. Update resizes the large collider every frame to follow the background scale.
 */
using UnityEngine;

public class HonorAwardElement : MonoBehaviour
{
    //大的碰撞器
    public BoxCollider m_bigCollider;
    public Transform m_transBackground;

    //头像显示
    public UISprite m_sprHeaderPic;
    public UITexture m_texHeaderPic;
    //金币数值
    public UILabel m_labelCoin;

    //等级类型
    public enum RankType
    {
        RankAwards,
        WinAward,
        HonorAwards
    }
    /// <summary>
    /// Localized label showing which of the three award lists this row belongs to.
    /// </summary>
    public StringIDLabel m_strLabRankType;
    public UILabel m_labelRankNum;

    //奖励类型
    public enum AwardType
    {
        Card,//卡牌
        Rune,//符文
        Magic,//魔石
        Coins,//金币
        Chip,//碎片
    }
    public StringIDLabel m_strLabAwardType;
    public UILabel m_labelAwardNum;

    public GameObject m_objChip;

    void Awake()
    {
        // The chip marker starts hidden; only type code 5 or AwardType.Chip turn it on.
        m_objChip.SetActive(false);
        //topLeft副本中 界面要显示在上方校队 删除Panel组件 防止被裁减
        UIPanel panel = transform.GetComponent<UIPanel>();
        if (panel != null)
        {
            Destroy(panel);
        }
    }

    /// <summary>
    /// Type codes map to label keys: 1 gives "Award_4", 2 "Award_5", 3 "Award_2", 4
    /// "dungeonAward1", 5 "chip", and any other code "Award_4". Unlike SetAwardType, this does not
    /// switch between sprite and texture. The head texture is assigned whenever the asynchronous
    /// load finishes.
    /// </summary>
    public void SetHonorAward(string id, string sex, int rank, int type, int coin)
    {
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(id, sex), (asset) =>
        {
            m_texHeaderPic.mainTexture = asset as Texture;
        });

        m_labelRankNum.text = rank.ToString();
        m_labelCoin.text = coin.ToString();
        string strAwardType;

        switch (type)
        {
            case 1:
                strAwardType = "Award_4";
                break;
            case 2:
                strAwardType = "Award_5";
                break;
            case 3:
                strAwardType = "Award_2";
                break;
            case 4:
                strAwardType = "dungeonAward1";
                break;
            case 5:
                strAwardType = "chip";
                m_objChip.SetActive(true);
                break;
            default:
                strAwardType = "Award_4";
                break;
        }
        m_strLabAwardType.stringID = strAwardType;
    }

    public void SetTexHead(string id, string sex)
    {
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(id, sex), (asset) =>
        {
            m_texHeaderPic.mainTexture = asset as Texture;
        });
    }

    /// <summary>
    /// Any value outside the three listed falls back to the ranking-award key.
    /// </summary>
    public void SetRankType(RankType type)
    {
        string strRankType;

        switch (type)
        {
            case RankType.RankAwards:
                strRankType = "HD_moshenzhanpaimingjiangli";
                break;
            case RankType.WinAward:
                strRankType = "HD_jibaimoshenjiangli";
                break;
            case RankType.HonorAwards:
                strRankType = "HD_moshengongxunjiangli";
                break;
            default:
                strRankType = "HD_moshenzhanpaimingjiangli";
                break;
        }

        m_strLabRankType.stringID = strRankType;

    }

    public void SetRankNum(string num)
    {
        m_labelRankNum.text = num;
    }

    void Update()
    {
        // The collider matches the background's x scale, is 7 units taller, and keeps its depth;
        // centering at half the width makes it extend right from the row's origin. For example, a
        // 300 by 60 background gives a size of 300 by 67 and a center x of 150.
        m_bigCollider.size = new Vector3(m_transBackground.localScale.x, m_transBackground.localScale.y + 7f, m_bigCollider.size.z);
        m_bigCollider.center = new Vector3(m_transBackground.localScale.x / 2, 0, m_bigCollider.center.z);
    }

    /// <summary>
    /// Card, Rune and Chip show the head texture and hide the sprite, while Magic and Coins show
    /// the sprite with a fixed icon. The default branch, reached only by values outside the enum,
    /// sets "kapai" and leaves visibility unchanged.
    /// </summary>
    public void SetAwardType(AwardType type)
    {
        string strAwardType;

        switch (type)
        {
            case AwardType.Card:
                strAwardType = "Award_4";
                m_sprHeaderPic.gameObject.SetActive(false);
                m_texHeaderPic.gameObject.SetActive(true);
                break;
            case AwardType.Rune:
                strAwardType = "Award_5";
                m_sprHeaderPic.gameObject.SetActive(false);
                m_texHeaderPic.gameObject.SetActive(true);
                break;
            case AwardType.Magic:
                strAwardType = "Award_3";
                m_sprHeaderPic.gameObject.SetActive(true);
                m_sprHeaderPic.spriteName = "icon_piece_1";
                m_texHeaderPic.gameObject.SetActive(false);
                break;
            case AwardType.Coins:
                strAwardType = "dungeonAward1";
                m_sprHeaderPic.gameObject.SetActive(true);
                m_sprHeaderPic.spriteName = "icon_coin_1";
                m_texHeaderPic.gameObject.SetActive(false);
                break;
            case AwardType.Chip:
                strAwardType = "chip";
                m_objChip.SetActive(true);
                m_sprHeaderPic.gameObject.SetActive(false);
                m_texHeaderPic.gameObject.SetActive(true);
                break;
            default:
                strAwardType = "kapai";
                break;
        }

        m_strLabAwardType.stringID = strAwardType;
    }

    public void SetAwardNum(string num)
    {
        m_labelAwardNum.text = num;
    }
}
