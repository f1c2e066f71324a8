/*
 * Shows one card skin entry: SetSkinData fills it from the skin database, SetUserSkin sets the
 * worn and lock marks, and Select lights it and passes itself to ancestors through OnSelectSkin.
 */
using UnityEngine;

public class CardSkinItem : MonoBehaviour {

    public CardSkinObject m_skinObject;
    public GameObject m_light;
    public GameObject m_wear;
    public GameObject m_lock;
    public SkinData m_data;
    public bool m_isOwn;
    public void SetSkinData(string cardid,int skinid)
    {
        // The key is built by string concatenation, so card "101" with skin 2 looks up "1012"; an
        // unknown key leaves the item unchanged.
        SkinData temp = Singleton<SkinDataBase>.Instance.GetSkinForID(cardid + skinid);
        if (temp == null)
            return;
        m_skinObject.SetSkinData(cardid, skinid);
        m_data = temp;
    }

    public void SetUserSkin(bool isOwn, bool isWear)
    {
        m_isOwn = isOwn;
        m_wear.SetActive(isWear);
        m_lock.SetActive(!isOwn);
    }

    public void UnSelect()
    {
        m_light.gameObject.SetActive(false);
    }
    
    public void Select()
    {
        m_light.gameObject.SetActive(true);
        SendMessageUpwards("OnSelectSkin", this);
    }

    public void OnClickSelef()
    {
        Select();
    }
}
