/*
 * One slot of the sign-in board, filled by award type code. Codes 1 to 3 set and show a sprite.
 * Codes 4, 5 and 7 create a card or rune head object from the matching database by v, with 7
 * marking the card as a fragment. Codes 10 and 88 load a prop image. ShowFlag and SetAnimation
 * both reveal the flag, and the latter also enables its TweenScale.
 */
using UnityEngine;

public class UserSignAwardItem : MonoBehaviour
{
    public GameObject m_objFlag;
    public UISprite m_objGoods;
    public GameObject m_objProp;
    public UITexture m_texItem;
    // 动画完成
    private bool m_bAnimation = false;
    private Vector3 m_Vec3FlagScale;
    private float m_fScale = 1.5f;
    public void Init(string type, string v)
    {
        // The method skips only when both values are null; other codes match no branch and set
        // nothing.
        if (type == null && v == null)
            return;

        // 物品类型,1.金币,2钻石,3碎片,4卡牌,5符文
        if (type == "1")
        {
            m_objGoods.spriteName = "icon_coin_1";
            m_objGoods.gameObject.SetActive(true);
           
        }
        else if (type == "2")
        {
            m_objGoods.spriteName = "icon_dimond_2";
            m_objGoods.gameObject.SetActive(true);
           
        }
        else if (type == "3")
        {

            m_objGoods.spriteName = "icon_piece_1";
            m_objGoods.gameObject.SetActive(true);
          
        }
        else if (type == "4")
        {
            CardObject obj = CardObject.Create(CardObject.Type.Head, this.transform);
            obj.transform.parent = this.gameObject.transform;
            // Card and rune heads are scaled to 0.95 and placed at z = -1 within the slot.
            obj.transform.localScale = new Vector3(0.95f, 0.95f, 1f);
            obj.transform.localPosition = new Vector3(0, 0, -1f);
            obj.Init(Singleton<CardDataBase>.Instance.GetCardForID(v), 0);
            obj.showWait = false;
        }
        else if (type == "5")
        {
            RuneObject obj = RuneObject.Create(RuneObject.Type.Head, this.transform);
            obj.transform.parent = this.gameObject.transform;
            obj.transform.localScale = new Vector3(0.95f, 0.95f, 1f);
            obj.transform.localPosition = new Vector3(0, 0, -1f);
            obj.Init(Singleton<RuneDataBase>.Instance.GetRuneForID(v));
        }
        else if(type == "7")
        {
            CardObject obj = CardObject.Create(CardObject.Type.Head, this.transform);
            obj.transform.parent = this.gameObject.transform;
            obj.transform.localScale = new Vector3(0.95f, 0.95f, 1f);
            obj.transform.localPosition = new Vector3(0, 0, -1f);
            obj.Init(Singleton<CardDataBase>.Instance.GetCardForID(v), 0);
            obj.showWait = false;
            obj.isFragment = true;

        }

        else if (type == "10")//color10增加可视化道具显示
        {

            Common.LoadPropImg(v, m_texItem);
            m_objProp.SetActive(true);
        }
        else if (type == "88")
        {
            // Type 88 ignores v and always loads the prop image "00".
            Common.LoadPropImg("00", m_texItem);
            m_objProp.SetActive(true);
        }
    }

    public void ShowFlag()
    {
        m_objFlag.SetActive(true);
    }

    public void SetAnimation()
    {
        m_objFlag.SetActive(true);

        // The flag object must carry a TweenScale, or this call throws.
        m_objFlag.GetComponent<TweenScale>().enabled = true;
    }
}
