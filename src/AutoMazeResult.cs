/*
 * Shows one automatic maze battle as a row in the battle list. Init puts the row into its
 * in-battle look, starts a mm:ss elapsed timer that Update redraws, and sends the Battle request
 * for one enemy. The response either marks the row as a loss or failure and reports null, or fills
 * in the win and rewards, updates the local user data and reports the ExtData object. The owner
 * can call Init again on the same instance to retry.
 */
using LitJson;
using System;
using System.Collections;
using UnityEngine;

public class AutoMazeResult : MonoBehaviour
{
    public StringIDLabel m_pobjIndex;
    public GameObject m_pobjInBattle;
    public GameObject m_pobjFinish;
    public UITexture m_pobjTexWin;
    public UITexture m_pobjTexLoose;
    public UILabel m_pobjExp;
    public UILabel m_pobjCoins;
    public UILabel m_pobjAward;
    public StringIDLabel m_pobjAwardPrefix;
    public StringIDLabel m_pobjLayer;
    public StringIDLabel m_pobjEnemy;
    public StringIDLabel m_pobjCounting;
    /// <summary>
    /// True only between sending the request and receiving its response; Update redraws the timer
    /// while it is set.
    /// </summary>
    private bool m_bCounting;
    private float m_fCountStart;
    private Action<JsonData> m_pfunCallback;
    /// <summary>
    /// The callback is invoked exactly once per response: with null on a failed request or a loss,
    /// with ExtData on a win.
    /// </summary>
    public void Init(int index, AutoMazeInterface.Enemy enemy, Action<JsonData> callback)
    {
        m_pfunCallback = callback;
        m_pobjFinish.SetActive(false);
        m_pobjInBattle.SetActive(true);
        m_pobjIndex.Format(new string[] { index.ToString() });
        m_pobjLayer.Format(new string[] { enemy.layer.ToString() });
        // Types other than 2, 3 and 5 leave the label's previous string ID in place.
        switch (enemy.type)
        {
            case 2:
                m_pobjEnemy.stringID = "mazeTreasure";
                break;
            case 3:
                m_pobjEnemy.stringID = "mazeMonster";
                break;
            case 5:
                m_pobjEnemy.stringID = "mazeLayerBoss";
                break;
        }
        m_bCounting = true;
        // The string ID is emptied so the label shows the raw timer text rather than a localized
        // string.
        m_pobjCounting.stringID = "";
        m_pobjCounting.text = "00:00";
        m_pobjCounting.label.effectColor = new Color(0, 0, 0, 0.7725491f);
        // realtimeSinceStartup keeps counting regardless of Time.timeScale.
        m_fCountStart = Time.realtimeSinceStartup;
        WWWForm form = new WWWForm();
        form.AddField("MapStageId", enemy.mapID);
        form.AddField("manual", 0);
        form.AddField("Auto", 1);
        form.AddField("Layer", enemy.layer);
        form.AddField("ItemIndex", enemy.index);
        GameServer.Instance.Request("maze.php?do=Battle", form,
        delegate (GameServer.Response ret)
        {
            m_bCounting = false;
            if (!ret.Success)
            {
                m_pobjCounting.text = "";
                // A non-network failure with error type "4" shows the clearMazeWarning text in a
                // red effect color; other failures leave the label blank.
                if (!ret.NetError && ret.ErrorType == "4")
                {
                    m_pobjCounting.stringID = "clearMazeWarning";
                    m_pobjCounting.label.effectColor = new Color(0.7843137f, 0.03921569f, 0, 0.7725491f);
                }
                m_pfunCallback(null);
                return;
            }

            // Two energy are subtracted locally on every successful response, whether the battle
            // was won or lost.
            int need = (2);
            UserData.Instance.Info.Energy = UserData.Instance.Info.Energy - need;
            
            m_pobjCounting.text = "";
            int win = int.Parse(ret.Data["Win"].ToString());
            m_pobjFinish.SetActive(true);
            m_pobjInBattle.SetActive(false);
            m_pobjExp.text = "0";
            m_pobjCoins.text = "0";
            m_pobjAward.text = "";
            if (win == 1)
            {
                m_pobjTexWin.gameObject.SetActive(true);
                m_pobjTexLoose.gameObject.SetActive(false);
            }
            else
            {
                m_pobjTexWin.gameObject.SetActive(false);
                m_pobjTexLoose.gameObject.SetActive(true);
                m_pobjAwardPrefix.gameObject.SetActive(false);
                // A loss is reported as null, like a failed request, so the owning interface
                // pauses the run.
                m_pfunCallback(null);
                return;
            }
            JsonData extData = ret.Data["ExtData"];
            int coins = int.Parse(extData["Award"]["Coins"].ToString());
            m_pobjCoins.text = coins.ToString();
            m_pobjExp.text = extData["Award"]["Exp"].ToString();
            // The award text is assembled from several optional sections, each ending in a space,
            // in the order: card, magic chip, card chips, second drop cards, props.
            if (!extData["Award"]["CardId"].Equals(0))
            {
                m_pobjAward.text += LanguageSystem.Instance.IDTable.GetUIString("Award_4") + ":";
                CardData data = Singleton<CardDataBase>.Instance.GetCardForID(extData["Award"]["CardId"].ToString());
                if (data != null)
                {
                    m_pobjAward.text += data.CardName;
                }
                m_pobjAward.text += " ";
            }
            if (extData["Award"].Contains("Chip"))
            {
                m_pobjAward.text += LanguageSystem.Instance.IDTable.GetUIString("magicChip") +
                    extData["Award"]["Chip"].ToString() + " ";
            }
            if (extData.Contains("CardChip"))
            {
                for (int i = 0; i < extData["CardChip"].Count; ++i)
                {
                    m_pobjAward.text += LanguageSystem.Instance.IDTable.GetUIString("Award_7") + ":";
                    CardData data = Singleton<CardDataBase>.Instance.GetCardForID(extData["CardChip"][i]["ChipId"].ToString());
                    if (data != null)
                    {
                        m_pobjAward.text += data.CardName + " x" + extData["CardChip"][i]["Num"].ToString();
                    }
                    m_pobjAward.text += " ";
                }
            }
            if (extData["Award"].Contains("SecondDropCard"))
            {
                for (int i = 0; i < extData["Award"]["SecondDropCard"].Count; ++i)
                {
                    m_pobjAward.text += LanguageSystem.Instance.IDTable.GetUIString("Award_4") + ":";
                    CardData data = Singleton<CardDataBase>.Instance.GetCardForID(extData["Award"]["SecondDropCard"][i]["CardId"].ToString());
                    if (data != null)
                    {
                        m_pobjAward.text += data.CardName;
                    }
                    m_pobjAward.text += " ";
                }
            }

            if (extData["Award"].Contains("SecondDropProp"))
            {
                JsonData prop = extData["Award"]["SecondDropProp"];
                // The items heading is added only when at least one prop is present.
                if (prop.Count > 0)
                {
                    m_pobjAward.text += "  "+LanguageSystem.Instance.IDTable.GetUIString("items") + ":";
                }
                foreach (DictionaryEntry item in (IDictionary)prop)
                {
                    JsonData t = item.Value as JsonData;
                    PropData data = Singleton<PropDataBase>.Instance.GetPropDataForID(t["PropId"].ToString());
                    m_pobjAward.text += data.Name + " ";
                }
            }

            // With no award section at all, the prefix label is hidden as well.
            if (string.IsNullOrEmpty(m_pobjAward.text))
            {
                m_pobjAwardPrefix.gameObject.SetActive(false);
            }

            UserData.Instance.Info.Exp = long.Parse(extData["User"]["Exp"].ToString());
            UserData.Instance.Info.PrevExp = long.Parse(extData["User"]["PrevExp"].ToString());
            int NextExp = 0;
            // TryParse leaves NextExp at 0 when the value is not numeric.
            int.TryParse(extData["User"]["NextExp"].ToString(), out NextExp);
            UserData.Instance.Info.NextExp = NextExp;
            UserData.Instance.Info.Coins += coins;
            // A level above the local one triggers a full user info request instead of a local
            // update.
            if (int.Parse(extData["User"]["Level"].ToString()) > UserData.Instance.Info.Level)
            {
                UserData.Instance.RequestUserInfo();
            }
            // AutoMazeInterface reads ExtData["Clear"] from this object to build its own bonus
            // display.
            m_pfunCallback(extData);
        });
    }

    /// <summary>
    /// Example: 125.4 seconds elapsed shows as "02:05".
    /// </summary>
    private void Update()
    {
        if (m_bCounting)
        {
            float time = Time.realtimeSinceStartup - m_fCountStart;
            m_pobjCounting.text = ((int)(time / 60)).ToString("00") + ":" + ((int)time % 60).ToString("00");
        }
    }


}
