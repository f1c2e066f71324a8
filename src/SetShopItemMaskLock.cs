/*
 * Overlay covering a run of shop slots. Init reparents the overlay by type (0 under the lock
 * parent, anything else under the unlock parent). It then sizes the backgrounds, lock icon, tip
 * text and collider to MaskCount slots and places the overlay at the start slot. Update then keeps
 * the overlay at the world height of m_followTrans, so Init must run before Update uses it.
 */
using UnityEngine;

public class SetShopItemMaskLock : MonoBehaviour
{
    public Transform MaskBg;
    public Transform TxtBg;
    public Transform Lock;
    public UILabel TextTip;
    private Transform m_followTrans;
    private float PosY;

    public Transform m_lockparent;
    public Transform m_unlockparent;
    public int type = 0;


    public void Init(Transform followTrans, int startPosIndex, int MaskCount, int level = -1)
    {
        if (type == 0)
        {
            this.transform.SetParent(m_lockparent);
        }
        else
        {
            this.transform.SetParent(m_unlockparent);
        }


        m_followTrans = followTrans;
        // Slots are 130 apart from RawX. For example, start index 2 gives -240 + 260 = 20. The
        // overlay is lifted by 3 and placed at z -5.
        this.transform.localPosition = new Vector3(RawX + startPosIndex * 130, this.transform.localPosition.y +3, -5);
        this.transform.localScale = Vector3.one;

        // Each slot is 120 wide with a 10 gap; for example, 3 slots give 360 + 20 = 380. Width / 2
        // centres the lock and the tip.
        float Width = 120 * MaskCount + 10 * (MaskCount - 1);
        MaskBg.localScale = new Vector3(Width, MaskBg.localScale.y, MaskBg.localScale.z);
        TxtBg.localScale = new Vector3(Width, TxtBg.localScale.y, TxtBg.localScale.z);
        Lock.localPosition = new Vector3(Width / 2, Lock.localPosition.y, Lock.localPosition.z);
        TextTip.transform.localPosition = new Vector3(Width / 2, TextTip.transform.localPosition.y, TextTip.transform.localPosition.z);

        // The tip text is replaced only when a level is given; the default -1 keeps the current
        // text.
        if (level > -1)
        {
            TextTip.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_ShopClickLock"), level.ToString());
        }


        // A BoxCollider on this object is required, and it is stretched and centred to the same
        // width.
        var m = gameObject.GetComponent<BoxCollider>();

        m.size = new Vector3(Width, m.size.y, m.size.z);
        m.center = new Vector3(Width / 2, m.center.y, m.center.z);

    }
    private int RawX = -240;
    void Update()
    {
        // Acts only when the followed height changes. It copies that world y, then adds 4 local
        // units on top.
        if (m_followTrans.position.y != PosY)
        {
            PosY = m_followTrans.position.y;
            this.transform.position = new Vector3(this.transform.position.x, PosY, this.transform.position.z);
            this.transform.localPosition += new Vector3(0, 4, 0);
        }
    }
}
