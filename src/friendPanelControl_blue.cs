/*
 * Shows one cached friend as a row of the friend list and, every frame, resizes its two click
 * colliders to the row background. Init binds the row to a friend id and to the list window's
 * GameObject. ListCycle reuses rows, so Init runs again for each new index. Status switches
 * between the battle and energy sub-views, and the detail button passes the stored window on to
 * FriendDetailInfo.
 */
using UnityEngine;

public class friendPanelControl_blue : MonoBehaviour
{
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


    /// <summary>
    /// List window GameObject handed on to FriendDetailInfo, so a delete there can mark the list
    /// for refresh.
    /// </summary>
    GameObject m_objInterface;


    string m_strFriendId;

    public string GetFriendId()
    {
        return m_strFriendId;
    }

    /// <summary>
    /// Cached Friend record bound by the latest Init.
    /// </summary>
    public Friend Data { get; protected set; }

    public void Init(string id , GameObject obj)
    {

        m_objInterface = obj;
        m_strFriendId = id;

        Data = UserData.Instance.Friends.GetFriend(id);

        UITexture objTexture = m_objHeaderPic.GetComponent<UITexture>();

        ResourceSystem.LoadAsync(Common.GetCardHeadPath(Data.Avatar, Data.Sex), (asset) =>
        {
            objTexture.mainTexture = asset as Texture;
        });

        UILabel winRate = m_objWinRate.GetComponent<UILabel>();
       
       
        winRate.text = Data.WinRate.ToString() + "%";
        

        UILabel rank = m_objRank.GetComponent<UILabel>();

        rank.text = Data.Rank.ToString();
        // A rank of 0 is shown as a dash.
        if (rank.text == "0")
        {
            rank.text = "-";
        }
        UILabel level = m_objLevel.GetComponent<UILabel>();

        level.text = Data.Level.ToString() ?? "";

        UILabel name = m_objName.GetComponent<UILabel>();

        name.text = Data.Name;


        // The energy buttons follow the cached flags. SendEnergy clears EnergySend after a
        // successful send and disables its own button.
        m_btnEnergySurplus.isEnabled = Data.EnergySurplus;

        m_btnEnergySend.isEnabled = Data.EnergySend;
    }

    public void Status(bool battle)
    {
        if (battle)
        {
            m_objEnergy.SetActive(false);
            m_objbattle.SetActive(true);
        }
        else
        {
            m_objbattle.SetActive(false);
            m_objEnergy.SetActive(true);
        }
    }
    
	void Update ()
    {
       // The big collider is 20 units taller than the background, centered at half its width and
       // 10 up. A 400 by 80 background gives size (400, 100) and center (200, 10); the depth
       // values keep their current settings.
       m_objBigCollider.size = new Vector3(m_objUIBackground.transform.localScale.x,
                                                            m_objUIBackground.transform.localScale.y + 20,
                                                            m_objBigCollider.size.z);

        m_objBigCollider.center = new Vector3(m_objUIBackground.transform.localScale.x / 2,
                                                    10,
                                                    m_objBigCollider.center.z);


        // The small collider matches the background exactly and is centered at half its width, so
        // the same background gives size (400, 80) and center x 200.
        m_objSmallCollider.size = new Vector3(m_objUIBackground.transform.localScale.x,
                                                            m_objUIBackground.transform.localScale.y,
                                                            m_objSmallCollider.size.z);

        m_objSmallCollider.center = new Vector3(m_objSmallCollider.size.x / 2,
                                                    m_objSmallCollider.center.y,
                                                    m_objSmallCollider.center.z);
    }

    void OnClickFriend()
    {
        PlayerInfo.ShowOther(m_strFriendId, true);
    }

    void OnClickDetail()
    {
        // The detail window is filled after it loads, using the list window GameObject and this
        // row's friend id.
        UISystem.Instance.CreateWindow("GUI/Society/friend/FriendDetailInfo", (layer) =>
        {
            layer.GetComponent<FriendDetailInfo>().Init(m_objInterface, m_strFriendId);
        });
    }
}
