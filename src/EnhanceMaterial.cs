/*
 * Shows one enhancement material slot. Init stores the item id and counts, hides the slot for id
 * "0", and draws either a prop image or a card head fragment. The owned count turns red when it
 * falls short of the need. A click opens prop details or card details, depending on the prop flag
 * set in Init. OnClickChick and SetChickActive toggle or set a confirmation mark.
 */
using UnityEngine;
using LitJson;
using System;

public class EnhanceMaterial : MonoBehaviour
{
    public UITexture m_texItem;    //material
    public UILabel m_labNum;       //材料数量
    public UILabel m_labNeedNum;
    public JsonData item;
    public GameObject bg;
    private CardObject m_chipObj;
    private bool m_isProp;          //item类型


    private CardData m_card;

    private Action<JsonData> m_action;


    public GameObject m_flagBg;
    public UILabel m_dataLab;
    public GameObject m_confirm;
    public GameObject m_confirmBg;


    public string m_propId;
    public string m_needcount;
    /// <summary>
    /// 初始化material，用于每次casting的时候调用
    /// </summary>
    /// <param name="PropId"> </param>
    /// <param name="count"> </param>
    /// <param name="needcount"> </param>
    /// <param name="prop"></param>
    /// <param name="action"></param>
    public void Init(string PropId = "0", string count = "0", string needcount = "0", bool prop = true, Action<JsonData> action = null)
    {
        //第一次强化进入时，没东西，是空的，0个强化材料
        m_propId = PropId;
        m_needcount = needcount;
        bg.gameObject.SetActive(false);
        m_isProp = prop;
        // A null action keeps the one set by an earlier call, so Init cannot clear a stored
        // action.
        if (action != null)
            m_action = action;

        //传入的ID是0，则不显示
        if (PropId == "0")
        {
            // The method returns before touching labels, so a hidden slot keeps its old counts and
            // item.
            this.gameObject.SetActive(false);
            return;
        }

        this.gameObject.SetActive(true);

        //设置UV材质
        if (prop)  //如果是道具
        {
            Common.LoadPropImg(PropId, m_texItem);      //加载图片
            m_texItem.gameObject.SetActive(true);       //设置显示图片

            if (m_chipObj != null)
            {
                m_chipObj.gameObject.SetActive(false);
            }
        }
        else
        {

            m_card = CardDataBase.Instance.GetCardForID(PropId);    //用cardId得到卡牌数据
            // The head object is created once per slot and reused. Later card calls show it again,
            // and it is hidden when the slot switches to a prop.
            if (m_chipObj == null)
            {
                m_chipObj = CardObject.Create(CardObject.Type.Head, this.gameObject.transform);     //没有强化片就创建个强化片
                m_chipObj.independentPanel = false;     //设置碎片panel不是每时独有的，
            }
            else
            {
                m_chipObj.gameObject.SetActive(true);   //如果已经有了就显示
            }

            m_chipObj.Init(m_card, 0);
            m_chipObj.isFragment = true;

            m_texItem.gameObject.SetActive(false);  //如果是卡片就不显示道具图标，而是显示卡图
        }

        m_labNum.text = count;     //个数
        m_labNeedNum.text = "/" + needcount;   //所需道具个数
        // Both counts are parsed as integers, so they must be numeric strings: "3" against a need
        // of "5" shows red, while "5" against "5" shows green.
        if (int.Parse(needcount) > int.Parse(count))
        {
            m_labNum.color = Color.red;
        }
        else
        {
            m_labNum.color = Color.green;
        }

        //查询道具数据
        item = Singleton<PropDataBase>.Instance.GetPropForID(PropId);

        // A need of "0" shows the bg object; every call first hides it.
        if (needcount == "0")
        {
            bg.gameObject.SetActive(true);
        }
    }

    void OnClickItem()
    {
        // With a stored action, the details box also receives it. Card slots open the base card
        // details for m_card instead.
        if (m_isProp == true)
        {
            if (m_action == null)
            {
                //点击图标将弹出道具示意图
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropDetailBoxPrefab", delegate (UIMessageBox box)
                {
                    box.GetComponent<PropDetailBox>().init(item);
                });
            }
            else
            {
                //点击图标将弹出道具示意图
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropDetailBoxPrefab", delegate (UIMessageBox box)
                {
                    box.GetComponent<PropDetailBox>().init(item, m_action, "", "");
                });
            }
        }
        else
        {
            CardRuneDetailsWindow.ShowBaseCard(m_card.CardId);
        }
    }

    public void OnClickChick()
    {
        // Each call flips both the mark and its background, so they stay in step as long as they
        // started in the same state.
        m_confirm.SetActive(!m_confirm.activeSelf);
        m_confirmBg.SetActive(!m_confirmBg.activeSelf);
    }

    public void SetChickActive(bool state)
    {
        m_confirm.SetActive(state);
        m_confirmBg.SetActive(state);
    }

}
