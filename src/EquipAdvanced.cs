/*
 * Shows a before/after view of an advanced equipment item. Init passes the same equipment to two
 * EquipChange panels, with 1 and 0 as their second argument, and moves the new-get texture
 * depending on whether the item carries a new skill.
 */
using UnityEngine;

//强化更换
public class EquipAdvanced : UIMessageBox
{
    public EquipChange m_pobj_Equip_1;
    public EquipChange m_pobj_Equip_2;

    public UITexture m_Tex_NewGet;
    private UserEquipInfo equip;

    protected override void OnLoad(UISystem.Navigation op)
    {
    }

    public void Init(UserEquipInfo data)
    {
        equip = data;
        m_pobj_Equip_1.InitDetail(data, 1);
        m_pobj_Equip_2.InitDetail(data, 0);

        // A SkillNew other than "0" places the texture at y -132, otherwise at -97; x and z keep
        // their current values.
        if (data.SkillNew != "0")
        {
            m_Tex_NewGet.gameObject.transform.localPosition = new Vector3(m_Tex_NewGet.gameObject.transform.localPosition.x, -132, m_Tex_NewGet.gameObject.transform.localPosition.z);
        }
        else
        {
            m_Tex_NewGet.gameObject.transform.localPosition = new Vector3(m_Tex_NewGet.gameObject.transform.localPosition.x, -97, m_Tex_NewGet.gameObject.transform.localPosition.z);
        }

    }

    //关闭面板
    private void OnClickClose()
    {
        UISystem.Instance.DestroyMessageBox(gameObject);
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
