/*
 * Shows a scrolling agreement dialog. Init empties the grid, fills it with nine AgreementItem
 * pages for the chosen clause and lays them out, then picks which buttons to show by the game
 * name. The accept and decline handlers hide the dialog and report the choice to the parent's
 * LoginMainMessagebox, while close only hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class AgreementMessagebox : MonoBehaviour
{
    public GameObject m_prefabItem;
    public UIGrid m_gridItem;

    public UIDraggablePanel m_drgpanelItems;

    public string clauses;//当前打开的条款类型
    bool hasInit = false;

    public GameObject m_agreementRulsInfoBtn_ok;
    public GameObject m_agreementRulsInfoBtn_cancel;
    public GameObject m_agreementRulsInfoBtn_close;

    // Use this for initialization
    public void Init(string clause)
    {

        clauses = clause;

        var tf = m_gridItem.transform;
        while (tf.transform.childCount > 0)
        {
            var child = tf.transform.GetChild(0);
            // Detaching before Destroy lowers childCount at once; Destroy is deferred to the end
            // of the frame, so without the detach this loop would never end.
            child.parent = null;
            Destroy(child.gameObject);
        }
        int i;
        for (i=0;i<9;i++)
        {
            var temp = NewItem();
            // Children are fetched by index, which relies on the grid having been emptied above;
            // pages are numbered 1 to 9.
            tf.GetChild(i).GetComponent<AgreementItem>().Init(i+1, clause);
        }
        m_gridItem.Reposition();

        hasInit = true;

        // 非部落签证，不显示 同意按钮
        if(GameClient.Instance.m_strGameName == "CARDNEW-ANDROID-CHS-TAPTAP")
        {
            m_agreementRulsInfoBtn_ok.SetActive(true);
            m_agreementRulsInfoBtn_cancel.SetActive(true);
            m_agreementRulsInfoBtn_close.SetActive(false);
        }
        else
        {
            m_agreementRulsInfoBtn_ok.SetActive(false);
            m_agreementRulsInfoBtn_cancel.SetActive(false);
            m_agreementRulsInfoBtn_close.SetActive(true);
        }
    }

    AgreementItem NewItem()
    {
        Transform tf = Instantiate(m_prefabItem, m_gridItem.transform).transform;
        // The name comes from the child count after instantiation, so the first item in an emptied
        // grid is named "001".
        tf.name = m_gridItem.transform.childCount.ToString("000");
        tf.localScale = Vector3.one;
        tf.localPosition = Vector3.zero;
        tf.localRotation = Quaternion.identity;
        return tf.GetComponent<AgreementItem>();
    }


    void OnSure()
    {
        this.gameObject.SetActive(false);
        // Accepting reports true to the parent's agreement check, declining reports false, and
        // OnClose reports nothing.
        this.gameObject.transform.parent.GetComponent<LoginMainMessagebox>().setAgreementCheckList(true);  
    }

    void OnClose()
    {
        this.gameObject.SetActive(false);
    }

    void OnReturn()
    {
        this.gameObject.SetActive(false);
        this.gameObject.transform.parent.GetComponent<LoginMainMessagebox>().setAgreementCheckList(false);
    }

}
