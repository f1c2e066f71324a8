/*
 * Runs a settings window. OnLoad loads the player's head texture and sets each checkbox from the
 * current music, sound, auto-battle and poster-girl voice values. It then hides the bind entry
 * when the Facebook platform is absent, or shows its bound or unbound texture. The checkbox
 * handlers write back to the same settings, with volumes set to either 1 or 0. Other buttons open
 * the avatar picker, the nickname panel, the poster-girl selector, the bind window and a
 * clear-cache prompt.
 */
using System;
using UnityEngine;

public class Menu_SetInterface : UIWindow
{
    private GameObject m_objHeadersSet;

    private GameObject m_objChangeName;

    public GameObject m_objChangeNamePrefab;

    public UITexture m_uiTexHeader;

    public UICheckbox m_pobjBGMOn;

    public UICheckbox m_pobjSFXOn;

    public UICheckbox m_pobjAutoBattleOn;

    public UICheckbox m_pobjVoiceOn;

    public UITexture m_pobjBGBind;

    public Texture[] m_szBindTextures;

    protected override void OnLoad(UISystem.Navigation op)
    {
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(UserData.Instance.Info.Avatar, UserData.Instance.Info.Sex.ToString()), delegate (UnityEngine.Object asset)
        {
            m_uiTexHeader.mainTexture = asset as Texture;
        });
        // A checkbox counts as on for any volume above 0, so 0.5 also shows as on.
        if (AudioSystem.BGMVolume > 0f)
        {
            m_pobjBGMOn.isChecked = true;
        }
        else
        {
            m_pobjBGMOn.isChecked = false;
        }
        if (AudioSystem.SFXVolume > 0f)
        {
            m_pobjSFXOn.isChecked = true;
        }
        else
        {
            m_pobjSFXOn.isChecked = false;
        }
        if (UserSettings.AutoBattle)
        {
            m_pobjAutoBattleOn.isChecked = true;
        }
        else
        {
            m_pobjAutoBattleOn.isChecked = false;
        }
        if (PosterGirlController.Volumn > 0f)
        {
            m_pobjVoiceOn.isChecked = true;
        }
        else
        {
            m_pobjVoiceOn.isChecked = false;
        }
        
        // Without the Facebook platform, the bind section's parent is hidden and the method
        // returns here, so UpdateFacebookTex is skipped.
        if(!GameClient.Instance.hasPlatform(GameClient.AuthPlatform.Facebook))
        {
            m_pobjBGBind.transform.parent.gameObject.SetActive(false);
            return;
        }

        UpdateFacebookTex();
    }

    /// <summary>
    /// When this window is refreshed on navigation, the bind texture is updated for "en" only.
    /// </summary>
    protected override void OnRefresh(UISystem.Navigation op)
    {
        if (GameClient.Instance.m_strLanguage == "en")
        {
            UpdateFacebookTex();
        }
    }

    /// <summary>
    /// Passed to HeadersInterface as its change callback. It reloads the head texture from the
    /// updated avatar and skips the assignment if the texture was destroyed before the load
    /// finished.
    /// </summary>
    public void OnHeaderChanged()
    {
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(UserData.Instance.Info.Avatar, UserData.Instance.Info.Sex.ToString()), delegate (UnityEngine.Object asset)
        {
            if ((bool)m_uiTexHeader)
            {
                m_uiTexHeader.mainTexture = asset as Texture;
            }
        });
    }

    private void OnClickChangeHeader()
    {
        UISystem.Instance.CreateMessageBox("GUI/Menu_Set/Headers", delegate (UIMessageBox box)
        {
            (box as HeadersInterface).Init(OnHeaderChanged);
        });
    }

    private void OnClickChangeNickName()
    {
        // The nickname panel becomes a child of this window at z -20 and destroys itself when
        // done. Init starts its server request.
        m_objChangeName = UnityEngine.Object.Instantiate(m_objChangeNamePrefab);
        m_objChangeName.transform.parent = base.gameObject.transform;
        m_objChangeName.transform.localScale = Vector3.one;
        m_objChangeName.transform.localPosition = new Vector3(0f, 0f, -20f);
        m_objChangeName.GetComponent<ChangeNickNameInterface>().Init();
    }

    private void OnClickChangePostGirl()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/SelectGroupBox/SelectGroupBoxPrefab", delegate (UIMessageBox layer)
        {
            SelectGroup selectGroup = layer.GetComponent<SelectGroup>();
            // Each profile is added with its list index as the element id. The selector starts on
            // the profile matching DefaultID, or on index 0 if none matches.
            int profileCount = PosterGirlController.PostGirlInfo.Count;
            int defaultIndex = 0;
            for (int i = 0; i < profileCount; i++)
            {
                PosterGirlController.Profile profile = PosterGirlController.PostGirlInfo[i];
                selectGroup.AddElement(profile.Name, i, false);
                if (PosterGirlController.DefaultID == profile.ID)
                {
                    defaultIndex = i;
                }
            }
            selectGroup.setSelectElement(defaultIndex);
            selectGroup.ShowGroup(delegate (int id)
            {
                // The chosen index is mapped back to the profile's ID, which becomes the new
                // default.
                PosterGirlController.DefaultID = PosterGirlController.PostGirlInfo[id].ID;
            });
        });
    }

    private void OnRetrun()
    {
        UISystem.Instance.Backward(base.gameObject);
    }

    /// <summary>
    /// The volume is set to full (1) or muted (0); OnLoad reads it back by checking for a value
    /// above 0.
    /// </summary>
    private void OnBGMOn(bool on)
    {
        if (on)
        {
            AudioSystem.BGMVolume = 1f;
        }
        else
        {
            AudioSystem.BGMVolume = 0f;
        }
    }

    private void OnSFXOn(bool on)
    {
        if (on)
        {
            AudioSystem.SFXVolume = 1f;
        }
        else
        {
            AudioSystem.SFXVolume = 0f;
        }
    }

    private void OnAutoBattleOn(bool on)
    {
        UserSettings.AutoBattle = on;
    }

    private void OnAnimationOn(bool on)
    {
        UserSettings.EnvAnimation = on;
    }

    private void OnPosterGirlOn(bool on)
    {
        if (on)
        {
            PosterGirlController.Volumn = 1f;
        }
        else
        {
            PosterGirlController.Volumn = 0f;
        }
    }

    private void OnAckBindFacebook()
    {
        UISystem.Instance.CreateWindow("GUI/Menu_Set/BindFacebook");
    }

    private void UpdateFacebookTex()
    {
        // Index 1 of m_szBindTextures is shown when "facebook" is bound, and index 0 when it is
        // not.
        if (UserPassportData.isBindType("facebook"))
        {
            m_pobjBGBind.mainTexture = m_szBindTextures[1];
        }
        else
        {
            m_pobjBGBind.mainTexture = m_szBindTextures[0];
        }
    }

    private void OnClickClearCache()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate (UIMessageBox layer)
        {
            AgreeCancelBox agreeCancelBox = layer.GetComponent<AgreeCancelBox>();
            agreeCancelBox.Init("Menu_confrim_cache");
            agreeCancelBox.SetCallback(delegate (int ret)
            {
                // Any answer other than 0 clears the asset cache, deletes every PlayerPrefs key,
                // saves that, and then logs out.
                if (ret != 0)
                {
                    Caching.ClearCache();
                    PlayerPrefs.DeleteAll();
                    PlayerPrefs.Save();
                    GameClient.Instance.Logout();
                }
            });
        });
    }
}
