/*
 * Shows the prayer PT exchange window: Init writes the validity time, records the prayer type and
 * the player's PT count, and asks the server for that type's store list. OnPtStore builds one
 * PtPropItem row per returned entry and hands each the server's LeftTime plus the stored PT count
 * and type. Two tab buttons swap between a note page and the exchange list. Create only loads the
 * window, so Init has to be called on the result before the rows can be built.
 */
using System.Threading.Tasks;
using UnityEngine;
using LitJson;


public class PtExchangeBox : UIWindow
{
    public GameObject[] m_pobjBtnTab;
    public GameObject[] m_pobjContent;
    public GameObject m_pobjPtItem;
    public UILabel m_labTime;
    public UIGrid m_grid;
    private int ptNum;
    private int praytype;


    protected override void OnLoad(UISystem.Navigation op)
    {
        op.transparent = true;
        op.startTransferEffect = false;
    }

    /// <summary>
    /// ptNum and praytype are set before the request goes out, because OnPtStore reads both when
    /// the reply arrives.
    /// </summary>
    public void Init(int _type, int ptnum, string time)
    {
        m_labTime.text = LanguageSystem.Instance.IDTable.GetUIString("Pray_PTExchange_EffictiveTime") + time;
        praytype = _type;
        ptNum = ptnum;
        WWWForm form = new WWWForm();
        form.AddField("Type", _type);
        GameServer.Instance.Request("Inori.php?do=GetPTStores", form, OnPtStore);
    }

    private void OnPtStore(GameServer.Response res)
    {
        // A failed request closes the whole window instead of leaving it with an empty list.
        if (res.Success == false)
        {
            UISystem.Instance.Backward(gameObject);
            return;
        }
        for (int i = 0; i < res.Data.Count; i++)
        {
            var obj = GameObject.Instantiate(m_pobjPtItem);
            obj.transform.parent = m_grid.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3(0f, 0f, 0f);
            obj.name = i.ToString();
            // Every row gets the same LeftTime, read from the response body and not from the row's
            // own entry.
            obj.GetComponent<PtPropItem>().Init(res.Data[i], res.Body["LeftTime"].ToString(),ptNum,praytype);
        }
        m_grid.Reposition();
    }

    /// <summary>
    /// Index 1 of both arrays is the exchange tab and its content, and index 0 is the note tab, so
    /// each array needs at least two entries.
    /// </summary>
    void OnClickPtExchange()
    {
        m_pobjBtnTab[0].SetActive(false);
        m_pobjContent[0].SetActive(false);
        m_pobjBtnTab[1].SetActive(true);
        m_pobjContent[1].SetActive(true);
    }
    void OnClickNote()
    {
        m_pobjBtnTab[0].SetActive(true);
        m_pobjContent[0].SetActive(true);
        m_pobjBtnTab[1].SetActive(false);
        m_pobjContent[1].SetActive(false);
    }


    void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject);
    }

    /// <summary>
    /// The "as" cast gives null if the loaded window has no PtExchangeBox.
    /// </summary>
    public static async Task<PtExchangeBox> Create()
    {
        return await UISystem.Instance.CreateWindow("GUI/Pray/PtExchange") as PtExchangeBox;
    }
}
