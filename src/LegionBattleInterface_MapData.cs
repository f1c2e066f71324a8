/*
 * Drives one map tile on the legion battle screen, from map JSON and the player's own legion JSON.
 * Init stores both objects, sets the map name and rebuilds a framed backdrop under the legion
 * name. It then shows the legion's emblem or a battle sprite, depending on the map's Status.
 * SetOpenFlag and SetRecordActive switch the tile into a closed state or a record state. Leaving
 * the record state re-runs Init with the stored data, so Init must have run first. OnClickArea
 * branches on Status: sign-up checks and a server request, a message box, or the join/watch popup.
 * OnAckClickArea handles the server reply.
 */
using UnityEngine;
using LitJson;

public class LegionBattleInterface_MapData : MonoBehaviour
{
    public UITexture m_spriteEmblem;
    public UILabel m_labelLegionname;
    public UILabel m_labelMapName;
    public UISprite m_spriteFrame;

    public LegionsBattle m_scriptInterface;
    public UISprite  m_uiSpriteBattle;
    public GameObject m_btnRecord;

    string m_strMapId;
    string m_strMapName;
    JsonData m_JsData;
    JsonData m_JsMy;
    bool m_bRecord = false;
    bool m_bOpen = true;
    /// <summary>
    /// Created by each Init call and destroyed on the next one, so a tile holds one backdrop at a
    /// time.
    /// </summary>
    GameObject blue_frame;

    public bool GetOpenFlag()
    {
        return m_bOpen;
    }

    public void SetOpenFlag(bool flag)
    {
        m_bOpen = flag;

        // Closing hides the map name and the record button but leaves the emblem widgets as they
        // are.
        if (!m_bOpen)
        {
            m_bRecord = false;
            m_labelMapName.gameObject.SetActive(false);
            m_btnRecord.SetActive(false);
        }
    }

    public void SetRecordActive(bool flag)
    {
        // The record state can't be entered or left while the tile is closed.
        if (!m_bOpen)
        {
            return;
        }

        m_bRecord = flag;
        if (flag)
        {
            // The record state hides the emblem group and the battle sprite, leaving only the
            // record button.
            m_spriteFrame.transform.parent.gameObject.SetActive(false);
            m_uiSpriteBattle.gameObject.SetActive(false);
            m_btnRecord.SetActive(true);
        }
        else
        {
            m_btnRecord.SetActive(false);
            // Init rebuilds the normal display from the stored data, so this needs an earlier Init
            // call.
            Init(m_JsData, m_JsMy);
        }
    }

    public void Init(JsonData data, JsonData my)
    {
        m_strMapId = data["Id"].ToString();
        m_JsMy = my;
        m_JsData = data;

        m_strMapName = Singleton<MapDataBase>.Instance.GetMapData(m_strMapId).Name;
        m_labelMapName.text = m_strMapName;
        // Init reopens the tile, so a call to SetOpenFlag(false) only holds if it comes after
        // Init.
        m_bOpen = true;
        m_labelMapName.gameObject.SetActive(true);
        m_btnRecord.SetActive(false);


        //boder
        if (blue_frame != null)
        {
            // Unity destroys the object at the end of the frame, but the field is replaced at
            // once, so the old backdrop is never touched again.
            Destroy(blue_frame);
        }
        blue_frame = new GameObject();
        blue_frame.transform.parent = transform.Find("text");
        // The offset and scale are local to the "text" child, not to the tile.
        var pos = new Vector3(0,-116,0.01f);
        var scale = new Vector3(165,108,1);
        blue_frame.transform.localScale = scale;
        blue_frame.transform.localPosition = pos;
        UISprite sprite = blue_frame.AddComponent<UISprite>();

        // Colour parts are fractions of 1, so 233/255 ≈ 0.91 and 128/255 ≈ 0.50.
        Color color = new Color(1.0f, 233 / (float)255, 128 / (float)255, 1.0f);
        m_labelLegionname.color = color;
        sprite.atlas = Resources.Load("UIAtlas/common/ui_common",typeof(UIAtlas)) as UIAtlas;
        sprite.spriteName = "juntuandi";
        sprite.type = UISprite.Type.Sliced;
        sprite.pivot = UIWidget.Pivot.Bottom;
        sprite.color = new Color(1,1,1,230.0f/255.0f);
        // The anchor ties the backdrop's bottom side to the legion name label, so it follows that
        // label.
        UIAnchor anchor = sprite.gameObject.AddComponent<UIAnchor>();
        anchor.side = UIAnchor.Side.Bottom;
        anchor.widgetContainer = m_labelLegionname;

        // The backdrop stays hidden unless the legion block below shows it.
        blue_frame.SetActive(false);
        // legion info
        if (data["LegionId"].ToString() != "0" && data["LegionName"].ToString() != "")
        {
            m_labelLegionname.text = data["LegionName"].ToString();
            m_spriteEmblem.mainTexture = Resources.Load("Imgs/legion/badge"+data["Emblem"].ToString(),typeof(Texture)) as Texture;
            m_spriteFrame.spriteName = "legion_frame0"+data["EmblemLevel"].ToString();

            m_spriteFrame.transform.parent.gameObject.SetActive(true);
            m_labelLegionname.gameObject.SetActive(true);
            m_uiSpriteBattle.gameObject.SetActive(false);
            blue_frame.SetActive(true);
        }

        // These status checks run after the legion block, so Status "3" or "4" hides the legion
        // display even when a legion is set.
        if (data["Status"].ToString() == "4")
        {
            m_uiSpriteBattle.gameObject.SetActive(true);
            m_spriteFrame.transform.parent.gameObject.SetActive(false);
            m_labelLegionname.gameObject.SetActive(false);
            blue_frame.SetActive(false);
        }
        if(data["Status"].ToString() == "3")
        {
            m_uiSpriteBattle.gameObject.SetActive(true);
            m_spriteFrame.transform.parent.gameObject.SetActive(false);
            m_labelLegionname.gameObject.SetActive(false);
            blue_frame.SetActive(false);
        }


    }

    public void OnClickArea()
    {
        // A closed tile only shows a message and does nothing else.
        if (!m_bOpen)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("corpsMapInfo3", "dialog_sclose");
            });
            return;
        }

        // bm
        if (m_JsData["Status"].ToString() == "1")   // to bm
        {
            // The checks run in order: no legion, legion already occupying a map, already signed
            // up, then a Duty other than "1" or "2". Only a player who passes every check reaches
            // the request.
            if (m_JsMy["LegionId"].ToString() == "0")   //無團
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox layer)
                {
                    layer.GetComponent<AlphaBox>().Init("corpsMapInfo5", "dialog_sclose");
                });
                return;
            }
            else if (m_scriptInterface.IsOccupited(m_JsMy["LegionId"].ToString())) // is occupidy area
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox layer)
                {
                    layer.GetComponent<AlphaBox>().Init("corpsMapInfo8", "dialog_sclose");
                });
                return;
            }
            else if ((bool)(m_JsMy["IsBaoming"]))   // is signup
            {
                // The map name is looked up before the box opens, and the array is captured by the
                // callback that formats the message.
                string[] values = new string[1] {m_scriptInterface.FindMapName(m_JsMy["MapId"].ToString())};
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox layer)
                {
                    AlphaBox box = layer.GetComponent<AlphaBox>();
                    box.Init("corpsMapInfo6", "dialog_sclose");
                    box.setFormatInfo(values);
                });
                return;
            }
            else if (m_JsMy["Duty"].ToString() != "1" && m_JsMy["Duty"].ToString() != "2")
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox layer)
                {
                    layer.GetComponent<AlphaBox>().Init("corpsMapInfo7", "dialog_sclose");
                });
                return ;
            }
            WWWForm form = new WWWForm();
            form.AddField("Id",m_strMapId);
            GameServer.Instance.Request("legionattack.php?do=bmlist", form, this.OnAckClickArea);
            // The loading state started here ends in OnAckClickArea, which calls OnLoadOK before
            // checking anything.
            UISystem.Instance.StartLoading(null);
        }

        // hash info
        else if (m_JsData["Status"].ToString() == "2")    // battle hash info
        {
            // The order is time, attacker name, attacker coins, defender name, defender coins; the
            // message's format slots follow this order.
            string[] values = new string[5]
            {   m_JsData["Time"].ToString()
                , m_JsData["AttackLegion"]["Name"].ToString() , m_JsData["AttackLegion"]["Coins"].ToString()
                , m_JsData["DefendLegion"]["Name"].ToString() , m_JsData["DefendLegion"]["Coins"].ToString() };
            
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox layer)
            {
                AlphaBox box = layer.GetComponent<AlphaBox>();
                box.Init("corpsMapInfo4", "dialog_sclose");
                box.setFormatInfo(values);
            });

        }

        // 搶戰士
        else if (m_JsData["Status"].ToString() == "3")
        {
            ResourceSystem.LoadAsync("GUI/Arena/LegionsBattle/JoinOrWatchInterface", delegate(Object prefab) {
                GameObject obj = Instantiate(prefab) as GameObject;
                // The popup is parented to the whole battle interface, not to this tile. A z of
                // -20 places it in front of the tiles.
                obj.transform.parent = m_scriptInterface.gameObject.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = new Vector3( 0 , 0 , -20 );
                obj.GetComponent<JoinOrWatchInterface>().Init(m_JsData,m_JsMy);
            });
        }

        // can't babtle
        else if (m_JsData["Status"].ToString() == "4")    // not to battle
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("corpsMapInfo2", "dialog_sclose");
            });
        }

        else if (m_JsData["Status"].ToString() == "5")    // not to battle
        {
            // Statuses "5" and "6" show the same message. Any Status not handled here does nothing
            // on click.
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("corpsMapInfo1", "dialog_sclose");
            });
        }

        else if (m_JsData["Status"].ToString() == "6")    // not to battle
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate(UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("corpsMapInfo1", "dialog_sclose");
            });
        }
    }

    void OnAckClickArea(GameServer.Response res)
    {
        // Loading ends first, so a network error or a failed reply still clears the loading state.
        UISystem.Instance.OnLoadOK(null);

        if (res.NetError)
        {
            return ;
        }

        if (!res.Success)
        {
            return ;
        }

        // Status is read from m_JsData again when the reply arrives. If Init has replaced the data
        // since the request, the sign-up window may not open.
        if (m_JsData["Status"].ToString() == "1")
        {
            ResourceSystem.LoadAsync("GUI/Arena/LegionsBattle/SignUpBattleInterface", delegate(Object prefab) {
                GameObject obj = Instantiate(prefab) as GameObject;
                obj.transform.parent = m_scriptInterface.gameObject.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = new Vector3( 0 , 0 , -20 );
                obj.GetComponent<SignUpBattleInterface>().Init(res.Data,m_JsData["Time"].ToString(),m_strMapName,m_strMapId);
            });
        }
    }

    void OnClickRecord()
    {
        UISystem.Instance.CreateWindow("GUI/Arena/LegionsBattle/LegionBattleRecords", delegate(UIWindow layer) {
            layer.GetComponent<legionRecordInterface>().Init(m_strMapId);     
        });
    }

}
