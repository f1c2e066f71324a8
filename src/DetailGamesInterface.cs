/*
 * Window for tournament game details. Init stores the viewer's uid, the day and the data. For the
 * logged-in player only, it shows a status label and switches the button sprite, which
 * OnClickGames uses as its gate to open the friends' games list.
 */
using System;
using UnityEngine;
using LitJson;
 
public class DetailGamesInterface : UIWindow
{
    public StringIDLabel m_strLabelStatus;
    public UISprite m_uiSpriteButtonDetail;

    string m_strUid;
    JsonData m_JsData;
    string m_strDay;

    protected override void OnLoad(UISystem.Navigation op)
    {
    }

    public void Init(string uid,string day, JsonData data)
    {
        m_strUid=uid;
        m_JsData = data;
        m_strDay = day;
        // For another player's uid the label stays hidden and the sprite unchanged, so the games
        // button then does nothing.
        if (uid == UserData.Instance.Info.UID)
        {
            // If entry 0 lacks "me", the not-joined text shows. On day "2", if entry 1 lacks "me",
            // the out text shows.
            if (!m_JsData[0].Contains("me"))
            {
                m_strLabelStatus.stringID = "cardfightNotJoin";
                m_strLabelStatus.gameObject.SetActive(true);
            }
            else if (day == "2")
            {
                if (!m_JsData[1].Contains("me"))
                {
                    m_strLabelStatus.stringID = "cardfightOutMessage";
                    m_strLabelStatus.gameObject.SetActive(true);
                }
            }
            m_uiSpriteButtonDetail.spriteName = "round_haoyoudesaishi";
        }
    }

    public void Init(JsonData data)
    {

    }

    void OnBackButton()
    {
        UISystem.Instance.Backward(this.gameObject);
    }

    void OnClickGames()
    {
        if (m_uiSpriteButtonDetail.spriteName == "round_haoyoudesaishi")
        {
            UISystem.Instance.CreateWindow("GUI/Arena/Tournament/FriendGamesInterface", delegate(UIWindow obj)
            {
                // Only the friend list under the current day's key is passed on; without it
                // DynamisCreate is left uninitialised.
                if (m_JsData[m_strDay].Contains("friend"))
                {
                    obj.GetComponent<DynamisCreate>().Init(m_JsData[m_strDay]["friend"]);
                }
            });
        }
    }
}
