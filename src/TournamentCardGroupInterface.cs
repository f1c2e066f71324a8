/*
 * Shows a player's tournament card group fetched from the game server and lets the local player
 * reset or edit it. Init stores the uid and type, requests GetCardGroup and sets the hint and
 * title for the type; OnRefresh sends the same request again. OnAckTournamentCardGroup fills the
 * labels, head texture and read-only card group. It also caches the response, reset count and
 * reset price, which the click handlers read later. A reset runs from OnClickChangeCards to
 * OnClickSure, then to a ResetCardGroupAll request whose reply OnAckChangeCards uses to open
 * ChangeCardsInterface; OnClickSetCards opens SetCardInterface from the cached data.
 */
using UnityEngine;

public class TournamentCardGroupInterface : UIWindow {
    public UIGrid                  m_uiGrid;
    public GameObject              m_objLastCardAnchor;
    public GameObject              m_objSelectCard;
    public UITexture               m_texHead;
    public UILabel                 m_labelName;
    public UILabel                 m_labelHeroHP;
    public UILabel                 m_labelHeroCost;
    public UILabel                 m_labelCardsATK;
    public UILabel                 m_labelCardsHP;
    public UILabel                 m_labelLevel;
    public UISprite                m_uiSpriteButtonChangeCardGroup;
    public GameObject              m_objButtonChangeCards;
    public StringIDLabel           m_strLabelHints;
    public UISprite                m_uiSpriteTitle;
    public CardGroupReadOnly       m_objCardGroup;

    /// <summary>
    /// Type "1" charges resets in Coins and "2" in Cash; any other value skips the title setup, the
    /// confirmation box and the balance check.
    /// </summary>
    private string                  m_strType = "";
    /// <summary>
    /// Set to true only when a response contained a prize card, and never reset, so once set it
    /// stays set for later refreshes.
    /// </summary>
    private bool                    m_bSelectsCard;
    /// <summary>
    /// Reset price from the last response that carried a non-empty ResetPrice; while it is 0 the
    /// balance check in OnClickSure is skipped.
    /// </summary>
    private int                     m_n32Spend;
    private int                     m_n32ChangeCount;
    private string                  m_strUid;
    /// <summary>
    /// Last successful GetCardGroup response; it stays null until the first acknowledgement
    /// arrives, and OnClickSetCards reads it.
    /// </summary>
    private LitJson.JsonData        m_JsData;

    protected override void OnLoad( UISystem.Navigation op ) {
    }

    /// <summary>
    /// Reuses the uid and type stored by Init, and clears the equipped cards so old cards are not
    /// shown until the acknowledgement refills the group.
    /// </summary>
    protected override void OnRefresh(UISystem.Navigation op) {
        WWWForm _form = new WWWForm();
        _form.AddField("Uid", m_strUid);
        _form.AddField("type", m_strType);
        GameServer.Instance.Request("melee.php?do=GetCardGroup", _form, OnAckTournamentCardGroup);
        UISystem.Instance.StartLoading( gameObject );
        m_objCardGroup.cleanEquipCards();
    }

    /// <summary>
    /// An empty uid counts as the local player; "being" forces read-only mode even for the local
    /// player.
    /// </summary>
    public void Init( string uid, string type, bool being ) {
        UISystem.Instance.StartLoading(gameObject);
        m_strType = type;
        m_strUid = uid;
        // A capacity of seven holds the prize card plus the OtherCardId entries that the
        // acknowledgement equips.
        m_objCardGroup.setMaxEquipNum( 7 );
        WWWForm _form = new WWWForm();
        _form.AddField("Uid", uid);
        _form.AddField("type", type);
        GameServer.Instance.Request("melee.php?do=GetCardGroup", _form, OnAckTournamentCardGroup);

        if( (!string.IsNullOrEmpty(uid) && uid != UserData.Instance.Info.UID)  || being  ) {
            m_uiSpriteButtonChangeCardGroup.spriteName = "rect_xiugaikazu2";
            // The button sprite is swapped to a disabled look, and the collider on its parent is
            // turned off so clicks no longer reach it.
            m_uiSpriteButtonChangeCardGroup.transform.parent.GetComponent<BoxCollider>().enabled = false;
            m_objButtonChangeCards.SetActive( false );
        }

        if(type == "1") {
            m_strLabelHints.stringID = "canEditGoldCardBeforeFight";
            m_uiSpriteTitle.spriteName = "jichubaodaluandoucansaikazu";
            m_uiSpriteTitle.MakePixelPerfect();
        } else if(type == "2") {
            m_strLabelHints.stringID = "canEditCardBeforeFight";
            m_uiSpriteTitle.spriteName = "mohuanbaodaluandoucansaikazu";
            m_uiSpriteTitle.MakePixelPerfect();
        }
    }

    /// <summary>
    /// Shows the success box one tick later through NextTick rather than immediately.
    /// </summary>
    public void SetHint() {
        GameClient.Instance.NextTick(delegate() {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) => {
                    layer.GetComponent<AlphaBox>().Init("cardFightApplySucceed", "dialog_sclose");
            });
        });
    }

    void OnAckTournamentCardGroup(GameServer.Response res) {
        UISystem.Instance.OnLoadOK( gameObject );
        // On a network error or server failure the window navigates back, and every cached field
        // keeps its earlier value.
        if( res.NetError || !res.Success ) {
            UISystem.Instance.Backward(gameObject, null);
            return;
        }

        // ResetPrice is optional; when it is missing, null or empty, the earlier price is kept.
        if(res.Data.Contains("ResetPrice")) {
            if(res.Data["ResetPrice"] != null && res.Data["ResetPrice"].ToString() != "") {
                m_n32Spend = int.Parse(res.Data["ResetPrice"].ToString());
            }
        }
        m_JsData = res.Data;

        // ResetTime is required, and int.Parse throws if its text is not numeric.
        m_n32ChangeCount = int.Parse(res.Data["ResetTime"].ToString());

        ResourceSystem.LoadAsync( Common.GetCardHeadPath( res.Data["Avatar"].ToString(), res.Data["Sex"].ToString() ), ( Object texture ) => {
                m_texHead.mainTexture = texture as Texture;
        } );

        m_labelLevel.text = res.Data["Level"].ToString();
        m_labelName.text = res.Data["NickName"].ToString();
        m_labelHeroHP.text = res.Data["HP"].ToString();
        m_labelHeroCost.text = res.Data["Cost"].ToString();

        string[] allCardIdArray = res.Data["CardAll"].ToString().Split(new char[] {'_'});
        // Ids are joined by underscores, so "12_34" splits into "12" and "34".
        string[] cardIdArray = res.Data["OtherCardId"].ToString().Split(new char[] {'_'});

        int attack = 0, hp = 0;
        // Without a prize card the totals show zero, the group is emptied and the selection marker
        // is hidden; m_bSelectsCard is left unchanged.
        if(res.Data["PrizeCardId"].ToString() == "" || cardIdArray.Length == 0) {
            m_labelCardsATK.text = "0";
            m_labelCardsHP.text = "0";
            m_objCardGroup.cleanEquipCards();
            m_objCardGroup.setMaxEquipNum( 7 );
            m_objSelectCard.SetActive(false);
            return;
        }

        m_objCardGroup.setMaxEquipNum(7);
        m_bSelectsCard = true;

        CardData card = Singleton<CardDataBase>.Instance.GetCardForID(res.Data["PrizeCardId"].ToString());
        m_objCardGroup.EquipCard(res.Data["PrizeCardId"].ToString(), "10" );
        // Stats are read at index 10, the same level "10" passed to EquipCard; a prize card with
        // AttackArray[10] = 50 adds 50 to the attack total.
        attack += card.AttackArray[10];
        hp += card.HpArray[10];
        m_objSelectCard.SetActive(true);
        // Each OtherCardId entry is looked up and equipped, so the totals cover the prize card
        // plus all of these.
        for(int i = 0; i < cardIdArray.Length; ++i) {
            card = Singleton<CardDataBase>.Instance.GetCardForID(cardIdArray[i]);
            m_objCardGroup.EquipCard(card.CardId, "10" );
            attack += card.AttackArray[10];
            hp += card.HpArray[10];
        }

        m_labelCardsATK.text = attack.ToString();
        m_labelCardsHP.text = hp.ToString();
    }

    void Update() {
        // 640 times the aspect ratio gives the virtual screen width, for example 1136 at 1136x640.
        // With the grid at x = -400 and the anchor at x = 200, each cell becomes (1136 + 400 +
        // 200) / 4 = 434. This runs every frame, so the layout follows resolution changes.
        m_uiGrid.cellWidth = ((640.0f * Screen.width / Screen.height) - m_uiGrid.transform.localPosition.x + m_objLastCardAnchor.transform.localPosition.x) / 4.0f;
        m_uiGrid.Reposition();
    }

    /// <summary>
    /// Leaving is allowed only after a card group with a prize card has loaded; otherwise a tip is
    /// shown instead.
    /// </summary>
    void OnClickBack() {
        if(m_bSelectsCard) {
            UISystem.Instance.Backward( gameObject, null );
        } else {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) => {
                    layer.GetComponent<AlphaBox>().Init("cardFightDeployCardTips", "dialog_sclose");
            });
        }
    }

    /// <summary>
    /// With no resets left only a notice appears. Otherwise the remaining count and price fill the
    /// $0 and $1 slots of the type's confirmation text.
    /// </summary>
    void OnClickChangeCards() {
        if(m_n32ChangeCount <= 0) {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) => {
                    layer.GetComponent<AlphaBox>().Init("cardFightNoResettimes", "dialog_sclose");
            });
        } else {
            if(m_strType == "1") {
                string[] values = new string[]{m_n32ChangeCount.ToString(), m_n32Spend.ToString()};
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", (UIMessageBox layer) => {
                        AgreeCancelBox box = layer.GetComponent<AgreeCancelBox>();
                        box.Init("$0cardFightResetCardGoldTips$1");
                        box.Format(values);
                        box.SetCallback(OnClickSure);
                        box.m_pobjLabel.GetComponent<StringIDLabel>().text.Replace(',', '\n');
                });
            } else if(m_strType == "2") {
                string[] values = new string[]{m_n32ChangeCount.ToString(), m_n32Spend.ToString()};
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelBoxPrefab", (UIMessageBox layer) => {
                        AgreeCancelBox box = layer.GetComponent<AgreeCancelBox>();
                        box.Init("$0cardFightResetCardCashTips$1");
                        box.Format(values);
                        box.SetCallback(OnClickSure);
                        box.m_pobjLabel.GetComponent<StringIDLabel>().text.Replace(',', '\n');
                });
            }
        }
    }

    /// <summary>
    /// The confirmation box calls back with ret == 1 for agreement; any other value does nothing.
    /// </summary>
    void OnClickSure(int ret) {
        if(ret == 1) {
            if(m_strType == "1") {
                // The balance is checked only when the price is positive, and a shortfall stops
                // the request before it is sent.
                if(m_n32Spend > 0) {
                    if(UserData.Instance.Info.Coins < m_n32Spend) {
                        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (UIMessageBox layer) => {
                                layer.GetComponent<AlphaBox>().Init("没有足够的金币", null);
                        });
                        return;
                    }
                }
            } else if(m_strType == "2") {
                if(m_n32Spend > 0) {
                    if(UserData.Instance.Info.Cash < m_n32Spend) {
                        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/CancelRechargeBoxPrefab", (UIMessageBox layer) => {
                                layer.GetComponent<CancelRechargeBox>().Init("没有足够的游戏币");
                        });
                        return;
                    }
                }
            }

            UISystem.Instance.StartLoading( gameObject );
            WWWForm _form = new WWWForm();
            _form.AddField("type", m_strType);
            // Only the type is sent; the uid stored by Init is not part of this request.
            GameServer.Instance.Request("melee.php?do=ResetCardGroupAll", _form, OnAckChangeCards);
        }
    }

    /// <summary>
    /// On failure the loading state is cleared and nothing else changes.
    /// </summary>
    void OnAckChangeCards(GameServer.Response ret) {
        UISystem.Instance.OnLoadOK( gameObject );
        if(ret.Success) {
            if(m_strType == "1") {
                // The deduction uses the price that was confirmed, because the new ResetPrice is
                // read only after this.
                UserData.Instance.Info.Coins -= m_n32Spend;
            } else if(m_strType == "2") {
                UserData.Instance.Info.Cash -= m_n32Spend;
            }

            // The updated count and price are stored first so that ChangeCardsInterface receives
            // the values for the next reset.
            m_n32ChangeCount = int.Parse(ret.Data["ResetTime"].ToString());
            if(ret.Data.Contains("ResetPrice")) {
                if(ret.Data["ResetPrice"] != null && ret.Data["ResetPrice"].ToString() != "") {
                    m_n32Spend = int.Parse(ret.Data["ResetPrice"].ToString());
                }
            }

            LitJson.JsonData jsData = ret.Data;

            UISystem.Instance.CreateWindow("GUI/Arena/Tournament/ChangeCardsInterface", (UIWindow layer) => {
                    layer.GetComponent<ChangeCardsInterface>().SetCards(m_strType, jsData["CardAll"].ToString(), m_n32ChangeCount, m_n32Spend);
            });
        }
    }

    /// <summary>
    /// The current selection is built as OtherCardId, then an underscore, then PrizeCardId: "3_5"
    /// and "9" give "3_5_9". When both are empty the selection is null. The full pool and the prize
    /// id are passed to SetCardInterface separately.
    /// </summary>
    void OnClickSetCards() {
        string selectCards;

        if(m_JsData["OtherCardId"].ToString() == "" && m_JsData["PrizeCardId"].ToString() == "") {
            selectCards = null;
        } else {
            selectCards = m_JsData["OtherCardId"].ToString();
            selectCards += "_";
            selectCards += m_JsData["PrizeCardId"].ToString();
        }

        UISystem.Instance.CreateWindow("GUI/Arena/Tournament/SetCardInterface", (UIWindow obj) => {
                obj.GetComponent<SetCardInterface>().Init(m_JsData["CardAll"].ToString(),
                                                            selectCards,
                                                            m_JsData["PrizeCardId"].ToString());
        });
    }
}
