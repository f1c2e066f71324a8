/*
 * Shows the logo screen and, 1.5 seconds after it becomes the top window, opens the login/register
 * window as the new root.
 */
using UnityEngine;

public class LogoScene : UIWindow
{
    public UITexture m_pobjBackground;

    protected override void OnLoad(UISystem.Navigation op)
    {

    }

    protected override void OnAtop(UISystem.Navigation op)
    {
        base.OnAtop(op);
        OnFadeIn();
    }

    private void OnFadeIn()
    {
        GameClient.Instance.NextTick(Finish, 1.5f);
    }

    private void Finish()
    {
        UISystem.Instance.CreateRootWindow("GUI/LoginRegister/LoginRegister");
    }
}
