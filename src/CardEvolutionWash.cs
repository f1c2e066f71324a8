/*
 * Runs a two-mode card screen: evolution upgrades a main card by spending one material card, and
 * wash rerolls the skill of an already evolved card. init loads the star limit and the wash
 * settings from the server. The player picks a main card and then one material card through
 * SelectBase windows, filtered by OnCanShow_Select and OnCanShow_Material, and SetStrengthenOpData
 * checks both picks and draws them. Preview, evolve and wash requests post both ids; on success
 * each handler deducts coins, updates the card and starts the enchant animation. OnEnchantOver
 * sets a flag, and the next Refresh reads the snapshot of old values to show the result window.
 */
using UnityEngine;
using System.CodeDom;
using DG.Tweening;
using P31;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

//卡片强化类
public class CardEvolutionWash : MonoBehaviour 
{

    /// <summary>
    /// Parents under which showLeftElement and showRightElement place the cloned card views for the
    /// main card and the material card.
    /// </summary>
    public Transform	        m_CardparentLeft;
    public Transform	        m_CardparentRight;
    /// <summary>
    /// Prefab cloned for both card slots; each clone's UICardElement receives the user card id and
    /// level.
    /// </summary>
    public GameObject	        m_objCardElement;
    public GameObject	        m_objRuneElement;
    /// <summary>
    /// Detail panels for each slot; the clear methods hide them and the show methods turn them on
    /// only after a card is placed.
    /// </summary>
    public GameObject           m_objCardLeftDetails;
    public GameObject           m_objCardRightDetails;
    public GameObject           m_objMaterialCard;
    public UIGrid               m_MaterialCardGrid;
    public GameObject           m_objExpLine;
    public UISprite             m_uisprExpRed;
    public UILabel              m_uilabLevel;
    public UILabel              m_labeExpNum;
    public UILabel              m_uilabCoin;
    public UILabel              m_uilabPrice;

    private float               m_f32Price = 0;
    private int                 m_n32LegionExpAdd;

    private GameObject          m_pobjLeftElement   = null;
    private GameObject          m_pobjRightElement  = null;

    /// <summary>
    /// m_SelectData holds the main card's user card id at index 0, and m_MaterialData holds the
    /// material card; requests go out only when the material list has exactly one entry.
    /// </summary>
    private SelectElementData m_SelectData      = new SelectElementData();
    private SelectElementData m_MaterialData    = new SelectElementData();

	//	Control components

	public UIButton             btn_strengthen;
    /// <summary>
    /// With btn_strengthen above, these are the action buttons; showLeftElement in wash mode,
    /// OnEvolution and OnWash each leave exactly one of the four active.
    /// </summary>
    public UIButton	            btn_wash;
    public UIButton				btn_evolution;
    public UIButton				btn_canSelectSkills;
    /// <summary>
    /// OnEvolution shows tex_evoCard and OnWash shows tex_washCard, so only the texture for the
    /// current mode is visible.
    /// </summary>
    public UITexture            tex_evoCard;
    public UITexture            tex_washCard;

    /// <summary>
    /// Mode tabs recolored by setFlagStatus; each must have children named "txt" with a UITexture
    /// and "Checkmark" with a UISprite.
    /// </summary>
    public UIButton btn_evo_flag;
    public UIButton btn_wash_flag;
    /// <summary>
    /// Localised labels whose string ids setFlagStatus swaps between the evolution and wash keys.
    /// </summary>
    public StringIDLabel lb_needCoin;
    public StringIDLabel lb_number;

	//	Visual components

	public StringIDLabel m_coins;
    public StringIDLabel m_skillName;
    public StringIDLabel m_washLevel;
    public StringIDLabel m_washTime;

	//	Object elements

    private int m_nWashSelectNum = int.MaxValue;
    /// <summary>
    /// Wash count of the card on the left, compared with m_nWashSelectNum. That limit starts at
    /// int.MaxValue and changes only when RNetSkillSetting stores the server's WashTime, so skill
    /// selection can't open before that reply. Example: limit 5 and a card washed 5 times gives the
    /// select-skill button instead of the wash button.
    /// </summary>
    private int m_nWashNum;
    /// <summary>
    /// Value from the skill settings reply, passed unchanged to StrengthenSetSkill.Init.
    /// </summary>
    private int m_nRefreshCashs;

    /// <summary>
    /// True for evolution and false for wash; it picks the card filters, the preview Type field,
    /// the button set and which result window variant is built.
    /// </summary>
    private bool m_bIsEvolution = true;
    private bool m_bIsSelSkill = false;

    /// <summary>
    /// Cache of the last preview or operation result; null skill means nothing is cached, and
    /// OnButtonPreview then asks the server. clearLeftElement resets all three, because they belong
    /// to the main card.
    /// </summary>
    private string m_strSkillNew;
    private string m_strCoins;
    private string m_strSkillLevel;
    /// <summary>
    /// Highest star allowed, from the getcolor reply; it stays 0 until then, so every card with a
    /// star above 0 is filtered out of both selection lists.
    /// </summary>
    private int m_n32MaxStar;

    /// <summary>
    /// Snapshot of the card id, its old skill and its wash count, taken before UserData.UpdateCard
    /// changes the card; ShowEnchantResultWindow reads it after the animation.
    /// </summary>
    private string pendingShowCardId = "";
    private string skillOld;
    private int washTime;

    /// <summary>
    /// Set by OnEnchantOver and cleared by the next Refresh, which then shows the result window
    /// instead of rebuilding the slots.
    /// </summary>
    bool isEnchantOver = false;


    /// <summary>
    /// Active only in wash mode: OnWash turns it on and OnEvolution turns it off.
    /// </summary>
    public GameObject m_pobjEvoObj;

    /// <summary>
    /// Tips1 is shown in evolution mode and Tips2 in wash mode.
    /// </summary>
    public GameObject m_pobj_Tips1;
    public GameObject m_pobj_Tips2;

    /// <summary>
    /// Static copy of the current mode, written only by setFlagStatus, so it can be read without a
    /// reference to this component.
    /// </summary>
    public static bool isEvo;

    /// <summary>
    /// Puts the screen into evolution mode and starts two independent requests: the star limit
    /// (RNetColor) and the wash settings (RNetSkillSetting). The code assumes no order between the
    /// two replies.
    /// </summary>
    public void init()
    {

        btn_canSelectSkills.gameObject.SetActive(false);
        m_bIsEvolution = true;
        int n32Type = 0;    //card
        // Sends type 0 to every child script that has OnMsgType; DontRequireReceiver keeps this
        // from raising an error when no child handles it.
        gameObject.BroadcastMessage("OnMsgType", n32Type, SendMessageOptions.DontRequireReceiver);

        GameServer.Instance.Request("evolution.php?do=getcolor", null, RNetColor);
        GameServer.Instance.Request("evolution.php?do=GetSetSkillSetting", null, RNetSkillSetting);
        setFlagStatus(true);
        btn_strengthen.gameObject.SetActive(false);
    }

	public  void Refresh()
	{
		//	If restoring from enchantment process, show the window
		//	and skip animations.

		if (isEnchantOver)
		{
			// The flag is cleared before the window opens so the result shows once; the Refresh
			// after that rebuilds the slots as usual.
			isEnchantOver = false;
			ShowEnchantResultWindow(); return;
		}
		// Runs first so the count checks below see the selections after validation; an invalid
		// main or material card has already been removed, so no preview is sent for it.
		SetStrengthenOpData();

        if (m_SelectData.m_strIDs.Count > 0 && m_MaterialData.m_strIDs.Count > 0)
        {
            // SendPreview started the loading overlay, so the callback must call OnLoadOK on both
            // success and failure. If SendPreview rejects the input, it never calls the callback.
            SendPreview((GameServer.Response ret) =>
            {
                UISystem.Instance.OnLoadOK(gameObject);
                if (ret.Success == true)
                {
                    m_strSkillNew = ret.Data["SkillNew"].ToString();
                    m_strCoins = ret.Data["Coins"].ToString();
                    m_strSkillLevel = ret.Data["SkillLevel"].ToString();

                    m_coins.text = m_strCoins;
                    m_washLevel.text = m_strSkillLevel;
                }
                else
                {
                    // A failed preview clears the cache, so a later OnButtonPreview asks the
                    // server again instead of showing stale values.
                    m_strSkillNew = null;
                    m_strCoins = null;
                    m_strSkillLevel = null;
                }
            });
        }
    }

    //--------------------------------------------------------------------
    private void RNetColor(GameServer.Response ret)
    {
        // On success stores the star limit and asks UserData for the user's card group. On failure
        // it closes the loading overlay and leaves the screen.
        if (ret.Success == true)
        {
            m_n32MaxStar = int.Parse(ret.Data["Color"].ToString());
            UserData.Instance.RequestUserCardGroup();
        }
        else
        {
            UISystem.Instance.OnLoadOK(base.gameObject);
            UISystem.Instance.Backward(base.gameObject);
        }
    }

    private void RNetSkillSetting(GameServer.Response ret)
    {
        // A failed reply leaves m_nWashSelectNum at int.MaxValue and m_nRefreshCashs at 0, so the
        // skill selection path stays closed.
        if (ret.Success == true)
        {
            m_nWashSelectNum = int.Parse(ret.Data["WashTime"].ToString());
            m_nRefreshCashs = int.Parse(ret.Data["RefreshCash"].ToString());
        }
    }

    //--------------------------------------------------------------------
    private void OnGetUserCardGroup(GameServer.Response ret)
    {
        // Closes the loading overlay in every case, and leaves the screen on a network error or a
        // failed reply.
        UISystem.Instance.OnLoadOK(base.gameObject);
        if (ret.NetError == true || ret.Success == false)
        {
            UISystem.Instance.Backward(base.gameObject);
            return;
        }
    }

    //--------------------------------------------------------------------
    public void SetStrengthenOpData()
    {
        // Rebuilds both slots from the current selections. Clearing first also drops the cached
        // preview, so any change of selection calls for a new preview.
        clearLeftElement();
        clearRightElement();

        if (m_SelectData.m_strIDs.Count > 0)
        {
            UserCardInfo userCard = null;
            // The full card list is used when present, and the card group only when it is not.
            if (UserData.Instance.Cards != null)
            {
                userCard = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);
            }
            else if (UserData.Instance.CardGroup != null)
            {
                userCard = UserData.Instance.CardGroup.GetUserCardInfo(m_SelectData.m_strIDs[0]);
            }
            // An unknown main card logs and returns with both slots empty but the selection lists
            // untouched.
            if (userCard == null)
            {
                DebugLog.LogError("userCard == null");
                return;
            }
			// Evolution needs a card at or above CardData.MaxLevel that is not yet evolved; wash
			// needs an evolved card. Example: in evolution mode, a card one level below the
			// maximum clears both lists and leaves both slots empty.
			if (m_bIsEvolution) {
				if (userCard.Level < CardData.MaxLevel || userCard.Evolution) {
					m_SelectData.m_strIDs.Clear ();
					m_MaterialData.m_strIDs.Clear ();
					return;
				}
			} 
			if(!m_bIsEvolution && !userCard.Evolution){
				m_SelectData.m_strIDs.Clear ();
				m_MaterialData.m_strIDs.Clear ();
				return;
			}

            showLeftElement(userCard);

            // The main card can't also be its own material, so it is removed from the material
            // list.
            if (m_MaterialData.m_strIDs.Contains(m_SelectData.m_strIDs[0]))
            {
                m_MaterialData.m_strIDs.Remove(m_SelectData.m_strIDs[0]);
            }
            // More than one material is not accepted: this logs and returns, leaving the right
            // slot empty and the list unchanged.
            if (m_MaterialData.m_strIDs.Count > 1)
            {
                DebugLog.LogError("have err..card Evolution Wash");
                return;
            }
            else if (m_MaterialData.m_strIDs.Count == 1)
            {
                UserCardInfo userMaterialCard = null;
                if (UserData.Instance.Cards != null)
                {
                    userMaterialCard = UserData.Instance.Cards.GetUserCardInfo(m_MaterialData.m_strIDs[0]);
                }
                else if (UserData.Instance.CardGroup != null)
                {
                    userMaterialCard = UserData.Instance.CardGroup.GetUserCardInfo(m_MaterialData.m_strIDs[0]);
                }
                if (userMaterialCard == null)
                {
                    // A material id with no card data is dropped from the list, so Refresh sends
                    // no preview.
                    DebugLog.LogError("userCard == null: " + m_MaterialData.m_strIDs[0]);
                    m_MaterialData.m_strIDs.Clear();
                    return;
                }
                // For a main card of race "5", the material must share its CardId or be card
                // "6004"; for race "6", the same CardId or "6005"; for other races, the same
                // CardId or one of "6001", "6002" or "6003". Otherwise the material is dropped.
                // Stars are not compared here; OnCanShow_Material compares them.
                if (userCard.BaseCard.Race == "5")
                {
                    if (userMaterialCard.CardId != userCard.CardId && userMaterialCard.CardId != "6004")
                    {
                        m_MaterialData.m_strIDs.Clear();
                        return;
                    }
                }
                else if (userCard.BaseCard.Race == "6")
                {
                    if (userMaterialCard.CardId != userCard.CardId && userMaterialCard.CardId != "6005")
                    {
                        m_MaterialData.m_strIDs.Clear();
                        return;
                    }
                }
                else
                {
                    if (userMaterialCard.CardId != userCard.CardId && userMaterialCard.CardId != "6001" && userMaterialCard.CardId != "6002" && userMaterialCard.CardId != "6003")
                    {
                        m_MaterialData.m_strIDs.Clear();
                        return;
                    }
                }

                //just show one card
                //刷新右侧卡片
                showRightElement(userMaterialCard);
            }
            else//Num == 0 材料为空
            {
                // No material was chosen, so only the main card is drawn.
                m_MaterialData.m_strIDs.Clear();
            }

        }
        else
        {
            // Nothing is selected as main card, so any material choice is dropped too.
            m_SelectData.m_strIDs.Clear();
            m_MaterialData.m_strIDs.Clear();
        }
    }



    void clearLeftElement()
    {
        // Hides the left panel and destroys the clone. The show methods don't destroy an old
        // clone, so this must run before the slot is filled again.
        m_objCardLeftDetails.SetActive(false);
        if (m_pobjLeftElement != null)
        {
            Destroy(m_pobjLeftElement);
            m_pobjLeftElement = null;
        }

        m_coins.text = "";
        m_washLevel.text = "";
        m_strSkillNew = null;
        m_strCoins = null;
        m_strSkillLevel = null;
    }

    void clearRightElement()
    {
        // Also empties the skill name and wash count labels, which showLeftElement fills in wash
        // mode.
        m_objCardRightDetails.SetActive(false);
        if (m_pobjRightElement != null)
        {
            Destroy(m_pobjRightElement);
            m_pobjRightElement = null;
        }

        m_skillName.text = "";
        m_washTime.text = "";
    }

    //左侧卡片
    void showLeftElement(UserCardInfo usercardInfo)
    {
        // A null card leaves the slot hidden and m_pobjLeftElement null.
        if (usercardInfo == null)
        {
            return;
        }
        m_objCardLeftDetails.SetActive(true);

        // The clone is stored in m_pobjLeftElement so clearLeftElement and
        // OnGUIClickDefDetailsLeft can find it later.
        GameObject newcardObj = Instantiate(m_objCardElement);
        m_pobjLeftElement = newcardObj;
        newcardObj.transform.parent = m_CardparentLeft;
        newcardObj.transform.localPosition = new Vector3(0f, 0.0f, -1.0f);
        newcardObj.transform.localScale = new Vector3(1f, 1f, 1f);
        newcardObj.name = "CardElement_" + usercardInfo.UserCardId;
        UICardElement element = newcardObj.GetComponent<UICardElement>();
        element.setCard(usercardInfo.UserCardId, usercardInfo.Level, false, false);
        // Only in wash mode are the skill and wash count shown and the action button chosen; in
        // evolution mode the buttons set by OnEvolution stay as they are.
        if (!m_bIsEvolution)//Wash
        {
            // The skill name is shown only when the card has a skill id that SkillDataBase can
            // resolve; otherwise the label stays empty from clearRightElement.
            if (!string.IsNullOrEmpty(usercardInfo.SkillNew) && Singleton<SkillDataBase>.Instance.GetSkillData(usercardInfo.SkillNew) != null)
            {
                m_skillName.text = Singleton<SkillDataBase>.Instance.GetSkillData(usercardInfo.SkillNew).Name;
            }
            m_nWashNum = int.Parse(usercardInfo.WashTime.ToString());
            m_washTime.text = m_nWashNum.ToString();

            // Once the wash count reaches the server limit, only the select-skill button is
            // offered; below it, only the wash button. With the limit still at int.MaxValue, the
            // wash button is always chosen.
            if (m_nWashNum >= m_nWashSelectNum)
            {
                btn_canSelectSkills.gameObject.SetActive(true);
                btn_strengthen.gameObject.SetActive(false);
                btn_wash.gameObject.SetActive(false);
                btn_evolution.gameObject.SetActive(false);
            }
            else
            {
                btn_canSelectSkills.gameObject.SetActive(false);
                btn_strengthen.gameObject.SetActive(false);
                btn_wash.gameObject.SetActive(true);
                btn_evolution.gameObject.SetActive(false);
            }
        }
    }

    //右侧卡片
    void showRightElement(UserCardInfo usercardInfo)
    {
        // Same steps as showLeftElement for the material slot, but without any skill or button
        // handling.
        if (usercardInfo == null)
        {
            return;
        }
        m_objCardRightDetails.SetActive(true);

        GameObject newcardObj = Instantiate(m_objCardElement);
        m_pobjRightElement = newcardObj;
        newcardObj.transform.parent = m_CardparentRight;
        newcardObj.transform.localPosition = new Vector3(0f, 0.0f, -1.0f);
        newcardObj.transform.localScale = new Vector3(1f, 1f, 1f);
        newcardObj.name = "CardElement_" + usercardInfo.UserCardId;
        UICardElement element = newcardObj.GetComponent<UICardElement>();
        element.setCard(usercardInfo.UserCardId, usercardInfo.Level, false, false);
    }


    //查看左侧卡片
    void OnGUIClickDefDetailsLeft()
    {
        // Opens the detail window for the left clone's card id; does nothing while the slot is
        // empty.
        if (m_pobjLeftElement != null)
        {
            UICardElement element = m_pobjLeftElement.GetComponent<UICardElement>();
            CardRuneDetailsWindow.ShowUserCard(element.cardId, CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
        }
    }

    //查看右侧卡片
    void OnGUIClickDefDetailsRight()
    {
        // Same as the left detail handler, for the material slot.
        if (m_pobjRightElement != null)
        {
            UICardElement element = m_pobjRightElement.GetComponent<UICardElement>();
            CardRuneDetailsWindow.ShowUserCard(element.cardId, CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
        }
    }


    //--------------------------------------------------------------------
    //选择卡片
    void OnClickSelectCard()
    {
        // Shows the loading overlay and opens the selection window 0.5 seconds later through
        // GameClient.NextTick.
        UISystem.Instance.StartLoading(this.gameObject);
        GameClient.Instance.NextTick(delegate ()
        {
            UISystem.Instance.CreateWindow("GUI/StrengthenRoom/SelectBase", delegate (UIWindow layer)
            {
                SelectBase selectBase = layer.GetComponent<SelectBase>();
                // Hands over the shared m_SelectData with OnCanShow_Select as the filter;
                // SetStrengthenOpData later reads its m_strIDs.
                m_SelectData.m_IsCanSelectCallback = null;
                m_SelectData.m_IsCanShowCallback = OnCanShow_Select;
                selectBase.Init(m_SelectData, false, true, SelectBase.InterfaceType.eCard, null);
            });
        }, 0.5f);
    }

    //选择材料卡片
    void OnClickSelectMaterial()
    {

        // A material can only be chosen after a main card, because OnCanShow_Material judges each
        // candidate against the main card.
        if (m_SelectData.m_strIDs.Count == 0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("evoNoTarget");
            });
            return;
        }
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/SelectBase", delegate (UIWindow layer)
        {
            SelectBase selectBase = layer.GetComponent<SelectBase>();
            m_MaterialData.m_IsCanSelectCallback = null;
            m_MaterialData.m_IsCanShowCallback = OnCanShow_Material;
            selectBase.Init(m_MaterialData, false, false, SelectBase.InterfaceType.eCard, null);
        });
    }

    //--------------------------------------------------------------------
    void OnClickBackButton()
    {
        UISystem.Instance.Backward(this.gameObject);
    }

    //--------------------------------------------------------------------
    void OnButtonEvolution()
    {
        // Routes the single action button. Evolution mode sends the evolve request. Wash mode
        // opens the skill picker once the wash count reaches the limit, and otherwise sends the
        // wash request.
        if (m_bIsEvolution)
        {
            m_bIsSelSkill = false;
            OnButtonEvolutionCard();
        }
        else
        {
            if (m_nWashNum >= m_nWashSelectNum)
            {
                m_bIsSelSkill = true;
                OnButtonWashSelSkill();
            }
            else
            {
                m_bIsSelSkill = false;
                OnButtonWashCard();
            }

        }
    }

    //--------------------------------------------------------------------
    void OnButtonPreview()
    {
        // Shows the result window in preview form (last argument true), so the player sees the
        // outcome before committing.
        if (m_SelectData.m_strIDs.Count == 0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("evoNoTarget");
            });
            return;
        }
        // A cached preview from Refresh or an earlier call is reused without a new request.
        if (string.IsNullOrEmpty(m_strSkillNew) == false)
        {
            // This path reads only UserData.Cards, with no fallback to the card group as in
            // SetStrengthenOpData.
            UserCardInfo usercardInfo = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);
            UISystem.Instance.CreateWindow("GUI/StrengthenRoom/StrengthenResult", delegate (UIWindow layer)
            {
                StrengthenResult strengthenResult = layer.GetComponent<StrengthenResult>();
                if (m_bIsEvolution)//Evolution
                {
                    strengthenResult.InitEvolutionCard(usercardInfo.UserCardId, m_strSkillNew, m_strSkillLevel, usercardInfo.SkillNew, usercardInfo.WashTime, true);
                }
                else//Wash
                {
                    strengthenResult.InitWashCard(usercardInfo.UserCardId, m_strSkillNew, m_strSkillLevel, usercardInfo.SkillNew, usercardInfo.WashTime, true);
                }
            });
        }
        else
        {
            // With nothing cached, it asks the server, caches the reply, then opens the same
            // window; on failure only the loading overlay is closed.
            SendPreview((GameServer.Response ret) =>
            {
                DebugLog.Log("PreviewCard " + ret.ToJson());
                UISystem.Instance.OnLoadOK(base.gameObject);
                if (ret.Success == true)
                {
                    UserCardInfo usercardInfo = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);

                    m_strSkillNew = ret.Data["SkillNew"].ToString();
                    m_strCoins = ret.Data["Coins"].ToString();
                    m_strSkillLevel = ret.Data["SkillLevel"].ToString();

                    UISystem.Instance.CreateWindow("GUI/StrengthenRoom/StrengthenResult", delegate (UIWindow layer)
                    {
                        StrengthenResult strengthenResult = layer.GetComponent<StrengthenResult>();
                        if (m_bIsEvolution)//Evolution
                        {
                            strengthenResult.InitEvolutionCard(usercardInfo.UserCardId, m_strSkillNew, m_strSkillLevel, usercardInfo.SkillNew, usercardInfo.WashTime, true);
                        }
                        else//Wash
                        {
                            strengthenResult.InitWashCard(usercardInfo.UserCardId, m_strSkillNew, m_strSkillLevel, usercardInfo.SkillNew, usercardInfo.WashTime, true);
                        }
                    });
                }
            });
        }
    }

   

    /// <summary>
    /// Posts the main and material ids with Type 1 for evolution or 2 for wash to the Preview
    /// endpoint. Each check that fails shows a message box and returns before StartLoading, so the
    /// callback runs only for a request that was actually sent.
    /// </summary>
    private void SendPreview(Action<GameServer.Response> callback)
    {
        if (m_SelectData.m_strIDs.Count == 0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("evoNoTarget");
            });
            return;
        }
        // Exactly one material is needed; zero or several give the "rushNoStuff" message.
        if (m_MaterialData.m_strIDs.Count != 1)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("rushNoStuff");
            });
            return;
        }

        UISystem.Instance.StartLoading(base.gameObject);

        WWWForm form = new WWWForm();
        form.AddField("UserCardId2", m_MaterialData.m_strIDs[0]);
        form.AddField("UserCardId1", m_SelectData.m_strIDs[0]);
        form.AddField("Type", m_bIsEvolution?1:2);//1Evolution 2Wash

        GameServer.Instance.Request("evolution.php?do=Preview", form, callback);
    }

    //--------------------------------------------------------------------
    void OnButtonEvolutionCard()
    {
        // Makes the same checks as SendPreview, then posts both ids to "evolution.php?" with no do
        // parameter and no Type field; OnAckEvolutionCard handles the reply.
        if (m_SelectData.m_strIDs.Count == 0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("evoNoTarget");
            });
            return;
        }
        if (m_MaterialData.m_strIDs.Count != 1)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("rushNoStuff");
            });
            return;
        }
        UISystem.Instance.StartLoading(base.gameObject);

        WWWForm form = new WWWForm();
        form.AddField("UserCardId2", m_MaterialData.m_strIDs[0]);
        form.AddField("UserCardId1", m_SelectData.m_strIDs[0]);

        GameServer.Instance.Request(
            "evolution.php?",
            form,
            new Action<GameServer.Response>(OnAckEvolutionCard)
        );
    }

    //--------------------------------------------------------------------
    void OnButtonWashCard()
    {
        // Same checks as the evolve request, but posts to the Wash endpoint with OnAckWashCard as
        // the handler.
        if (m_SelectData.m_strIDs.Count == 0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("evoNoTarget");
            });
            return;
        }
        if (m_MaterialData.m_strIDs.Count != 1)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("rushNoStuff");
            });
            return;
        }
        UISystem.Instance.StartLoading(base.gameObject);

        WWWForm form = new WWWForm();
        form.AddField("UserCardId2", m_MaterialData.m_strIDs[0]);
        form.AddField("UserCardId1", m_SelectData.m_strIDs[0]);

        GameServer.Instance.Request(
            "evolution.php?do=Wash",
            form,
            new Action<GameServer.Response>(OnAckWashCard)
        );
    }

    //--------------------------------------------------------------------
    void OnButtonWashSelSkill()
    {
        // Sends no request itself: after the same checks it opens StrengthenSetSkill with both ids
        // and the refresh cost, and setSkillBackward is the public method that finishes the flow.
        if (m_SelectData.m_strIDs.Count == 0)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("evoNoTarget");
            });
            return;
        }
        if (m_MaterialData.m_strIDs.Count != 1)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", delegate (UIMessageBox layer)
            {
                layer.GetComponent<AlphaBox>().Init("rushNoStuff");
            });
            return;
        }
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/StrengthenSetSkill", delegate (UIWindow layer)
        {
            layer.GetComponent<StrengthenSetSkill>().Init(m_SelectData.m_strIDs[0], m_MaterialData.m_strIDs[0], m_nRefreshCashs);
        });
    }

    /// <summary>
    /// Applies a skill chosen in the skill picker. It returns at once unless a main card and
    /// exactly one material are still selected.
    /// </summary>
    public void setSkillBackward(string skillNew)
    {
        if (m_SelectData.m_strIDs.Count == 0 || m_MaterialData.m_strIDs.Count != 1)
        {
            return;
        }
        // Deducts the coin value cached by the last preview, when one was stored.
        int n32Coins;
        if (int.TryParse(m_strCoins, out n32Coins)) { UserData.Instance.Info.Coins -= n32Coins; }

        UserCardInfo userCard = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);
        m_strSkillNew = skillNew;
        // The chosen skill's level is always recorded as "S" rather than taken from a server
        // reply.
        m_strSkillLevel = "S";
        // The old skill and wash count must be read before UpdateCard below replaces the skill;
        // otherwise the result window would show the new skill as both old and new.
        skillOld = userCard.SkillNew;
        washTime = userCard.WashTime;
        pendingShowCardId = userCard.UserCardId;

        UISystem.Instance.CreateWindow("GUI/CommonWindows/CardRuneBorn/CardRuneBornWindowPrefab", delegate (UIWindow layer)
        {
            (layer as CardRuneBornWindow).InitEnchant(userCard);
        });
        UserData.Instance.UpdateCard(userCard.UserCardId, m_strSkillNew);

        // Only the spent material is dropped; the main card stays selected for the next operation.
        m_MaterialData.m_strIDs.Clear();
    }

    //--------------------------------------------------------------------
    void OnAckEvolutionCard(GameServer.Response ret)
    {
        // The loading overlay is closed first so it goes away on failure too; a failed reply
        // changes nothing else.
        UISystem.Instance.OnLoadOK(base.gameObject);
        DebugLog.Log("UserCards " + ret.ToJson());
        if (ret.Success == true)
        {
            // The coin cost comes from this reply, not from a cached preview, and is subtracted
            // from the local coin count.
            UserData.Instance.Info.Coins -= int.Parse(ret.Data["Coins"].ToString());

            UserCardInfo userCard = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);
            m_strSkillNew = ret.Data["SkillNew"].ToString();
            m_strCoins = ret.Data["Coins"].ToString();
            m_strSkillLevel = ret.Data["SkillLevel"].ToString();
            // Snapshot for the result window, taken before UpdateCard changes the card.
            skillOld = userCard.SkillNew;
            washTime = userCard.WashTime;
            pendingShowCardId = userCard.UserCardId;

            UISystem.Instance.CreateWindow("GUI/CommonWindows/CardRuneBorn/CardRuneBornWindowPrefab", delegate (UIWindow layer)
            {
                (layer as CardRuneBornWindow).InitEnchant(userCard);
            });
            UserData.Instance.UpdateCard(userCard.UserCardId, m_strSkillNew);
            // The material is used up, so it is removed from the selection; the next
            // SetStrengthenOpData shows only the main card.
            m_MaterialData.m_strIDs.Clear();
        }
    }

    /// <summary>
	/// Callback for enchantment animation complete
	/// </summary>
	public void OnEnchantOver()
    {
        // Only sets the flag; the result window opens when Refresh next runs.
        isEnchantOver = true;
    }

    /// <summary>
    /// 显示强化结果界面
    /// </summary>
    void ShowEnchantResultWindow()
    {
        // Builds the result window from the snapshot taken before UpdateCard, with the last
        // argument false to mark a finished operation, unlike the preview path's true.
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/StrengthenResult", delegate (UIWindow layer)
        {
            StrengthenResult strengthenResult = layer.GetComponent<StrengthenResult>();
            if (m_bIsEvolution)//Evolution
            {
                strengthenResult.InitEvolutionCard(pendingShowCardId, m_strSkillNew, m_strSkillLevel, skillOld, washTime, false);
            }
            else//Wash
            {
                strengthenResult.InitWashCard(pendingShowCardId, m_strSkillNew, m_strSkillLevel, skillOld, washTime, false);
            }
        });
    }

    //--------------------------------------------------------------------
    void OnAckWashCard(GameServer.Response ret)
    {
        // Handles the wash reply the same way as OnAckEvolutionCard: it deducts the returned
        // coins, snapshots the old skill, plays the enchant window, updates the card and drops the
        // material.
        DebugLog.Log("UserCards " + ret.ToJson());
        UISystem.Instance.OnLoadOK(base.gameObject);
        if (ret.Success == true)
        {
            UserData.Instance.Info.Coins -= int.Parse(ret.Data["Coins"].ToString());
            UserCardInfo userCard = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);
            m_strSkillNew = ret.Data["SkillNew"].ToString();
            m_strCoins = ret.Data["Coins"].ToString();
            m_strSkillLevel = ret.Data["SkillLevel"].ToString();
            skillOld = userCard.SkillNew;
            washTime = userCard.WashTime;
            pendingShowCardId = userCard.UserCardId;

            UISystem.Instance.CreateWindow("GUI/CommonWindows/CardRuneBorn/CardRuneBornWindowPrefab", delegate (UIWindow layer)
            {
                (layer as CardRuneBornWindow).InitEnchant(userCard);
            });

            UserData.Instance.UpdateCard(userCard.UserCardId, m_strSkillNew);

            m_MaterialData.m_strIDs.Clear();
        }
    }

    /// <summary>
    /// Switches to evolution mode: it clears both selections and slots, resets the wash count and
    /// shows only the evolve button.
    /// </summary>
    public void OnEvolution()
    {
        m_pobj_Tips1.gameObject.SetActive(true);
        m_pobj_Tips2.gameObject.SetActive(false);

        m_bIsEvolution = true;
        m_SelectData.m_strIDs.Clear();
        m_MaterialData.m_strIDs.Clear();
        clearLeftElement();
        clearRightElement();
        m_pobjEvoObj.gameObject.SetActive(false);

        // Resetting the count means a later OnWash starts with the wash button rather than skill
        // selection.
        m_nWashNum = 0;
        btn_canSelectSkills.gameObject.SetActive(false);
        btn_strengthen.gameObject.SetActive(false);
        btn_wash.gameObject.SetActive(false);
        btn_evolution.gameObject.SetActive(true);
        tex_evoCard.gameObject.SetActive(true);
        tex_washCard.gameObject.SetActive(false);

        m_coins.text = "";
        m_skillName.text = "";
        m_washLevel.text = "";
        m_washTime.text = "";

        setFlagStatus(true);
    }

    /// <summary>
    /// Switches to wash mode with empty selections and the wash panel shown.
    /// </summary>
    public void OnWash()
    {
        m_pobj_Tips1.gameObject.SetActive(false);
        m_pobj_Tips2.gameObject.SetActive(true);

        m_bIsEvolution = false;
        m_SelectData.m_strIDs.Clear();
        m_MaterialData.m_strIDs.Clear();
        clearLeftElement();
        clearRightElement();
        m_pobjEvoObj.gameObject.SetActive(true);

        // No card is selected at this point, so m_nWashNum still holds the last wash card's count,
        // or 0 after OnEvolution. showLeftElement sets the buttons again once a card is chosen.
        if (m_nWashNum >= m_nWashSelectNum)
        {
            btn_canSelectSkills.gameObject.SetActive(true);
            btn_strengthen.gameObject.SetActive(false);
            btn_wash.gameObject.SetActive(false);
            btn_evolution.gameObject.SetActive(false);
        }
        else
        {
            btn_canSelectSkills.gameObject.SetActive(false);
            btn_strengthen.gameObject.SetActive(false);
            btn_wash.gameObject.SetActive(true);
            btn_evolution.gameObject.SetActive(false);
        }

        tex_evoCard.gameObject.SetActive(false);
        tex_washCard.gameObject.SetActive(true);

        m_coins.text = "";
        m_skillName.text = "";
        m_washLevel.text = "";
        m_washTime.text = "";

        setFlagStatus(false);
    }

    /// <summary>
    /// Greys out the inactive tab, points both labels at the string ids for the mode, and mirrors
    /// the mode in the static isEvo.
    /// </summary>
    private void setFlagStatus(bool ifEvolution)
    {
        btn_wash_flag.transform.Find("txt").GetComponent<UITexture>().color = ifEvolution ? Color.gray : Color.white;
        btn_wash_flag.transform.Find("Checkmark").GetComponent<UISprite>().color = ifEvolution ? Color.gray : Color.white;

        btn_evo_flag.transform.Find("txt").GetComponent<UITexture>().color = ifEvolution ? Color.white : Color.gray;
        btn_evo_flag.transform.Find("Checkmark").GetComponent<UISprite>().color = ifEvolution ? Color.white : Color.gray;

        lb_needCoin.stringID = ifEvolution ? "ui_evo_needCoin" : "ui_wash_needCoin";
        lb_number.stringID = ifEvolution ? "ui_evo_Num" : "ui_wash_Num";

        isEvo = ifEvolution;
    }

    //--------------------------------------------------------------------
    bool OnCanShow_Select(string userID, bool bCheckbox)
    {
        // Card-group entries are looked up in CardGroup, and all others in the full card list.
        UserCardInfo usercardInfo = null;
        if (bCheckbox == true)
        {
            usercardInfo = UserData.Instance.CardGroup.GetUserCardInfo(userID);
        }
        else
        {
            usercardInfo = UserData.Instance.Cards.GetUserCardInfo(userID);
        }
        if (usercardInfo == null) { return false; }

        CardData cdata = Singleton<CardDataBase>.Instance.GetCardForID(usercardInfo.CardId);
        if (usercardInfo == null || cdata == null)
        {
            return false;
        }
        // Contract cards and race "98" cards are never offered as main cards, in either mode.
        if (usercardInfo.BaseCard.isContract) { return false; }
        if (cdata.Race == "98")//魂力卡
        {
            return false;
        }
        // Evolution offers unevolved cards at exactly CardData.MaxLevel; wash offers evolved cards
        // at or above it. Both need a star no higher than m_n32MaxStar. Example: limit 4 with a
        // 5-star card returns false in both modes.
        if (m_bIsEvolution)
        {
            if (cdata.Star > m_n32MaxStar)//星级
            {
                return false;
            }
            if (usercardInfo.Level == CardData.MaxLevel && !usercardInfo.Evolution)
            {
                return true;
            }
        }
        else
        {
            if (cdata.Star > m_n32MaxStar)//星级
            {
                return false;
            }
            if (usercardInfo.Level >= CardData.MaxLevel && usercardInfo.Evolution)
            {
                return true;
            }
        }

        return false;
    }

    //--------------------------------------------------------------------
    bool OnCanShow_Material(string userID, bool bCheckbox)
    {
        // Filters material candidates against the current main card; with no main card, nothing is
        // offered.
        if (m_SelectData.m_strIDs.Count == 0)
        {
            return false;
        }
        UserCardInfo usercardInfo = UserData.Instance.Cards.GetUserCardInfo(userID);
        if (usercardInfo == null) { return false; }
        CardData cdata = Singleton<CardDataBase>.Instance.GetCardForID(usercardInfo.CardId);
        if (usercardInfo == null || cdata == null)
        {
            return false;
        }

        // Cards in the card group can't be used as material.
        if (UserData.Instance.CardGroup.GetUserCardInfo(userID) != null)
        {
            return false;
        }

        // Evolution mode adds three rules: an unevolved material, a star no higher than the limit,
        // and a level of exactly CardData.MaxLevel. Wash mode skips all three.
        if (m_bIsEvolution)
        {
            if (usercardInfo.Evolution == true)
            {
                return false;
            }
            
            UserCardInfo UserInfo1 = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);

            if (UserInfo1 != null)//进化卡牌
            {
                CardData cardData1 = Singleton<CardDataBase>.Instance.GetCardForID(UserInfo1.CardId);
                CardData cardData2 = Singleton<CardDataBase>.Instance.GetCardForID(usercardInfo.CardId);

                if (cardData2.Star > m_n32MaxStar)//星级
                {
                    return false;
                }

                // Every accepted case below needs a user card id other than the main card's. Other
                // cases fall through to the final return false.
                if (cardData1 != null && cardData2 != null && usercardInfo.Level == CardData.MaxLevel)
                {
                    // For a race "5" main card, "6001" to "6003" are rejected, "6004" is accepted
                    // only with an equal star, and a card with the same CardId is accepted.
                    if (cardData1.Race == "5")//水元素卡
                    {
                        if (cardData2.CardId == "6001" || cardData2.CardId == "6002" || cardData2.CardId == "6003")
                        {
                            return false;
                        }
                        else if (cardData2.CardId == "6004" && m_SelectData.m_strIDs[0] != userID)
                        {
                            if (cardData1.Star == cardData2.Star)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else if (m_SelectData.m_strIDs[0] != userID && cardData1.CardId == cardData2.CardId)
                        {
                            return true;
                        }
                    }
                    // For a race "6" main card, "6001" to "6004" are rejected and "6005" is
                    // accepted only with an equal star. Example: a 4-star main card and a 4-star
                    // "6005" give true, and a 3-star "6005" gives false.
                    if (cardData1.Race == "6")//土元素卡
                    {
                        if (cardData2.CardId == "6001" || cardData2.CardId == "6002" || cardData2.CardId == "6003" || cardData2.CardId == "6004")
                        {
                            return false;
                        }
                        Debug.LogWarning("1-" + m_SelectData.m_strIDs[0] + "2-" + userID);
                        if (cardData2.CardId == "6005" && m_SelectData.m_strIDs[0] != userID)
                        {
                            if (cardData1.Star == cardData2.Star)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else if (m_SelectData.m_strIDs[0] != userID && cardData1.CardId == cardData2.CardId)
                        {
                            return true;
                        }
                    }
                    // For other races, "6001" to "6003" are accepted only when their star equals
                    // the main card's star.
                    if (cardData2.CardId == "6001" || cardData2.CardId == "6002" || cardData2.CardId == "6003")
                    {
                        if (m_SelectData.m_strIDs[0] != userID)
                        {
                            if (cardData1.Star == cardData2.Star)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                    // The general case: a different copy of the same card can always be used as
                    // material.
                    if (m_SelectData.m_strIDs[0] != userID && cardData1.CardId == cardData2.CardId)//主卡和副卡 同cardId
                    {
                        return true;
                    }
                }
            }
        }
        else
        {
            // Wash mode uses the same race and card id rules as evolution, but without the level,
            // star-limit or evolved checks on the material.
            UserCardInfo UserInfo1 = UserData.Instance.Cards.GetUserCardInfo(m_SelectData.m_strIDs[0]);

            if (UserInfo1 != null)//融合卡牌
            {
                CardData cardData1 = Singleton<CardDataBase>.Instance.GetCardForID(UserInfo1.CardId);
                CardData cardData2 = Singleton<CardDataBase>.Instance.GetCardForID(usercardInfo.CardId);

                if (cardData1 != null && cardData2 != null)
                {
                    if (cardData1.Race == "5")//水元素卡
                    {
                        if (cardData2.CardId == "6001" || cardData2.CardId == "6002" || cardData2.CardId == "6003")
                        {
                            return false;
                        }
                        else if (cardData2.CardId == "6004" && m_SelectData.m_strIDs[0] != userID)
                        {
                            if (cardData1.Star == cardData2.Star)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else if (m_SelectData.m_strIDs[0] != userID && cardData1.CardId == cardData2.CardId)
                        {
                            return true;
                        }
                    }
                    if (cardData1.Race == "6")//土元素卡
                    {
                        if (cardData2.CardId == "6001" || cardData2.CardId == "6002" || cardData2.CardId == "6003" || cardData2.CardId == "6004")
                        {
                            return false;
                        }
                        else if (cardData2.CardId == "6005" && m_SelectData.m_strIDs[0] != userID)
                        {
                            if (cardData1.Star == cardData2.Star)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else if (m_SelectData.m_strIDs[0] != userID && cardData1.CardId == cardData2.CardId)
                        {
                            return true;
                        }
                    }
                    // As in evolution mode, "6001" to "6003" need an equal star for main cards of
                    // other races.
                    if (cardData2.CardId == "6001" || cardData2.CardId == "6002" || cardData2.CardId == "6003")
                    {
                        if (m_SelectData.m_strIDs[0] != userID)
                        {
                            if (cardData1.Star == cardData2.Star)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                    if (cardData1.CardId == cardData2.CardId && m_SelectData.m_strIDs[0] != userID)//主卡和副卡 同cardId
                    {
                        return true;
                    }
                }
            }
        }

        // Any material that matches no rule above is hidden from the list.
        return false;
    }
}
