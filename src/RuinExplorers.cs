/*
 * Drives the explorers mode main screen. Loading, and every return from a battle, calls Enter,
 * which fetches the mode state; ShowInfo then lets ExplorersController decode it, fills the point,
 * energy and date labels, and rebuilds one theme button per known skill. A battle opens the battle
 * window with the content's current id and, on its result, queues the bonus awards into BonusShow
 * before reloading. Energy purchases are confirmed with the controller's price, and the new values
 * are written back to it.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The theme mode
/// </summary>
public class RuinExplorers : UIWindow
{
    public ExplorersContent m_scriptContent;
    public GameObject m_objDescription;

    public UILabel m_labelPoint;
    public UILabel m_labelEmergy;
    public UILabel m_labelTime;
    public UILabel m_exchangeDate;

    public GameObject m_objTheme;
    public Transform m_tranThemeGrid;

    public GameObject m_objInstraction;

    public GameObject[] m_roles;
    public UIButtonMessage m_buttonBattle;
   
    protected override void OnLoad(UISystem.Navigation op)
    {
        Enter();
    }

    protected override void OnRefresh(UISystem.Navigation op)
    {
        base.OnRefresh(op);
     
        m_labelPoint.text = ExplorersController.Instance.ValidPoint;
        m_labelEmergy.text = ExplorersController.Instance.Energy + "/200";

        // Re-enables the battle button that OnClickBattle disabled, so returning to this window
        // allows another battle.
        m_buttonBattle.enabled = true;
    }

    void Enter()
    {
        UISystem.Instance.StartLoading(gameObject);
        GameServer.Instance.Request("SecretLand.php?do=Default", new WWWForm(), ShowInfo);
    }

    //show information
    void ShowInfo(GameServer.Response req)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (!req.Success) { return; }

        if (GameClient.Instance.m_strLanguage == "chs")//judge host language is Chinese / English
        {
            // The first role object is for "chs" and the second for "en"; any other language
            // leaves both unchanged.
            m_roles[0].SetActive(true);
            m_roles[1].SetActive(false);
        }
        else if (GameClient.Instance.m_strLanguage == "en")
        {
            m_roles[0].SetActive(false);
            m_roles[1].SetActive(true);
        }


        ExplorersController.Instance.DecodeJson(req.Data, Init);//save json, energy/points/themes/activity end date
        
        m_labelPoint.text = ExplorersController.Instance.ValidPoint;
        m_labelEmergy.text = ExplorersController.Instance.Energy + "/200";

        m_labelTime.text = LanguageSystem.Instance.IDTable.GetUIString("Misterioso_FightingEnd") + ExplorersController.Instance.FightOverDate;
        m_exchangeDate.text= LanguageSystem.Instance.IDTable.GetUIString("Misterioso_ExchangeEnd") + ExplorersController.Instance.OverDate;

        MissionTheme[] themes = ExplorersController.Instance.MissionTheme;

        // Old theme buttons are removed first, so a reload after a battle does not duplicate them.
        ClearTheme();
        for (int i = 0; i < themes.Length; ++i)
        {
           
            SkillData skill = Singleton<SkillDataBase>.Instance.GetSkillData(themes[i].SkillId);

            // Themes whose skill id has no SkillData get no button.
            if (skill != null)
            {
                GameObject obj = Instantiate(m_objTheme, m_tranThemeGrid);//initialization theme start

                obj.GetComponentInChildren<UILabel>().text = skill.Name;
                obj.GetComponent<ExplorersThemeItem>().SkillID = themes[i].SkillId;
                obj.GetComponent<ExplorersThemeItem>().callback = OnClickSkill;
            }
        }
         // repositionNow lets the UIGrid lay the new buttons out on its next update.
         m_tranThemeGrid.GetComponent<UIGrid>().repositionNow = true;
    }

    void ClearTheme()
    {
        if (m_tranThemeGrid.childCount < 1) { return; }

        // Destroy is deferred to the end of the frame, so indexing the children stays valid;
        // DetachChildren then empties the grid at once, so ShowInfo adds to an empty parent.
        for (int i = 0; i < m_tranThemeGrid.childCount; i++)
        {
            Destroy(m_tranThemeGrid.GetChild(i).gameObject);
        }

        m_tranThemeGrid.DetachChildren();
    }

    void OnClickSkill(string skillId)
    {
        SkillData skill = Singleton<SkillDataBase>.Instance.GetSkillData(skillId);
        m_objDescription.SetActive(true);
        m_objDescription.GetComponent<ExplorersSkillDetails>().Init(skill);
    }

    /// <summary>
    /// Passed to DecodeJson as the callback that initialises the content panel.
    /// </summary>
    void Init()
    {
        m_scriptContent.Init();
    }

    void Backward()
    {
        UISystem.Instance.Backward(gameObject, null);
    }

    void OnRanking()
    {
        UISystem.Instance.CreateWindow("GUI/RuinExplorers/ExplorersRanking", (layer) => { });
    }

    async void OnClickBattle()
    {
        // The current id is read before the await, and the button stays disabled until OnRefresh,
        // so repeated clicks do not open more battle windows.
        string id = m_scriptContent.GetCurrentID();

        m_buttonBattle.enabled = false;
        UIWindow objBattle = await UISystem.Instance.CreateWindow("GUI/Battle/BattleGround");

        BattleGroundBase ground = objBattle.GetComponent<BattleGroundBase>();

        ground.StartExplorersBattle(id, OnBattleResult);
    }

    private void OnBattleResult(bool bWin, LitJson.JsonData result)
    {
        // A null result skips both the bonus display and the reload through Enter.
        if (result == null) { return; }

        Queue<JsonData> awardArray = new Queue<JsonData>();

        if (result.Contains("Bonus"))
        {
            awardArray.Enqueue(result["Bonus"]["award"]);
        }
        while (awardArray.Count > 0)
        {

            var dropInfo = awardArray.Dequeue();
            // Only the Bonus award array is queued, so the loop runs at most once; an empty or
            // null array adds nothing.
            if (dropInfo == null || dropInfo.Count == 0) continue;
            for (int i = 0; i < dropInfo.Count; i++)
            {
                string key = "";
                // For AwardValue 123 and AwardNum 5, the keys by type are: 4 gives "Card_123", 7
                // gives "CardChip_123_5", 10 gives "Prop_123&5" and 13 gives "DragonGlass_123".
                // Any other type leaves the key empty and is skipped.
                int awardType = int.Parse(dropInfo[i]["AwardType"].ToString());
                if (awardType == 4)
                {
                    key = "Card";
                    key += "_" + dropInfo[i]["AwardValue"].ToString();
                }
                else if (awardType == 7)
                {
                    key = "CardChip";
                    key += "_" + dropInfo[i]["AwardValue"].ToString();
                    key += "_" + dropInfo[i]["AwardNum"].ToString();
                }
                else if (awardType == 10)
                {
                    key = "Prop";
                    key += "_" + dropInfo[i]["AwardValue"].ToString();
                    key += "&" + dropInfo[i]["AwardNum"].ToString();
                }
                else if (awardType == 13)
                {
                    key = "DragonGlass";
                    key += "_" + dropInfo[i]["AwardValue"].ToString();
                }
                if (!string.IsNullOrEmpty(key))
                {
                    BonusShow.AddBonus(key);
                }
            }
        }
        BonusShow.Show(null);
        Enter();
    }

    void OnClickBuyEnergy()
    {
        int times = ExplorersController.Instance.EnergyTimes;

        string buyPrice = ExplorersController.Instance.Price;

        // With no purchases left, an error box is shown and no confirmation is offered.
        if (times <= 0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                (layer) =>
                {
                    layer.GetComponent<AlphaBox>().Init("Explorers_BuyEnergy_Error", "dialog_sclose");
                });
            return;
        }
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelRechargeBoxPrefab",
            (layer) =>
            {
                AgreeCancelRechargeBox box = layer.GetComponent<AgreeCancelRechargeBox>();

                box.Init("Explorers_BuyEnergy", new string[] { buyPrice });

                box.SetCallback(
                    (int i) =>
                    {
                        // Only a callback value of 1 sends the purchase request; any other value
                        // closes without buying.
                        if (i == 1)
                        {
                            UISystem.Instance.StartLoading(gameObject);
                            GameServer.Instance.Request("/SecretLand.php?do=BuyEnergy", null, Onbuyenergy);
                        }
                    });
            });
    }
    void Onbuyenergy(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (!res.Success) { return; }

        string CurrentEnergy = res.Data["Energy"].ToString();//Current energy, out of 200
        int Times = int.Parse(res.Data["EnergyTimes"].ToString());//Purchases left today
        string price = res.Data["Price"].ToString();

        // The response values are written back to the controller, so the next purchase reads the
        // new count and price.
        ExplorersController.Instance.SetEnergy(Times, price, CurrentEnergy);
        m_labelEmergy.text = CurrentEnergy + "/200";
    }
    void OnClickShowReward()
    {
        UISystem.Instance.CreateWindow("GUI/RuinExplorers/ExplorersAward", (layer) => { });
    }
    void OnIntroduce()
    {
        m_objInstraction.SetActive(true);
    }
    void OnIntroduceClose()
    {
        m_objInstraction.SetActive(false);
    }
    void OnCardGroup()
    {
        UISystem.Instance.CreateWindow("GUI/CardGroup/CardGroup");
    }

    void OnPauseReward()
    {
        UISystem.Instance.CreateWindow("GUI/RuinExplorers/ExplorersPointExchange");
    }

    void OnStrengthAdditionClick()
    {
        UISystem.Instance.CreateWindow("GUI/RuinExplorers/ExplorersAddition", (layer) => {
            // The strength button passes 2 and the score button passes 1.
            layer.GetComponent<ExplorersAddition>().Init(2);
        });
    }

    void OnScoreAdditionClick()
    {
        UISystem.Instance.CreateWindow("GUI/RuinExplorers/ExplorersAddition", (layer) => {
            layer.GetComponent<ExplorersAddition>().Init(1);
        });
    }
}
