/*
 * One entry in the update record list. Init shows the Title and keeps the Content. A click passes
 * both to the UpdateRecordInterface on the object given to Init, and nothing happens if no object
 * was given.
 */
using UnityEngine;
using LitJson;
using Spine.Unity;
using Spine;

public class Record : MonoBehaviour
{
    public UILabel m_objRecordName;
    private string m_strContent;
    GameObject m_objInterface;
    public void Init(JsonData data, GameObject obj)
    {
        m_objInterface = obj;
        m_objRecordName.text = data["Title"].ToString();
        m_strContent = data["Content"].ToString();
    }

    void OnClickRecord()
    {
        if (m_objInterface == null)
            return;
        m_objInterface.GetComponent<UpdateRecordInterface>().ShowContent(m_strContent, m_objRecordName.text);
    }
}
