/*
 * Drives one avatar slot in the avatar picker. Init stores the selection callback and id, and
 * starts an async load of the card head texture for the player's sex. If the id matches the
 * player's current avatar, it shows the arrow and registers itself as the picker's current slot. A
 * click passes the slot to the callback.
 */
using System;
using UnityEngine;

public class HeaderPrefab : MonoBehaviour
{
    public UITexture m_uitexCardTex;

    public UISprite m_uiHeaderSprite;

    public GameObject arrowIcon;

    private Action<HeaderPrefab> OnSelectHeader;

    public string ID { get; protected set; }

    public void Init(string headerID, Action<HeaderPrefab> OnSelectHeader)
    {
        this.OnSelectHeader = OnSelectHeader;
        // An empty id becomes "0"; HeadersInterface puts such an entry first in its list.
        ID = ((headerID == "") ? "0" : headerID);
        ResourceSystem.LoadAsync(Common.GetCardHeadPath(ID, UserData.Instance.Info.Sex.ToString()), UserData.Instance.Info.Sex.ToString(), delegate (UnityEngine.Object asset)
        {
            // The texture arrives later, and this check skips the assignment if the slot was
            // destroyed in the meantime.
            if ((bool)m_uitexCardTex)
            {
                m_uitexCardTex.mainTexture = asset as Texture;
            }
        });
        m_uitexCardTex.gameObject.SetActive(value: true);
        m_uiHeaderSprite.gameObject.SetActive(value: false);
        if (ID == UserData.Instance.Info.Avatar)
        {
            setArrowIconVisible(v: true);
            UISystem.Instance.FindMessageBox<HeadersInterface>().m_curHeaderObj = this;
        }
        else
        {
            setArrowIconVisible(v: false);
        }
    }

    private void OnClickHeader()
    {
        if (!string.IsNullOrEmpty(ID) && OnSelectHeader != null)
        {
            OnSelectHeader(this);
        }
    }

    public void setArrowIconVisible(bool v)
    {
        arrowIcon.SetActive(v);
    }
}
