/*
 * Fills the invite window from cached user info: localized captions, a sample card, the player's
 * invite code and count, and a share button that depends on the client language. All of this
 * happens once in OnLoad. If user info is missing, the window closes itself right after loading is
 * marked done.
 */
using UnityEngine;
using System;

public class FriendInviteInterface : UIWindow
{
    public GameObject m_objInviteCodeLabel;
    public GameObject m_objInviteNumLabel;
    public StringIDLabel m_strLabelInviteCnt;
    public StringIDLabel m_strLabelActivity;
    public StringIDLabel m_strLabelContent;
    public StringIDLabel m_strLabelCode;
    public Transform locatorCardObject;
    public UISprite m_objWeibo;
    public GameObject m_objButtonWeibo;

    CardObject cardObject = null;

    protected override void OnLoad(UISystem.Navigation op)
    {
        m_strLabelInviteCnt.stringID = "已邀请数量:";
        m_strLabelActivity.stringID = "活动规则:";
        string[] strings = new string[1] { "" };
        CardData cd = Singleton<CardDataBase>.Instance.GetCardForID("121");
        strings[0] = cd.CardName;

        // A middle-size card is built under locatorCardObject from the looked-up card data, and
        // that card's name fills the [$0] slot of the content text below.
        cardObject = CardObject.Create(CardObject.Type.Middle, locatorCardObject);
        cardObject.Init(cd, 0);

        m_strLabelContent.stringID = "好友邀请说明[$0]";
        m_strLabelContent.Format(strings);

        m_strLabelCode.stringID = "邀请码:";

        

        // Loading is ended before the user-info check, so it ends on both the closing path and the
        // normal path.
        UISystem.Instance.OnLoadOK(gameObject);

        if (UserData.Instance.Info == null)
        {
            UISystem.Instance.Backward(gameObject, null);
            return;
        }

        m_objInviteCodeLabel.GetComponent<UILabel>().text = UserData.Instance.Info.InviteCode;
        m_objInviteNumLabel.GetComponent<UILabel>().text = UserData.Instance.Info.InviteNum.ToString();
        // The share button's sprite follows the client language. For "thai" the button is hidden
        // instead, and any language not listed falls back to the last sprite.
        if(GameClient.Instance.m_strLanguage == "chs")
        {
            m_objWeibo.spriteName = "link_sina";
        }
        else if (GameClient.Instance.m_strLanguage == "ru")
        {
            m_objWeibo.spriteName = "link_vk";
        }
        else if (GameClient.Instance.m_strLanguage == "thai")
        {
            m_objButtonWeibo.SetActive(false);
        }
        else
        {
            m_objWeibo.spriteName = "link_facebook";
        }


    }

    void OnClickBack()
    {
        UISystem.Instance.Backward(gameObject);
    }

    void OnShare()
    {
    }
}
