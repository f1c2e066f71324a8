/*
 * Shows a grid of icon slots, each a pair of sprites: the m_sprPossess sprite is shown when the
 * slot is chosen and the m_sprNothing sprite when it is not. Init lights slots from a JSON object
 * that maps rarity ids to lists of kind ids. The select-all and per-entry handlers let the player
 * change the choice. The confirm handler then reads the sprites back into a list, checks it
 * through PrayData, and either shows a tip or hands the list to the callback stored by Init.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class DecomposeSetting : UIMessageBox
{
    /// <summary>
    /// Receives the list built by the confirm handler: one entry per slot, a number for a chosen
    /// slot and the string "null" for an unchosen one.
    /// </summary>
    public delegate void SelectType(JsonData data);

    [SerializeField] public UISprite[] m_sprPossess;                //有品质的图标
    [SerializeField] public UISprite[] m_sprNothing;                //什么都没有的图标
    [SerializeField] public GameObject[] m_pobjItems;
    [SerializeField] public GameObject m_pobjCheck;     //是否全选的状态
    /// <summary>
    /// The same instance is handed to the callback and is cleared at the start of the next confirm
    /// press.
    /// </summary>
    JsonData SelectData = new JsonData();               //选择的数据
    SelectType callback;

    public bool Checked
    {
        get
        {
            return m_pobjCheck.activeSelf;
        }
        set
        {
            m_pobjCheck.SetActive(value);
        }
    }

    public void Init(JsonData data, SelectType _callback)
    {
        // A null _callback keeps whatever callback an earlier Init stored, so one Init call must
        // have supplied a callback before the confirm button is used.
        if(_callback != null)
        {
            callback = _callback;
        }
        m_pobjCheck.SetActive(false);
        // Null data closes the box through Cancel. Empty data returns with the mark cleared and
        // the icons as they were. Init only switches icons on, never off.
        if (data == null)
        {
            Cancel();
            return;
        }
        if (data.Count == 0)
        {
            return;
        }

        JsonData jdata = data;
        List<DictionaryEntry> dke = new List<DictionaryEntry>();
        // The cast treats data as a JSON object keyed by rarity id; each key and value pair is
        // copied into a list and then applied in order.
        foreach (DictionaryEntry entry in (IDictionary)jdata)
        {
            dke.Add(entry);
        }
        for (int i = 0; i < dke.Count; i++)
        {
            DictionaryEntry entry = dke[i];
            DefaultGoods(entry.Key.ToString(), entry);
        }
    }

    /// <summary>
    /// Rarity ids "1" to "5" light slots 0 to 4, and each kind id "1" to "6" in the entry's list
    /// lights slots 5 to 10; unknown ids are skipped. For example, the pair "2": ["1", "3"] lights
    /// slots 1, 5 and 7.
    /// </summary>
    void DefaultGoods(string rairtyId, DictionaryEntry type)
    {
        JsonData value = type.Value as JsonData;
        switch (rairtyId)
        {
            case "1":
                m_sprPossess[0].gameObject.SetActive(true);
                m_sprNothing[0].gameObject.SetActive(false);
                break;
            case "2":
                m_sprPossess[1].gameObject.SetActive(true);
                m_sprNothing[1].gameObject.SetActive(false);
                break;
            case "3":
                m_sprPossess[2].gameObject.SetActive(true);
                m_sprNothing[2].gameObject.SetActive(false);
                break;
            case "4":
                m_sprPossess[3].gameObject.SetActive(true);
                m_sprNothing[3].gameObject.SetActive(false);
                break;
            case "5":
                m_sprPossess[4].gameObject.SetActive(true);
                m_sprNothing[4].gameObject.SetActive(false);
                break;
            default:
                break;
        }

        for (int i = 0; i < value.Count; i++)
        {
            // ToString lets a JSON number and a JSON string with the same digits match the same
            // case.
            switch (value[i].ToString())
            {
                case "1":
                    m_sprPossess[5].gameObject.SetActive(true);
                    m_sprNothing[5].gameObject.SetActive(false);
                    break;
                case "2":
                    m_sprPossess[6].gameObject.SetActive(true);
                    m_sprNothing[6].gameObject.SetActive(false);
                    break;
                case "3":
                    m_sprPossess[7].gameObject.SetActive(true);
                    m_sprNothing[7].gameObject.SetActive(false);
                    break;
                case "4":
                    m_sprPossess[8].gameObject.SetActive(true);
                    m_sprNothing[8].gameObject.SetActive(false);
                    break;
                case "5":
                    m_sprPossess[9].gameObject.SetActive(true);
                    m_sprNothing[9].gameObject.SetActive(false);
                    break;
                case "6":
                    m_sprPossess[10].gameObject.SetActive(true);
                    m_sprNothing[10].gameObject.SetActive(false);
                    break;
                default:
                    break;
            }
        }
    }

    ///全选按钮点击事件
    public void OnClickSelAll()
    {
        // Flips the mark, then forces every slot to match it: all chosen when marked, all cleared
        // when not, which drops any single-slot choices.
        Checked = !Checked;
        m_pobjCheck.SetActive(Checked);

        for (int i = 0; i < m_sprPossess.Length; i++)
        {
            m_sprPossess[i].gameObject.SetActive(Checked);
            m_sprNothing[i].gameObject.SetActive(!Checked);
        }
        
    }

    ///关闭按钮点击事件
    public void OnClickClose()
    {
        Confirm();
    }       //关闭按钮点击事件

    ///详情条目点击事件
    public void OnClickSelect()
    {
        // Acts on the object under the current NGUI touch. It flips that object's "select" child
        // and sets its "di" child to the old state, so the two always end opposite.
        bool show = UICamera.currentTouch.current.transform.Find("select").gameObject.activeSelf;
        UICamera.currentTouch.current.transform.Find("select").gameObject.SetActive(!show);
        UICamera.currentTouch.current.transform.Find("di").gameObject.SetActive(show);
    }        

    //兑换按钮点击事件
    void OnClickApple()
    {
        SelectData.Clear();
        // Slot i yields i + 1 for slots 0 to 4 and i - 4 from slot 5 on, so rarity and kind values
        // overlap and are told apart only by position. With eleven slots all on, the list is 1, 2,
        // 3, 4, 5, 1, 2, 3, 4, 5, 6.
        for (int i = 0; i < m_sprPossess.Length; i++)
        {
            if (m_sprPossess[i].gameObject.activeSelf)
            {
                if (i < 5)
                {
                    SelectData.Add(i + 1);
                }
                else
                {
                    SelectData.Add(i - 4);
                }
            }
            else
            {
                SelectData.Add("null");
            }
        }

        bool selectNone = Singleton<PrayData>.Instance.IsSelectNone(SelectData);                //没有选择的品质
        bool selectRaritySatisfy = Singleton<PrayData>.Instance.IsSelectRaritySatisfy(SelectData);  //未选择的品质没有大于等于一个被全部选择的品质对应的种类
        bool selectTypeSatisfy = Singleton<PrayData>.Instance.IsSelectTypeSatisfy(SelectData);              //种类条件是否满足
        Debug.LogWarning("selectRaritySatisfy" + selectRaritySatisfy.ToString() + "    selectRaritySatisfy" + selectTypeSatisfy.ToString());
        // A list with nothing chosen goes straight to the callback. Otherwise a true result from
        // either PrayData check shows the failure tip and returns with the box still open.
        if (!selectNone)
        {
            if (selectRaritySatisfy || selectTypeSatisfy)
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", UILayer.ZOrder.Layer_Dialogue, (layer) =>
                {
                    layer.GetComponent<AlphaBox>().Init("Pray_DecomposeSetting_FailTips", "dialog_sclose");
                });
                return;
            }
            else
            {
                callback(SelectData);
            }
        }
        else
        {
            callback(SelectData);
        }
        Cancel();
    }
}
