/*
 * Popup that compares the boss's level, HP maximum and attack bonus before and after an upgrade,
 * with the coin and cash cost. Init fills the labels from the JSON and keeps it for the
 * confirmation box. Open and OnClose animate the mask alpha and content scale over 0.2 seconds.
 * After the player confirms, the Upgrade request is sent; on success the BossWar screen two levels
 * up the hierarchy reloads the boss and runs its breach handling.
 */
using System;
using LitJson;
using UnityEngine;

public class BossBreath : MonoBehaviour
{
    public UIWidget m_widMask;
    public Transform m_transContent;

    public UIButton m_pobjButtonClose;
    public UIButton m_pobjButtonUpgrade;

    public UILabel m_labelLevel;
    public UILabel m_labelLevelto;
    public UILabel m_labelDamage;
    public UILabel m_labelDamageto;
    public UILabel m_labelAttack;
    public UILabel m_labelAttackto;

    public UILabel m_labelGold;
    public UILabel m_labelGen;

    private JsonData _data;
    /// <summary>
    /// True while the close animation runs, so a repeated close request does nothing.
    /// </summary>
    private bool m_bClosing;

    public void Init(JsonData data)
    {
        _data = data;
        // Each value comes from the matching "Before" or "After" object; a missing key in either
        // throws here.
        m_labelLevel.text = data["Before"]["Level"].ToString();
        m_labelLevelto.text = data["After"]["Level"].ToString();
        m_labelDamage.text = data["Before"]["HpMax"].ToString();
        m_labelDamageto.text = data["After"]["HpMax"].ToString();
        m_labelAttack.text = data["Before"]["AtkAdd"].ToString();
        m_labelAttackto.text = data["After"]["AtkAdd"].ToString();
        m_labelGold.text = data["Coins"].ToString();
        m_labelGen.text = data["Cash"].ToString();
    }

    public void Open()
    {
        // Starts fully transparent and at zero scale, then tweens both to full in 0.2 seconds.
        m_widMask.alpha = 0f;
        m_transContent.localScale = Vector3.zero;
        gameObject.SetActive(true);
        TweenAlpha.Begin(m_widMask.gameObject, 0.2f, 1f);
        TweenScale.Begin(m_transContent.gameObject, 0.2f, Vector3.one);
    }

    private void OnClose()
    {
        if (m_bClosing || !gameObject.activeSelf)
        {
            return;
        }
        m_bClosing = true;
        TweenScale.Begin(m_transContent.gameObject, 0.2f, Vector3.zero);
        // The object is deactivated only when the alpha tween finishes, so the fade stays visible
        // until then.
        TweenAlpha.Begin(m_widMask.gameObject, 0.2f, 0f).onFinished = ((UITweener t) =>
        {
            m_bClosing = false;
            gameObject.SetActive(false);
        });
    }


    private void OnUograde()
    {
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", delegate(UIMessageBox layer)
        {
            AgreeCancelBox agreeCancelBox = layer.GetComponent<AgreeCancelBox>();
            agreeCancelBox.Init("ui_BossBreath_confirmLevelup");
            // The two format arguments are the same Coins and Cash values stored by Init.
            agreeCancelBox.Format(_data["Coins"].ToString(), _data["Cash"].ToString());
            agreeCancelBox.SetCallback(delegate(int ret)
            {
                // Callback result 0 means cancel and 1 means confirm; any other value does
                // nothing.
                if (ret == 0)
                {
                    Debug.Log("click Cancel");
                }
                else if (ret == 1)
                {                    
                    Debug.Log("click sure");
                    GameServer.Instance.Request("boss.php?do=Upgrade", null, new Action<GameServer.Response>(OnUogradeRes));
                }
            });
        });
        
    }

    private void OnUogradeRes(GameServer.Response ret)
    {
        if (ret.Success)
        {
            // Expects this popup to be a grandchild of the BossWar object; GetComponent returns
            // null otherwise.
            var bossWar = gameObject.transform.parent.parent.GetComponent<BossWar>();
            bossWar.NetSGetBoss();
            bossWar.OnBreach();           
        }
        else
        {
            UISystem.Instance.OnLoadOK(gameObject);
        }
        
    }
}
