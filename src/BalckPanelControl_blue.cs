/*
 * Fills one blocked-player row from the Friend record that the owning BlackListInterface holds for
 * a UID, and keeps the row's two box colliders sized to its background every frame. On an unblock
 * click it removes the UID from the BlackList singleton and asks the owning window to refetch.
 * Init must run before any click, because it stores both the UID and the owning window that the
 * handler uses.
 */
using UnityEngine;
using System;

public class BalckPanelControl_blue : MonoBehaviour
{
    private string m_strBlackId;            //UID of the blocked player

    public GameObject m_objHeaderPic;
    public GameObject m_objWinRate;
    public GameObject m_objRank;
    public GameObject m_objLevel;
    public GameObject m_objName;
    public UIButton m_btnEnergySurplus;
    public UIButton m_btnEnergySend;
    public GameObject m_objUIBackground;
    public BoxCollider m_objBigCollider;
    public BoxCollider m_objSmallCollider;
    public GameObject m_objbattle;
    public GameObject m_objEnergy;

    private BlackListInterface blackListInterface;

    public string GetBlackId { get { return m_strBlackId; } }

    public void Init(string id, GameObject obj)
    {
        m_strBlackId = id;
        blackListInterface = obj.GetComponent<BlackListInterface>();
        // The row's data is looked up by UID in the list the owning window filled from its last
        // server response, so Init depends on that list being current.
        Friend friend = blackListInterface.m_listblacks.Find(x => x.UID == id);

        // head pic
        UITexture objTexture = m_objHeaderPic.GetComponent<UITexture>();
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(friend.Avatar, friend.Sex),
                delegate (UnityEngine.Object asset)
                {
                    objTexture.mainTexture = asset as Texture;
                });

        m_objWinRate.GetComponent<UILabel>().text = friend.WinRate.ToString() + "%";

        // rank, unranked shows "-"
        UILabel rankLabel = m_objRank.GetComponent<UILabel>();
        rankLabel.text = friend.Rank.ToString();
        if (rankLabel.text == "0")
        {
            rankLabel.text = "-";
        }

        m_objLevel.GetComponent<UILabel>().text = friend.Level + "";
        m_objName.GetComponent<UILabel>().text = friend.Name;
    }

    void Update()
    {
        // keep the colliders matching the background size
        m_objBigCollider.size = new Vector3(m_objUIBackground.transform.localScale.x, m_objUIBackground.transform.localScale.y + 20f, m_objBigCollider.size.z);
        m_objBigCollider.center = new Vector3(m_objUIBackground.transform.localScale.x / 2f, 10f, m_objBigCollider.center.z);
        m_objSmallCollider.size = new Vector3(m_objUIBackground.transform.localScale.x, m_objUIBackground.transform.localScale.y, m_objSmallCollider.size.z);
        m_objSmallCollider.center = new Vector3(m_objSmallCollider.size.x / 2f, m_objSmallCollider.center.y, m_objSmallCollider.center.z);
    }

    void OnClickreleaseShielding()
    {
        // The row is not removed here; the refetch through SetRefresh rebuilds the whole list
        // without this UID.
        Singleton<BlackList>.Instance.Remove(m_strBlackId);
        blackListInterface.SetRefresh(true);
    }
}
