/*
 * Shows the player's energy as current/max on the label, refreshed at Start and on the user info
 * messages.
 */
using UnityEngine;

public class EnergyValue : MonoBehaviour
{
    private UILabel m_pobjLabel;
    
    void Start()
    {
        SetValue();
    }
    private void OnGetUserInfo(GameServer.Response ret)
    {
        SetValue();
    }
    private void OnUpdateUserInfo()
    {
        SetValue();
    }

    private void SetValue()
    {
        if (UserData.Instance.Info == null)
            return;

        if (m_pobjLabel == null)
            m_pobjLabel = gameObject.GetComponent<UILabel>();
        int currentEnergy = UserData.Instance.Info.Energy;
        int maxEnergy = UserData.Instance.Info.EnergyMax;
        // Energy above the maximum is wrapped in an NGUI color tag, as with 130 of 100; the "/max"
        // part is never colored.
        if (maxEnergy < currentEnergy)
            m_pobjLabel.text = "[64f0ff]" + currentEnergy.ToString() + "[-]";
        else
            m_pobjLabel.text = currentEnergy.ToString();
        m_pobjLabel.text += "/" + maxEnergy.ToString();
    }

}
