/*
 * Builds one row of a season-points reward list and handles claiming it. Init compares the user's
 * points with the row's required points to choose the locked or available visual, and uses the
 * claimed flag to choose between the claimed mark and the claim button. It then spawns one child
 * per award entry into the grid and stores the award data and both point strings. OnReceives
 * depends on those stored values, so Init must run first. On a successful server reply, the parent
 * SeasonAwards list is rebuilt and a popup listing the same award data is opened.
 */
using UnityEngine;
using LitJson;

public class SeasonReawardsItem : MonoBehaviour {
    public GameObject m_pobjSeasonAwardsType;
    public UIGrid m_gridItem;
    public UILabel m_SeasonPoint;
    public UITexture m_Received;
    public UITexture m_btnNoClaim;
    public UISprite m_btnAvailable;
    public UIButton btn_Receive;
    public int Index;
    private string ReceivePoint;
    private string UserPoint;
    /// <summary>
    /// Kept from Init so the success popup can show the same award entries after the request
    /// returns.
    /// </summary>
    JsonData Awarddata;
    public void Init(JsonData data, string point, string userpoint, JsonData recdate, bool isreceives, int index)
    {
        Awarddata = data;
        Index = index;

        // Both strings go through int.Parse, so non-numeric text throws. For example, userpoint
        // "150" against point "200" shows the locked visual, while "200" against "200" counts as
        // reached.
        if (int.Parse(userpoint) < int.Parse(point))
        {
            m_btnNoClaim.gameObject.SetActive(true);
            m_btnAvailable.gameObject.SetActive(false);
        }
        else
        {
            m_btnNoClaim.gameObject.SetActive(false);
            m_btnAvailable.gameObject.SetActive(true);
        }

        // The claimed state is set independently of the points check, so the claim button can be
        // visible on a locked row. OnReceives repeats the points check.
        if (isreceives)
        {
            m_Received.gameObject.SetActive(true);
            btn_Receive.gameObject.SetActive(false);
        }
        else
	    {
            m_Received.gameObject.SetActive(false);
            btn_Receive.gameObject.SetActive(true);
	    }

        for (int i = 0; i < data.Count; ++i)
        {
            GameObject item = Instantiate(m_pobjSeasonAwardsType);
            item.transform.parent = m_gridItem.transform;
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = new Vector3(0f, 0f, 0f);
            item.name = i.ToString();
            m_SeasonPoint.text = "[9ef9ff]" + userpoint.ToString() + "[-]/" + point;
            item.GetComponent<SeasonRewardsType>().Init(data[i]);
        }
        ReceivePoint = point;
        UserPoint = userpoint;
        // Called after every child is parented so the grid lays out all award cells at once.
        m_gridItem.Reposition();
    }

    void OnReceives()
    {
        // If the user is below the requirement, the method returns silently and sends no request.
        if (int.Parse(UserPoint) < int.Parse(ReceivePoint))
            return;
        WWWForm form = new WWWForm();
        form.AddField("ReceivePoint", ReceivePoint);
        GameServer.Instance.Request("seasonmapstage.php?do=ReceivePointAward", form, OnSeasonPointReceives);
	}
     
    private void OnSeasonPointReceives(GameServer.Response ret)
    {
        if (ret.Success)
        {
            // Refreshes the parent list before opening the popup, so the row's state comes from
            // the server again.
            GetComponentInParent<SeasonAwards>().init();

            UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/SeasonReceiveAward", delegate (UIMessageBox box)
            {
                SeasonReceiveAward m_pSeasonReceive = box.GetComponent<SeasonReceiveAward>();
                m_pSeasonReceive.Init(Awarddata);
            });
        }
    }
}
