/*
 * Shows the running state and then the outcome of one automatic boss fight. Init resets the panel,
 * starts an on-screen mm:ss timer driven by Update, and polls the server status every 3 seconds
 * through CheckStatus. When the status reports the fight is done, the fight data is fetched once
 * and OnBattleResult shows win or loss, fills in the rewards, updates the local user data and
 * hands the result to the caller's callback. m_bQueued ensures the fight data is requested only
 * once, whether CheckStatus or OnFightEnd asks first.
 */
using System;
using LitJson;
using UnityEngine;

public class AutoBossResult : MonoBehaviour
{

    public StringIDLabel m_pobjIndex;
    public GameObject m_pobjInBattle;
    public GameObject m_pobjFinish;
    public UITexture m_pobjTexWin;
    public UITexture m_pobjTexLoose;
    public UILabel m_pobjExp;
    public UILabel m_pobjCoins;
    public UILabel m_pobjHonor;
    public GameObject m_pobjHonorPrefix;
    public StringIDLabel m_pobjEnemy;

    //label
    public StringIDLabel m_pobjCounting;
    /// <summary>
    /// While true, Update rewrites the timer label every frame; OnBattleResult clears it on both
    /// success and failure.
    /// </summary>
    private bool m_bCounting;

    /// <summary>
    /// Set by Init and cleared after the first GetFightData request, so a later status poll or
    /// OnFightEnd does not request it again.
    /// </summary>
    private bool m_bQueued;
    /// <summary>
    /// Uses real time, so the timer ignores Time.timeScale.
    /// </summary>
    private float m_fCountStart;
    /// <summary>
    /// Called exactly once per fight result: with the ExtData object on success, or null on
    /// failure.
    /// </summary>
    private Action<JsonData> m_pfunCallback;

    public void Init(int index, string bossId, Action<JsonData> callback)
    {
        m_pfunCallback = callback;

        m_pobjFinish.SetActive(false);
        m_pobjInBattle.SetActive(true);

        m_pobjIndex.Format(index.ToString());
        // Cleared first so an unknown boss id leaves the label blank instead of showing a previous
        // enemy's name.
        m_pobjEnemy.text = "";
        CardData card = CardDataBase.Instance.GetCardForID(bossId);
        if (card != null)
        {
            m_pobjEnemy.text = card.CardName;
        }
        m_bCounting = true;
        m_bQueued = true;
        m_pobjCounting.stringID = "";
        m_pobjCounting.text = "00:00";
        m_pobjCounting.label.effectColor = new Color(0f, 0f, 0f, 0.77254903f);
        m_fCountStart = Time.realtimeSinceStartup;

        // Starts the polling loop; the first request goes out right away.
        CheckStatus();
    }


    private void CheckStatus()
    {
        GameServer.Instance.Request("boss.php?do=GetStatus", null, delegate(GameServer.Response ret)
        {
            if (!ret.Success)
            {
                // Invoke looks the method up by its string name, so renaming CheckStatus silently
                // stops the retry.
                this.Invoke("CheckStatus", 3f);
                return;
            }
            int status = int.Parse(ret.Data["Status"].ToString());
            if (status == 1)
            {
                this.Invoke("CheckStatus", 3f);
                return;
            }
            // Status 1 keeps polling and 2 fetches the result; any other value ends polling
            // without calling the callback.
            if (status != 2)
            {
                return;
            }
            if (m_bQueued)
            {
                GameServer.Instance.Request("boss.php?do=GetFightData", null, new Action<GameServer.Response>(this.OnBattleResult));
            }
            m_bQueued = false;
        });
    }

    private void OnFightEnd()
    {
        // Stops any scheduled poll so no further status request follows this fetch.
        base.CancelInvoke("CheckStatus");
        if (m_bQueued)
        {
            GameServer.Instance.Request("boss.php?do=GetFightData", null, new Action<GameServer.Response>(this.OnBattleResult));
        }
        m_bQueued = false;
    }

    private void OnBattleResult(GameServer.Response ret)
    {
        m_bCounting = false;
        if (!ret.Success)
        {
            // Error text is shown in the timer label with a red outline, then the caller gets
            // null.
            m_pobjCounting.label.effectColor = new Color(0.78431374f, 0.039215688f, 0f, 0.77254903f);
            m_pobjCounting.text = ret.ErrorMessage;

            m_pfunCallback(null);
            return;
        }
        m_pobjCounting.label.effectColor = new Color(0f, 0f, 0f, 0.77254903f);
        m_pobjCounting.text = "";

        int win = int.Parse(ret.Data["Win"].ToString());
        m_pobjFinish.SetActive(true);
        m_pobjInBattle.SetActive(false);
        // Defaults, so missing award fields show as 0 or blank instead of values from an earlier
        // fight.
        m_pobjExp.text = "0";
        m_pobjCoins.text = "0";
        m_pobjHonor.text = "";
        if (win == 1)
        {
            m_pobjTexWin.gameObject.SetActive(true);
            m_pobjTexLoose.gameObject.SetActive(false);
        }
        else
        {
            m_pobjTexWin.gameObject.SetActive(false);
            m_pobjTexLoose.gameObject.SetActive(true);
        }
        JsonData extData = ret.Data["ExtData"];
        if (extData.Contains("Award"))
        {
            if (extData["Award"].Contains("Coins"))
            {
                int coins = int.Parse(extData["Award"]["Coins"].ToString());
                m_pobjCoins.text = coins.ToString();
                // Only coins are added to the local user total here; experience is overwritten
                // from the "User" block below.
                UserData.Instance.Info.Coins += coins;
            }
            if (extData["Award"].Contains("Exp"))
            {
                m_pobjExp.text = extData["Award"]["Exp"].ToString();
            }
            if (extData["Award"].Contains("Honor"))
            {
                m_pobjHonor.text = extData["Award"]["Honor"].ToString();
            }
        }
        if (extData.Contains("User"))
        {
            UserData.Instance.Info.Exp = long.Parse(extData["User"]["Exp"].ToString());
            UserData.Instance.Info.PrevExp = long.Parse(extData["User"]["PrevExp"].ToString());
            long nextExp = 0L;
            // NextExp is the only field parsed leniently; a non-numeric value stores 0 instead of
            // throwing.
            long.TryParse(extData["User"]["NextExp"].ToString(), out nextExp);
            UserData.Instance.Info.NextExp = nextExp;
            // A level change triggers a full user-info refresh rather than a local update.
            if (UserData.Instance.Info.Level != long.Parse(extData["User"]["Level"].ToString()))
            {
                UserData.Instance.RequestUserInfo();
            }
        }
        // With no honor award, the prefix is hidden as well as the empty value.
        if (string.IsNullOrEmpty(m_pobjHonor.text))
        {
            m_pobjHonorPrefix.gameObject.SetActive(false);
        }

        m_pfunCallback(extData);
    }

    void Update()
    {
        if (!m_bCounting)
            return;
        float elapsed = Time.realtimeSinceStartup - m_fCountStart;
        // Example: elapsed 125.7 seconds gives minutes 2 and seconds 125 % 60 = 5, so the label
        // reads "02:05".
        m_pobjCounting.text = ((int)(elapsed / 60f)).ToString("00") + ":" + ((int)elapsed % 60).ToString("00");
    }
}
