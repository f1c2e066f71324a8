/*
 * Settings page. It sets the music, sound-effect and voice sliders and the auto-battle checkbox
 * from the stored values. It then attaches slider handlers that write each change straight back,
 * and decides whether the account binding panel shows. The binding buttons open the ID, phone or
 * email binding boxes; email requires the other two first.
 */
using UnityEngine;

public class MenuSystemSetting : MonoBehaviour
{

    public UISlider m_yinyueSlider;
    public UISlider m_yinxiaoSlider;
    public UISlider m_yuyinSlider;
    public UICheckbox m_pobjAutoBattleOn;
    public GameObject m_pobjBindparent;

    void Start()
    {
        Init();
    }

    void Init()
    {
        if (m_yinyueSlider != null)
        {
            m_yinyueSlider.sliderValue = AudioSystem.BGMVolume;
        }
        if (m_yinxiaoSlider != null)
        {
            m_yinxiaoSlider.sliderValue = AudioSystem.SFXVolume;
        }
        if (m_yuyinSlider != null)
        {
            m_yuyinSlider.sliderValue = PosterGirlController.Volumn;
        }
        m_yinyueSlider.onValueChange = (a) =>
        {
            AudioSystem.BGMVolume = a;
        };
        m_yinxiaoSlider.onValueChange = (a) =>
        {
            AudioSystem.SFXVolume = a;
        };
        m_yuyinSlider.onValueChange = (a) =>
        {
            PosterGirlController.Volumn = a;
        };
        // The checkbox mirrors UserSettings.AutoBattle, and OnAutoBattleOn writes changes back.
        if (UserSettings.AutoBattle)
        {
            m_pobjAutoBattleOn.isChecked = true;
        }
        else
        {
            m_pobjAutoBattleOn.isChecked = false;
        }
        BindInformation();
    }

    void OnAutoBattleOn(bool on)
    {
        UserSettings.AutoBattle = on;
    }

    void OnClickBindIDRing()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/UserBindingBox/UserBindingIDBoxPrefab", (box) =>
        {
        });
    }

    void OnClickBindPhoneRing()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/UserBindingBox/UserBindingPhoneBoxPrefab", (box) =>
        {
        });
    }

    void OnClickBindEmailRing()
    {
        // Email binding needs a phone first: the literal "null" or an empty value sends the user
        // to the phone box instead.
        if (UserPassportData.Bindemailphone=="null" || UserPassportData.Bindemailphone.ToString() == "")
        {
            OnClickBindPhoneRing();
            return;
        }
        // Next it needs a bound ID card that is not flagged abnormal; otherwise the ID box opens.
        if (!UserPassportData.isIDCardBound ||
          UserPassportData.isAbnormalIDCard)
        {
            OnClickBindIDRing();
            return;
        }

        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/UserBindingBox/UserBindingEmailBoxPrefab",
        (box) =>
        {
            // The email box gets a reference back to this menu.
            box.GetComponent<UserBindingEmailBox>().m_objMenuSystemSetting = this;
        });
    }

    /// <summary>
    /// The panel stays hidden when isChsOverseas is set, for any auth platform other than the one
    /// checked, for English, on Steam, or once both email and ID are bound. It shows only when none
    /// of these apply.
    /// </summary>
    public void BindInformation()
    {
        if (GameClient.Instance.isChsOverseas)
        {
            m_pobjBindparent.SetActive(false);
            return;
        }
        if (GameClient.Instance.m_eAuthPlatforms != AUTH_PLATFORM.TENCENT)
        {
            m_pobjBindparent.SetActive(false);
            return;
        }

        if (GameClient.Instance.m_strLanguage == "en")
        {
            m_pobjBindparent.SetActive(false);
            return;
        }
        if (SteamManager.IsSteamPlatform())
        {
            m_pobjBindparent.SetActive(false);
            return;
        }
        if (UserPassportData.hasBindEmail && UserPassportData.isIDCardBound)
        {
            m_pobjBindparent.SetActive(false);
            return;
        }
        m_pobjBindparent.SetActive(true);
    }
}
