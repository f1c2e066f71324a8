/*
 * Main screen of the endless palace mode. On load it chains five server requests, each started
 * only after the previous callback succeeds, and any result of 1 closes the window. With the data
 * in, it picks a role object by language and builds the home view from the shared
 * EndlessPalaceData singleton. That view is either the in-challenge layout with spawned level
 * objects or the pre-start layout with a pulsing start button. Button handlers open sub-panels and
 * windows, start or reset a run, and buy resources; starting and resetting re-request main data
 * afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIEndlessPalace : UIWindow
{
    public UILabel mLab_Ticket;
    public UILabel mLab_HolySpirit;
    public UILabel mLab_LifePoint;
    public UILabel mLab_ActionPower;
    public UILabel mLab_Deamo;
    public UILabel mLab_Stage;
    public UILabel mLab_Time;
    public GameObject mBtn_Start;
    public GameObject mBtn_Holy;
    public GameObject mBtn_HolyChoose;
    public GameObject mBtnBuyHp;
    public GameObject mBtnBuyEnergy;
    /// <summary>
    /// Parent slots indexed like PalaceLevelDatas; one level object is spawned under each slot
    /// whose data is non-null.
    /// </summary>
    public Transform[] mLevelParents;
    public GameObject mRole;
    public GameObject mShengwuPre;
    public GameObject mShengwuChoosePre;
    public GameObject mLevelPre;
    /// <summary>
    /// Two role variants: OnLoad activates index 0 for "chs" and index 1 for any other language.
    /// </summary>
    public GameObject[] mRoles;

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;
        // Each step treats a callback value of 1 as failure: it clears the loading state and
        // navigates back, so the later requests never run. The order is RequestMainData,
        // RequestAllHoly, RequestAllKwLevel, RequestAllKwHoly, RequestAllKwHolyType.
        Singleton<EndlessPalaceControl>.Instance.RequestMainData(delegate(int res)
        {
            if (res == 1)
            {
                UISystem.Instance.OnLoadOK(this.gameObject);
                UISystem.Instance.Backward(this.gameObject, null);
            }
            else
            {
                Singleton<EndlessPalaceControl>.Instance.RequestAllHoly(delegate(int res1)
                 {
                    if (res1 == 1)
                     {
                         UISystem.Instance.OnLoadOK(this.gameObject);
                         UISystem.Instance.Backward(this.gameObject, null);
                     }
                     else
                     {
                         Singleton<EndlessPalaceControl>.Instance.RequestAllKwLevel(delegate(int res2)
                         {
                             if (res2 == 1)
                             {
                                 UISystem.Instance.OnLoadOK(this.gameObject);
                                 UISystem.Instance.Backward(this.gameObject, null);
                             }
                             else
                             {
                                 Singleton<EndlessPalaceControl>.Instance.RequestAllKwHoly(delegate(int res3)
                                 {
                                    if (res3 == 1)
                                     {
                                         UISystem.Instance.OnLoadOK(this.gameObject);
                                         UISystem.Instance.Backward(this.gameObject, null);
                                     }
                                     else
                                     {
                                         Singleton<EndlessPalaceControl>.Instance.RequestAllKwHolyType(delegate(int res4)
                                     {
                                         if (res4 == 1)
                                         {
                                             UISystem.Instance.OnLoadOK(this.gameObject);
                                             UISystem.Instance.Backward(this.gameObject, null);
                                         }
                                         else
                                         {
                                             if (GameClient.Instance.m_strLanguage == "chs")
                                             {
                                                 mRoles[0].gameObject.SetActive(true);
                                                 mRoles[1].gameObject.SetActive(false);
                                             }
                                             else
                                             {
                                                 mRoles[0].gameObject.SetActive(false);
                                                 mRoles[1].gameObject.SetActive(true);
                                             }
                                             
                                             UISystem.Instance.OnLoadOK(this.gameObject);
                                             // The home view is built only after all five requests
                                             // succeed, so it reads EndlessPalaceData after every
                                             // load step.
                                             this.UpdateHomeDisplay();
                                         }
                                     });
                                     }
                                });
                             }
                         });
                     }
                });
                
            }
        }, false);
    }

    /// <summary>
    /// Rebuilds from scratch. Earlier level objects are destroyed and LevelDic is cleared before
    /// new ones are spawned, so repeated calls do not stack duplicates.
    /// </summary>
    public void UpdateHomeDisplay()
    {
        UpdateTopDisplay();
        foreach (KeyValuePair<int, PalaceLevel> pair in LevelDic)
        {
            Destroy(pair.Value.gameObject);
        }
        LevelDic.Clear();
        mLab_Time.text = Singleton<EndlessPalaceData>.Instance.ActivityTime;
        if (Singleton<EndlessPalaceData>.Instance.InChallenge)
        {
            mBtn_Holy.SetActive(true);
            mBtnBuyHp.SetActive(true);
            mBtnBuyEnergy.SetActive(true);
            mBtn_Start.SetActive(false);
            mBtn_HolyChoose.SetActive(false);
            mLab_Stage.text = Singleton<EndlessPalaceData>.Instance.LayerNow;
            // Slot i of mLevelParents is addressed directly, so it needs at least as many entries
            // as PalaceLevelDatas.
            for (int i = 0; i < Singleton<EndlessPalaceData>.Instance.PalaceLevelDatas.Length; i++)
            {
                PalaceLevelData levelData = Singleton<EndlessPalaceData>.Instance.PalaceLevelDatas[i];
                if (levelData != null)
                {
                    mLevelParents[i].gameObject.SetActive(true);
                    // Spawned under the slot and reset to zero position and unit scale, so it sits
                    // at the slot's origin.
                    GameObject leveObj = Instantiate(mLevelPre, mLevelParents[i]);
                    leveObj.name = "Level" + i;
                    leveObj.transform.localPosition = Vector3.zero;
                    leveObj.transform.localScale = Vector3.one;

                    PalaceLevel level = leveObj.GetComponent<PalaceLevel>();
                    level.Init(levelData);
                    LevelDic.Add(i, level);
                }
            }
        }
        else
        {
            mBtnBuyHp.SetActive(false);
            mBtn_Holy.SetActive(false);
            mBtnBuyEnergy.SetActive(false);
            mBtn_Start.SetActive(true);
            mBtn_HolyChoose.SetActive(true);
            // Outside a challenge the stage label is fixed to "0", and only the start and
            // holy-choose buttons are offered.
            mLab_Stage.text = "0";
        }
    }

    /// <summary>
    /// Refreshes only the resource labels; the purchase handlers call this instead of the full
    /// rebuild, since level objects are not affected.
    /// </summary>
    public void UpdateTopDisplay()
    {
        mLab_Ticket.text = Singleton<EndlessPalaceData>.Instance.GetTicketDisplay();
        mLab_HolySpirit.text = Singleton<EndlessPalaceData>.Instance.GetHolySpiritDisplay();
        mLab_LifePoint.text = Singleton<EndlessPalaceData>.Instance.GetLifePointDisplay();
        mLab_ActionPower.text = Singleton<EndlessPalaceData>.Instance.GetActionPowerDisplay();

        // Cash comes from UserData rather than EndlessPalaceData, so the purchase handlers deduct
        // it there directly.
        mLab_Deamo.text = UserData.Instance.Info.Cash.ToString();
    }

    /// <summary>
    /// Alpha change per second for the start button pulse.
    /// </summary>
    private float breathSpeed = 1f;
    private bool isLight = false;
    /// <summary>
    /// Pulses the start button while it is visible and no challenge is running: alpha falls to 0.2,
    /// rises to 1, and repeats. Example: with breathSpeed 1 at 60 frames per second, each frame
    /// moves alpha by about 0.0167, so one rise from 0.2 to 1 takes about 0.8 seconds. Alpha can
    /// pass a bound by one frame's step before the direction flips.
    /// </summary>
    void Update()
    {
        if (!Singleton<EndlessPalaceData>.Instance.InChallenge&& mBtn_Start.activeInHierarchy)
        {
            UISprite spr = mBtn_Start.GetComponentInChildren<UISprite>();
            UILabel lab=mBtn_Start.GetComponentInChildren<UILabel>();
            Color color = spr.color;
            if (color.a >= 1)
            {
                isLight = false;
            }
            else if (color.a <= 0.2f)
            {
                isLight = true;
            }
            if (isLight)
            {
                color = color + new Color(0, 0, 0, Time.deltaTime * breathSpeed);
            }
            else
            {
                color = color - new Color(0, 0, 0, Time.deltaTime * breathSpeed);
            }

            spr.color = color;
            // The label takes the sprite's whole color, not just its alpha.
            lab.color = color;
        }
    }

    /// <summary>
    /// Maps a level slot index to its spawned PalaceLevel, so UpdateHomeDisplay can destroy them on
    /// the next rebuild.
    /// </summary>
    Dictionary<int, PalaceLevel> LevelDic = new Dictionary<int, PalaceLevel>();

    public void OnClickedPalaceShop()
    {
        Singleton<EndlessPalaceControl>.Instance.ShowPalaceShop(transform).Init();
    }

    /// <summary>
    /// Fetches current holy data first. A result of 1 aborts; otherwise the chooser panel is
    /// created under the UI camera and initialized.
    /// </summary>
    public void OnClickedChooseShengwu()
    {
        UISystem.Instance.StartLoading(this.gameObject);
        Singleton<EndlessPalaceControl>.Instance.GetCurHolyData(1, delegate(int res)
        {
            UISystem.Instance.OnLoadOK(this.gameObject);
            if(res==1)
            {
                return;
            }
            Instantiate(mShengwuChoosePre, UISystem.Instance.uiCamera.transform).GetComponent<PanelChooseShengwu>().Init();
        });
        
    }

    /// <summary>
    /// Same pattern as the chooser but with request argument 3; the panel is placed at z -10 under
    /// the UI camera.
    /// </summary>
    public void OnClickedShengwu()
    {
        UISystem.Instance.StartLoading(this.gameObject);
        Singleton<EndlessPalaceControl>.Instance.GetCurHolyData(3, delegate(int res)
            {
                UISystem.Instance.OnLoadOK(this.gameObject);
                if (res == 1)
                {
                    return;
                }
                GameObject obj= Instantiate(mShengwuPre, UISystem.Instance.uiCamera.transform);
                obj.transform.localPosition = new Vector3(0, 0, -10);
                obj.GetComponent<PanelShengwu>().Init();
            }
        );
    }
    
    public void OnClickedRoleClose()
    {
        mRole.gameObject.SetActive(false);
    }

    public void OnClickedRole()
    {
         mRole.gameObject.SetActive(true);
    }

    public void OnClickedCardGroup()
    {
        UISystem.Instance.CreateWindow("GUI/CardGroup/CardGroup");
    }


    public void OnShopClickedClicked()
    {
        UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew");

    }

    /// <summary>
    /// Start flow: refresh holy data, then show a confirmation formatted with the counts of
    /// curHolyList and selHolyList. Button 0 opens the holy chooser; button 1 starts the run.
    /// </summary>
    public void OnClickedStart()
    {
        UISystem.Instance.StartLoading(this.gameObject);
        Singleton<EndlessPalaceControl>.Instance.GetCurHolyData(1, delegate(int res0)
            {
                UISystem.Instance.OnLoadOK(this.gameObject);
                if (res0 == 1)
                {
                    return;
                }
                string str = string.Format(LanguageSystem.Instance.IDTable.GetUIString("Palace_HolyChooseConfirm"),
                                Singleton<EndlessPalaceData>.Instance.curHolyList.Count,
                                Singleton<EndlessPalaceData>.Instance.selHolyList.Count);
                Singleton<EndlessPalaceControl>.Instance.ShowTipWindow("",
                    str, LanguageSystem.Instance.IDTable.GetUIString("Palace_HolyChoose"),
                    LanguageSystem.Instance.IDTable.GetUIString("Palace_StartRisk"), delegate(int clickevent)
                    {
                        if (clickevent == 0)
                        {
                            Instantiate(mShengwuChoosePre, UISystem.Instance.uiCamera.transform).GetComponent<PanelChooseShengwu>().Init();
                        }
                        else if (clickevent == 1)
                        {
                            UISystem.Instance.StartLoading(this.gameObject);
                            // After a successful start, main data is requested again with the flag
                            // true. A failure there closes the window; otherwise only the loading
                            // state is cleared.
                            Singleton<EndlessPalaceControl>.Instance.StartGame(delegate(int res)
                                {
                                    if (res == 1)
                                    {
                                        UISystem.Instance.OnLoadOK(this.gameObject);
                                        return;
                                    }
                                    Singleton<EndlessPalaceControl>.Instance.RequestMainData(delegate(int res1)
                                    {
                                        if (res1 == 1)
                                        {
                                            UISystem.Instance.OnLoadOK(this.gameObject);
                                            UISystem.Instance.Backward(this.gameObject, null);
                                            return;
                                        }
                                        UISystem.Instance.OnLoadOK(this.gameObject);
                                    }, true);
                                });
                        }
                    });
            });

    }
    /// <summary>
    /// Acts only during a challenge; outside one it returns before showing anything, even though
    /// the strings are looked up first.
    /// </summary>
    public void OnClickedReset()
    {
        string cancel = LanguageSystem.Instance.IDTable.GetUIString("cancel");
        string agree = LanguageSystem.Instance.IDTable.GetUIString("agree");
        string str = LanguageSystem.Instance.IDTable.GetUIString("StarExpeditioChizhi");
        if (!Singleton<EndlessPalaceData>.Instance.InChallenge)
        {
            return;
        }

        Singleton<EndlessPalaceControl>.Instance.ShowTipWindow("", str, cancel, agree, delegate(int r)
        {
            if (r == 0)//取消
            {
                return;
            }

            UISystem.Instance.StartLoading(this.gameObject);
            // Resets, then refreshes main data, with the same error handling as the start flow:
            // the window closes if the refresh returns 1.
            Singleton<EndlessPalaceControl>.Instance.ResetGame(delegate(int res)
                {
                    if (res == 1)
                    {
                        UISystem.Instance.OnLoadOK(this.gameObject);
                        return;
                    }

                    Singleton<EndlessPalaceControl>.Instance.RequestMainData(delegate(int res2)
                        {
                            UISystem.Instance.OnLoadOK(this.gameObject);
                            if (res2 == 1)
                            {
                                UISystem.Instance.Backward(this.gameObject, null);
                            }
                        }, true);
                });
        });
    }

    /// <summary>
    /// Unlike the request callbacks above, the purchase callbacks treat 0 as success. On success
    /// the cash drops by the price read before the request, and the stat rises by its buy amount,
    /// clamped to its maximum. Example: LifePoint_Now 8, LifePoint_BuyNum 5 and LifePoint_Max 10
    /// give 13, stored as 10.
    /// </summary>
    public void OnClickedBuyHP()
    {
        int price = Singleton<EndlessPalaceData>.Instance.LifePoint_Price;
        Singleton<EndlessPalaceControl>.Instance.OnBuyItem(9002, price, delegate(int res)
        {
            if (res == 0)
            {
                // Uses the price captured before the call, so the deduction matches the amount
                // sent with the purchase.
                UserData.Instance.Info.Cash -= price;
                Singleton<EndlessPalaceData>.Instance.LifePoint_Now += Singleton<EndlessPalaceData>.Instance.LifePoint_BuyNum;

                if (Singleton<EndlessPalaceData>.Instance.LifePoint_Now > Singleton<EndlessPalaceData>.Instance.LifePoint_Max)
                {
                    Singleton<EndlessPalaceData>.Instance.LifePoint_Now = Singleton<EndlessPalaceData>.Instance.LifePoint_Max;
                }
                UpdateTopDisplay();
            }
        });
    }

    /// <summary>
    /// Same purchase pattern applied to action power, with the ActionPower price, buy amount and
    /// maximum.
    /// </summary>
    public void OnClicekdBuyEnergy()
    {
        int price = Singleton<EndlessPalaceData>.Instance.ActionPower_Price;
        Singleton<EndlessPalaceControl>.Instance.OnBuyItem(9003, price, delegate(int res)
        {
            if (res == 0)
            {
                UserData.Instance.Info.Cash -= price;

                Singleton<EndlessPalaceData>.Instance.ActionPower_Now += Singleton<EndlessPalaceData>.Instance.ActionPower_BuyNum;

                if (Singleton<EndlessPalaceData>.Instance.ActionPower_Now > Singleton<EndlessPalaceData>.Instance.ActionPower_Max)
                {
                    Singleton<EndlessPalaceData>.Instance.ActionPower_Now = Singleton<EndlessPalaceData>.Instance.ActionPower_Max;
                }
                UpdateTopDisplay();
            }
        });
    }

    /// <summary>
    /// Same purchase pattern applied to tickets, with the Ticket price, buy amount and maximum.
    /// </summary>
    public void OnClickedBuyHicket()
    {
        int price = Singleton<EndlessPalaceData>.Instance.Ticket_Price;
        Singleton<EndlessPalaceControl>.Instance.OnBuyItem(9001, price, delegate(int res)
        {
            if (res == 0)
            {
                UserData.Instance.Info.Cash -= price;

                Singleton<EndlessPalaceData>.Instance.Ticket_Now += Singleton<EndlessPalaceData>.Instance.Ticket_BuyNum;

                if (Singleton<EndlessPalaceData>.Instance.Ticket_Now > Singleton<EndlessPalaceData>.Instance.Ticket_Max)
                {
                    Singleton<EndlessPalaceData>.Instance.Ticket_Now = Singleton<EndlessPalaceData>.Instance.Ticket_Max;
                }
                UpdateTopDisplay();
            }
        });
    }

    public void OnClickedBuyDiamo()
    {
        Singleton<EndlessPalaceControl>.Instance.BuyDiamo();
    }

    public void OnClickedRank()
    {
        UISystem.Instance.CreateWindow("GUI/EndlessPalace/PalaceRank");
    }

    public void OnClickedSelfClose()
    {
        UISystem.Instance.Backward(this.gameObject);
    }
}
