/*
 * A confirmation panel for one exchange store entry. It shows the title, the exchange period, up
 * to three costs, the remaining stock and the first award. On confirm it asks the server to
 * perform the exchange. On success it adds coin, cash and ticket awards to the local user totals,
 * shows either the server's award list or a success box, hides itself and refreshes the
 * UIExchangeStore window half a second later.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExchangeStoreItemBox : MonoBehaviour
{
    public UILabel mLabTitle;
    public UILabel mLabExchangeTime;
    public UILabel mLabRemain;
    public UIGrid mGirdCost;
    public Transform mTarAwardPar;
    public GameObject mSureBtn;

    private CommonReward reward;
    private string StartTimeToString;
    private string EndTimeToString;

    private ExchangeStoreItemData Data;
    private bool canExchange;
    public GameObject[] m_coinList;
    /// <summary>
    /// When _canExchange is false, the confirm button is greyed and OnClickedSure ignores clicks.
    /// </summary>
    public void Init(ExchangeStoreItemData _data,bool _canExchange = true)
    {
        // A null argument leaves the panel showing its previous entry.
        if (_data == null)
            return;
        Data = _data;
        canExchange = _canExchange;

        // The reward view is created once and reused when the panel is opened for another entry.
        if (reward == null)
        {
            var rewardObj = CommonReward.CreatReward(mTarAwardPar);
            rewardObj.transform.localPosition = Vector3.zero;
            reward = rewardObj.GetComponent<CommonReward>();
        }
        // Requires a non-empty AwardList, because only the first award is shown.
        reward.Init(Data.AwardList[0], true);

        mLabTitle.text = Data.Title;
        StartTimeToString = Data.StartTimeToString;
        EndTimeToString = Data.EndTimeToString;

        // StartTime and EndTime hold seconds counted from the 1970 epoch, which is taken in local
        // time here. For example, "86400" gives 2 January 1970 00:00 local.
        DateTime time = System.TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        DateTime waTime = time.AddSeconds(double.Parse(Data.StartTime));
        DateTime weTime = time.AddSeconds(double.Parse(Data.EndTime));
        // English uses the server's preformatted strings. Every other language formats the two
        // dates as month.day hour:minute:second.
        if(GameClient.Instance.m_strLanguage =="en")
        {
            mLabExchangeTime.text = StartTimeToString + " - " + EndTimeToString;
        }
        else
        {
            mLabExchangeTime.text = waTime.ToString("MM.dd HH:mm:ss") + " -  " + weTime.ToString("MM.dd HH:mm:ss");
        }

        // All slots are hidden before the costs are shown again so that slots from an earlier
        // entry do not linger.
        for (int i = 0; i < m_coinList.Length; i++)
        {
            m_coinList[i].SetActive(false);
        }
        int index = 0;
        //Money
        foreach (KeyValuePair<string, int> pair in Data.Conditions)
        {
            // At most three costs are shown.
            if (index > 2)
                break;
            m_coinList[index].SetActive(true);
            if(pair.Key =="88")
            {
                Common.LoadPropImg("00", m_coinList[index].GetComponentInChildren<UITexture>());
            }
            else
            {
                Common.LoadPropImg(pair.Key, m_coinList[index].GetComponentInChildren<UITexture>());
            }
            m_coinList[index].GetComponentInChildren<UILabel>().text = pair.Value.ToString();

            index++;
        }
        mGirdCost.Reposition();

        string remainNum;
        // -1 from RemainNum means unlimited. "chs" gets Chinese text and every other language gets
        // English.
        if (GameClient.Instance.m_strLanguage == "chs")
        {
            remainNum = Data.RemainNum == -1 ? "库存 不限" : "库存 " + Data.RemainNum.ToString();
        }
        else
        {
            remainNum = Data.RemainNum == -1 ? "Available Unlimited" : "Available " + Data.RemainNum.ToString();
        }
       
        mLabRemain.text =remainNum;
        Common.setGrayColor(mSureBtn, !canExchange);
    }

    public void OnClickedCancle()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// The loading overlay started here is ended by OnLoadOK when any response arrives, including a
    /// failure.
    /// </summary>
    public void OnClickedSure()
    {
        if (!canExchange)
            return;

        UISystem.Instance.StartLoading(this.gameObject);

        WWWForm form = new WWWForm();
        form.AddField("StoreId", int.Parse(Data.ID));
        GameServer.Instance.Request("exchangeStores.php?do=ExchangeStoreByProp", form, (GameServer.Response res) =>
        {
            UISystem.Instance.OnLoadOK(this.gameObject);
            if (!res.Success)
                return;
            //SetData
            int Coins = 0;
            int Cash = 0;
            int Ticket = 0;
            for (int i = 0; i < Data.AwardList.Count; i++)
            {
                JsonData item = Data.AwardList[i];
                if (item["AwardType"].ToString() == "1")
                {
                    Coins += int.Parse(item["AwardValue"].ToString());
                }
                else if (item["AwardType"].ToString() == "2")
                {
                    Cash += int.Parse(item["AwardValue"].ToString());
                }
                else if (item["AwardType"].ToString() == "3")
                {
                    Ticket += int.Parse(item["AwardValue"].ToString());
                }
            }
            if (Coins != 0)
            {
                UserData.Instance.Info.Coins += Coins;
            }
            if (Cash != 0)
            {
                UserData.Instance.Info.Cash += Cash;
            }
            if (Ticket != 0)
            {
                UserData.Instance.Info.Ticket += Ticket;
            }

            // If the response lists awards, they are shown right away, the panel closes and the
            // store refreshes at once. Otherwise a success box appears, and the close and refresh
            // happen only when it returns OK.
            if (res.Data.Count != 0 && res.Data.Contains("Awards"))
            {
                UISystem.Instance.CreateMessageBox("GUI/CompettionSeason/SeasonReceiveAward", UILayer.ZOrder.Layer_MessageBox_Medium, (box) =>
                {
                    box.GetComponent<SeasonReceiveAward>().Init(res.Data["Awards"]);
                });
                this.gameObject.SetActive(false);
                UISystem.Instance.StartLoading(this.gameObject);
                // The store window is refreshed after a 0.5 second delay, while a loading overlay
                // is active on this panel.
                GameClient.Instance.NextTick(() =>
                {
                    UISystem.Instance.FindWindow<UIExchangeStore>().UpdateDisplay();
                }, 0.5f);
                return;
            }
            else
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
                {
                    layer.GetComponent<AlphaBox>().Init("ExchangeStore_ExchageSuccess", "dialog_sclose");
                    layer.SetCallback(cb =>
                    {
                        if (cb == (int)UIMessageBox.BoxResult.OK)
                        {
                            this.gameObject.SetActive(false);
                            UISystem.Instance.StartLoading(this.gameObject);
                            GameClient.Instance.NextTick(() =>
                            {
                                UISystem.Instance.FindWindow<UIExchangeStore>().UpdateDisplay();
                            }, 0.5f);
                        }
                    });
                });
            }
        });
    }
}
