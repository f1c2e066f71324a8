/*
 * Shows a sign-up dialog for one map, listing the registered legion names as a grid of labels
 * along with the start time and map name. Confirming loads the funding dialog under the same
 * parent and passes it the map id and the time text. Confirming and cancelling both destroy this
 * dialog.
 */
using static UISystem;
using UnityEngine;

/// <summary>
/// 报名合战界面
/// </summary>
public class SignUpBattleInterface : MonoBehaviour
{
    public UILabel m_label_time;
    public GameObject m_objLabelLegionNamePrefab;
    public UILabel m_labelMapName;
    public UIGrid m_objGrid;
    string m_strMapId;
    string m_strStartT;

    /// <summary>
    /// data must be an array whose items have LegionName; each gets its own label instance, given
    /// unit scale and zero position before Reposition lays the grid out.
    /// </summary>
    public void Init(LitJson.JsonData data,string t,string mapName,string id)
    {
        m_strMapId = id;
        for (int i = 0; i < data.Count; i++)
        {
            GameObject obj = Instantiate(m_objLabelLegionNamePrefab);
            obj.transform.parent = m_objGrid.transform;
            obj.transform.localScale = new Vector3(1, 1, 1);
            obj.transform.localPosition = new Vector3(0, 0, 0);
            obj.GetComponentInChildren<UILabel>().text = data[i]["LegionName"].ToString();
        }
        m_objGrid.Reposition();
        m_label_time.text = t;
        m_labelMapName.text = mapName;
        // Needs a child named "list" carrying a UIDraggablePanel.
        transform.Find("list").GetComponent<UIDraggablePanel>().repositionClipping = true;

    }
    void OnClickCancel()
    {
        Destroy(gameObject);
    }
    /// <summary>
    /// The bid window is parented to this window's parent, so it survives this window being
    /// destroyed right away. The load callback keeps only the parent, m_strMapId and the label text.
    /// </summary>
    void OnClickSure()
    {
        Transform parent = transform.parent;
        string mapId = m_strMapId;
        string timeText = m_label_time.text;
        ResourceSystem.LoadAsync("GUI/Arena/LegionsBattle/SignUp_MoneyInterface", (Object prefab) =>
         {
             GameObject obj = Instantiate(prefab) as GameObject;
             obj.transform.parent = parent;
             obj.transform.localScale = Vector3.one;
             obj.transform.localPosition = new Vector3(0,0,-20);

             obj.GetComponent<SignUpMoneyInterface>().Init(mapId,timeText);
         });
        // This dialog is destroyed as soon as the load starts, not when it finishes.
        OnClickCancel();
    }
};
