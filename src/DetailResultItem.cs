/*
 * One row of a match result. The winner's name, head and group go on the left and the loser's on
 * the right, both taken from data["Record"]. Heads load asynchronously, so textures appear after
 * Init returns. The stored uids feed the two detail buttons, which open each side's card group.
 * The stored data supplies the replay video for the play button.
 */
using System;
using UnityEngine;
using LitJson;
 
public class DetailResultItem : MonoBehaviour
{
    public UITexture m_texLeft, m_texRight;
    public UILabel m_labelLeftName, m_labelRightName;
    public UISprite m_uiSpriteBackground, m_uiSpriteGroupLeft, m_uiSpriteGroupRight;
    public GameObject m_objLeftNone, m_objRightNone;
    public GameObject m_objLeftPerson, m_objRightPerson;
    public GameObject m_objPlayButton;

    private string m_strUidLeft, m_strUidRight;
    private JsonData m_JsData;

    public void Init(LitJson.JsonData data)
    {
        m_JsData = data;
        // An empty object (Count 0) means no player on that side; the slot then shows the
        // placeholder instead of the person.
        if (data["Record"]["win"].Count != 0)
        {
            m_labelLeftName.text = data["Record"]["win"]["NickName"].ToString();
            ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["Record"]["win"]["Avatar"].ToString(),data["Record"]["win"]["Sex"].ToString()), delegate(UnityEngine.Object texture)
            {
                m_texLeft.mainTexture = texture as Texture;
            });
            m_strUidLeft = data["Record"]["win"]["Uid"].ToString();
            // Group "1" and "2" pick the two group sprites; any other value keeps the prefab's
            // sprite.
            if (data["Record"]["win"]["Group"].ToString() == "1")
            {
                m_uiSpriteGroupLeft.spriteName = "shengzhezu_2";
            }
            else if (data["Record"]["win"]["Group"].ToString() == "2")
            {
                m_uiSpriteGroupLeft.spriteName = "baizhezu_2";
            }
        }
        else
        {
            m_objLeftPerson.SetActive(false);
            m_objLeftNone.SetActive(true);
        }

        if(data["Record"]["lose"].Count != 0)
        {
            m_labelRightName.text = data["Record"]["lose"]["NickName"].ToString();
            ResourceSystem.LoadAsync(Common.GetCardHeadPath(data["Record"]["lose"]["Avatar"].ToString(),data["Record"]["lose"]["Sex"].ToString()), delegate(UnityEngine.Object texture)
            {
                m_texRight.mainTexture = texture as Texture;
            });
            m_strUidRight = data["Record"]["lose"]["Uid"].ToString();
            if (data["Record"]["lose"]["Group"].ToString() == "1")
            {
                m_uiSpriteGroupRight.spriteName = "shengzhezu_2";
            }
            else if (data["Record"]["lose"]["Group"].ToString() == "2")
            {
                m_uiSpriteGroupRight.spriteName = "baizhezu_2";
            }
        }
        else
        {
            m_objRightPerson.SetActive(false);
            m_objRightNone.SetActive(true);
        }

        // When both sides exist, the background follows the loser's group. A winner only, or
        // neither side, gives background1. A loser without a winner keeps the prefab background.
        if (data["Record"]["win"].Count != 0 && data["Record"]["lose"].Count != 0)
        {
            if (data["Record"]["lose"]["Group"].ToString() == "1")
            {
                m_uiSpriteBackground.spriteName = "background3";
            }
            else if (data["Record"]["lose"]["Group"].ToString() == "2")
            {
                m_uiSpriteBackground.spriteName = "background2";
            }
        }
        else if(data["Record"]["win"].Count != 0 && data["Record"]["lose"].Count == 0 || data["Record"]["win"].Count == 0 && data["Record"]["lose"].Count == 0)
        {
            m_uiSpriteBackground.spriteName = "background1";
        }

        // Replay is only offered when the shared tournament state reports day "3".
        if (Singleton<TournamentLogicData>.Instance.day == "3")
        {
            m_objPlayButton.SetActive(true);
        }
    }

    void OnClickDetail_Left()
    {
        UISystem.Instance.CreateWindow("GUI/Arena/Tournament/TournamentCardGroupInterface", delegate(UIWindow obj)
        {
            obj.GetComponent<TournamentCardGroupInterface>().Init(m_strUidLeft, Singleton<TournamentLogicData>.Instance.type, true);
        });
    }

    void OnClickDetail_Right()
    {
        UISystem.Instance.CreateWindow("GUI/Arena/Tournament/TournamentCardGroupInterface", delegate(UIWindow obj)
        {
            obj.GetComponent<TournamentCardGroupInterface>().Init(m_strUidRight, Singleton<TournamentLogicData>.Instance.type, true);
        });
    }

    /// <summary>
    /// Opens the battle scene and replays the stored Video string; OnBattleResult receives the
    /// outcome and does nothing with it.
    /// </summary>
    void OnClickPlay()
    {
        UISystem.Instance.CreateWindow("GUI/Battle/BattleGround", delegate(UIWindow layer)
        {
            layer.GetComponent<BattleGroundBase>().StartStageRecord(m_JsData["Video"].ToString(), OnBattleResult);
        });
    }

    void OnBattleResult(bool bWin, JsonData result)
    {
    }
}
