/*
 * Fills the sprite with the player's energy over its maximum, redrawn at Start and on the user
 * info messages.
 */
using UnityEngine;
using UnityEngine.UI;


public class ControlEnergy: MonoBehaviour
{
    private UISprite m_pobjSprite;

    void Start()
    {
        SetFill();
    }

    private void OnGetUserInfo(GameServer.Response ret)
    {
        SetFill();
    }
    private void OnUpdateUserInfo()
    {
        SetFill();
    }
    private void SetFill()
    {
        if (UserData.Instance.Info == null)
            return;
        if (m_pobjSprite == null)
            m_pobjSprite = gameObject.GetComponent<UISprite>();
        float c = UserData.Instance.Info.Energy;
        float e = UserData.Instance.Info.EnergyMax;

        float value = c / e;

        // Capped at full; small nonzero values show at least 0.05, so 1 of 100 shows 0.05, and
        // only zero energy is empty.
        if (value > 1)
            value = 1;
        if (value < 0.05f)
            value = 0.05f;
        if (c == 0)
            value = 0;
        m_pobjSprite.fillAmount = value;
    }
}
