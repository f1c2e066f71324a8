/*
 * Friends' games window with a back button; LastResult hides an extra button and swaps the title
 * sprite.
 */
using UnityEngine;
using LitJson;
 

public class FriendGamesInterface : UIWindow 
{
    public UISprite m_uiSpriteTitle;
    public GameObject m_Button;

    protected override void OnLoad(UISystem.Navigation op)
    {
    }

    public void LastResult()
    {
        m_Button.SetActive(false);
        m_uiSpriteTitle.spriteName = "xiangxisaikuang";
    }

    void OnBackButton()
    {
        UISystem.Instance.Backward(this.gameObject);
    }
}
