using UnityEngine;

/// <summary>
/// Room of a running legion battle on one territory, opened from the territory's popup either to
/// join the fight (members of the two legions) or to watch it.
/// </summary>
public class BattleRoomInterface : UIWindow
{
    public UILabel m_labelMapName;

    private string m_strMapId;

    protected override void OnLoad(UISystem.Navigation op)
    {
    }

    /// <summary>
    /// mapId: the territory's map id. mode: "1" joins the fight, "2" watches it. The room is
    /// entered on the server; if that fails the window closes again.
    /// </summary>
    public void Init(string mapId, string mode)
    {
        m_strMapId = mapId;
        m_labelMapName.text = Singleton<MapDataBase>.Instance.GetMapData(mapId).Name;
        WWWForm form = new WWWForm();
        form.AddField("Id", m_strMapId);
        form.AddField("Type", mode);
        UISystem.Instance.StartLoading(gameObject);
        GameServer.Instance.Request("legionattack.php?do=room", form, res =>
        {
            UISystem.Instance.OnLoadOK(gameObject);
            if (!res.Success)
            {
                UISystem.Instance.Backward(gameObject);
            }
        });
    }

    public void OnClickClose()
    {
        UISystem.Instance.Backward(gameObject);
    }
}
