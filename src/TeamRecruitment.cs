/*
 * Runs the card-recruitment screen, where the player picks one card from a row of offered cards in
 * each round. The static Init stores a mode string and then opens the window. OnLoad sends that
 * mode to the server, and EnterSelect lays out three or four offered cards. A pick goes to the
 * server. The reply starts the card's move animation, and the next offered cards are shown only
 * when OnMoveCardEnd runs. A reroll resends the enter request, which goes through EnterSelect
 * again.
 */
using System;
using LitJson;
using UnityEngine;

public class TeamRecruitment : UIWindow
{
    public UILabel m_labRounds;
    public animationCard[] m_animationCards;

    public GameObject m_pobjSekectCard;
    public GameObject m_pobjRecruitmentCompleted;
    public Transform[] ThreePos;
    public Transform[] FourPos;
    public Transform FromPos;
    public Transform[] SelectCardBtn;
    public UILabel m_labReRecruitmentNum;
    /// <summary>
    /// Static, so Init can set it before the window exists. OnLoad and OnClickReRecruitment read
    /// it.
    /// </summary>
    private static string state;

    private Effect m_objEffect;

    private string curRound;
    private string allRound;
    /// <summary>
    /// The pick waiting for a server reply. A non-empty CardID blocks further picks.
    /// </summary>
    private (string CardID, int pos) m_selectCardID;
    private bool curRoundEnd;
    private string m_nextCards;
    private int m_nOptionalCard;

    private bool isThree = true;
    JsonData userSelectedCard;
    JsonData SelectCardData;
    private float spacing = 40f;
    private float initial = -90f;

    /// <summary>
    /// Mode "3" asks for both the extra card and the strengthened group and uses the four-card
    /// layout. Mode "2" asks only for the strengthened group and keeps three cards. Mode "1" asks
    /// only for the extra card and uses four. Any other value sends an empty form.
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op)
    {
        m_labReRecruitmentNum.text = Singleton<EvilWaveDataCenter>.Instance.ConsumePropInfos.ResetSelectCardNum.ToString();
        WWWForm form = new WWWForm();
        Debug.LogWarning("state" + state);
        if (state == "3")
        {
            isThree = false;
            form.AddField("AddCardSelect", 1);
            form.AddField("StrengThenCardGroup", 1);
        }
        else if (state == "2")
        {
            form.AddField("StrengThenCardGroup", 1);
        }
        else if (state == "1")
        {
            isThree = false;
            form.AddField("AddCardSelect", 1);
        }
        GameServer.Instance.Request("evilWave.php?do=EnterSelect", form, EnterSelect);
    }

    void EnterSelect(GameServer.Response ret)
    {
        if (!ret.Success)
            return;
        curRound = ret.Data["curRound"].ToString();
        allRound = ret.Data["allRound"].ToString();
        // The flag is compared with the literal "True", so any other text counts as not ended.
        curRoundEnd = ret.Data["curRoundEnd"].ToString() == "True";
        userSelectedCard = ret.Data["SelectedCardIds"];
        m_labRounds.text = curRound + "/" + allRound;
        // A non-string value is replaced by "-1". That gives a one-element list, so only the first
        // card is initialized, with "-1".
        if (!ret.Data["OptionalCardIds"].IsString)
        {
            OptionalCardIds("-1");
            m_nOptionalCard = 0;
        }
        else
        {
            OptionalCardIds(ret.Data["OptionalCardIds"].ToString());
        }


        // Cards are initialized before layout because OptionalCardIds can switch isThree to false.
        InitCardPos(isThree);
        ShowState(curRoundEnd);
    }
    void SelectCard(GameServer.Response ret)
    {
        if (!ret.Success)
            return;
    }
    /// <summary>
    /// Ids are separated by '_'. More than three ids force the four-card layout. Each shown card
    /// starts 0.5 s after the previous one, so four ids start at 0, 0.5, 1 and 1.5 s. Ids beyond
    /// the number of cards are dropped.
    /// </summary>
    void OptionalCardIds(string ids)
    {
        string[] idTeamde = ids.Split('_');
        if (idTeamde.Length > 3)
        {
            isThree = false;
        }
        var i = idTeamde.Length <= m_animationCards.Length ? idTeamde.Length : m_animationCards.Length;
        for (int index = 0; index < i; ++index)
        {
            m_animationCards[index].Init(idTeamde[index], index * 0.5f, index);
        }
    }
    /// <summary>
    /// Each card's "from" child is moved to FromPos and its "to" child to its slot, and both keep
    /// their own z.
    /// </summary>
    void InitCardPos(bool isThree)
    {
        var len = Mathf.Min(isThree ? ThreePos.Length : FourPos.Length, m_animationCards.Length);
        {

            for (int i = 0; i < len; ++i)
            {
                var from = m_animationCards[i].transform.Find("from");
                from.position = new Vector3(FromPos.position.x, FromPos.position.y, from.position.z);
                var to = m_animationCards[i].transform.Find("to");
                to.position = isThree ? new Vector3(ThreePos[i].position.x, ThreePos[i].position.y, to.position.z) : new Vector3(FourPos[i].position.x, FourPos[i].position.y, to.position.z);
            }
        }
        // A three-card layout hides the fourth card and its button, which needs at least four of
        // each.
        if (isThree && len < 4)
        {
            m_animationCards[3].gameObject.SetActive(false);
            SelectCardBtn[3].gameObject.SetActive(false);
            return;
        }
        {
            // Buttons and colliders are shifted left in 40-unit steps from -90: i = 0 to 3 gives
            // -90, -130, -170 and -210.
            for (int i = 0; i < len; ++i)
            {
                SelectCardBtn[i].localPosition = new Vector3(initial - spacing * i, SelectCardBtn[i].localPosition.y, SelectCardBtn[i].localPosition.z);
                m_animationCards[i].GetComponent<BoxCollider>().center = new Vector3(initial - spacing * i, 0, -0.25f);
                m_animationCards[3].gameObject.SetActive(true);
                SelectCardBtn[3].gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// The default tuple has a null CardID, so the first pick passes.
    /// </summary>
    void OnSelectCard((string CardID, int pos) param)
    {
        if (!string.IsNullOrEmpty(m_selectCardID.CardID))
            return;
        NetSSelectCard(param);
    }

    void NetSSelectCard((string CardID, int pos) param)
    {
        m_selectCardID = (param.CardID, param.pos);
        UISystem.Instance.StartLoading(this.gameObject);
        var form = new UnityEngine.WWWForm();
        form.AddField("CardId", m_selectCardID.CardID);
        form.AddField("round", curRound);
        GameServer.Instance.Request("evilWave.php?do=SelectCard", form, NetRSelectCard);
    }

    /// <summary>
    /// On success the selection is cleared after the move starts. The next ids, round numbers and
    /// selected cards are stored, and the label and offered cards are updated later in
    /// OnMoveCardEnd. On failure the selection is cleared inside the message box callback, so picks
    /// stay blocked until that box is built.
    /// </summary>
    void NetRSelectCard(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(this.gameObject);
        if (ret.Success)
        {
            curRoundEnd = ret.Data["curRoundEnd"].ToString() == "True";
            ShowState(curRoundEnd);
            OnMoveCard(m_selectCardID);
            m_selectCardID.CardID = "";
            m_selectCardID.pos = -1;
            m_nOptionalCard = 0;
            m_nextCards = ret.Data["OptionalCardIds"].ToString();
            curRound = ret.Data["curRound"].ToString();
            allRound = ret.Data["allRound"].ToString();
            SelectCardData = ret.Data["SelectedCardIds"];
        }
        else
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
            {
                layer.GetComponent<AlphaBox>().Init("http_io", "dialog_sclose");
                m_selectCardID.CardID = "";
                m_selectCardID.pos = -1;
            });
        }
    }

    /// <summary>
    /// Every card receives the picked id and slot so that each can react to the move.
    /// </summary>
    void OnMoveCard((string CardID, int pos) card)
    {
        for (int i = 0; i < m_animationCards.Length; ++i)
        {
            m_animationCards[i].MoveCardEndpos(card.CardID, card.pos);
        }
    }

    /// <summary>
    /// Runs after a card's move animation. It shows the stored round counts and the next offered
    /// cards.
    /// </summary>
    void OnMoveCardEnd(string id)
    {
        m_labRounds.text = curRound + "/" + allRound;
        OptionalCardIds(m_nextCards);
    }

    public void ShowState(bool curRoundEnd)
    {
        if (curRoundEnd)
        {
            m_pobjRecruitmentCompleted.SetActive(true);
            m_pobjSekectCard.SetActive(false);
        }
        else
        {
            m_pobjRecruitmentCompleted.SetActive(false);
            m_pobjSekectCard.SetActive(true);
        }
    }
    public void OnClickSelectedCard()
    {
        UISystem.Instance.CreateMessageBox("GUI/EvilWave/EvilWaveSelectedCard", UILayer.ZOrder.Layer_MessageBox_Low,
            (box =>
        {
            // The list from the latest pick reply is preferred, and the list from entry is used if
            // no pick has been made yet.
            box.GetComponent<SelectCards>().Init(SelectCardData == null ? userSelectedCard : SelectCardData, SelectCards.ContentType.SelectedNomal);
        }));
    }

    public void OnClickClose()
    {
        (UISystem.Instance.Backward(this.gameObject) as EvilWave).RequestData(false);
    }

    public void OnClickStart()
    {
        UISystem.Instance.CreateWindow("GUI/EvilWave/EvilWaveMap");
    }

    /// <summary>
    /// Modes "1" and "3" reroll into the four-card layout. When the prop count is below the reroll
    /// cost, a prop box opens instead, and its result 2 opens the store. Otherwise the enter
    /// request is resent with ResetSelectCard and handled by EnterSelect.
    /// </summary>
    public void OnClickReRecruitment()
    {
        if (state == "3" || state == "1")
        {
            isThree = false;
        }
        if (Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.PropNum < Singleton<EvilWaveDataCenter>.Instance.ConsumePropInfos.ResetSelectCardNum)
        {
            string content = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_LackProp");
            string right = LanguageSystem.Instance.IDTable.GetUIString("Palace_BuyNow");
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeBoxPrefab", (layer) =>
            {
                layer.GetComponent<PropConsumeBox>().Init(content, "507", false, "", right, ret =>
                {
                    if (ret == 2)
                    {
                        UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", store =>
                        {
                            store.GetComponent<UIStoreNew>().OnClickMibao();
                        });
                    }
                });
            });
            return;
        }
        var form = new UnityEngine.WWWForm();
        form.AddField("ResetSelectCard", 1);
        GameServer.Instance.Request("evilWave.php?do=EnterSelect", form, EnterSelect);
    }

    /// <summary>
    /// The mode must be stored before the window is created, because OnLoad reads it.
    /// </summary>
    public static void Init(string _stata)
    {
        state = _stata;
        UISystem.Instance.CreateWindow("GUI/EvilWave/TeamRecruitment");
    }

    /// <summary>
    /// Remembers which extra option the recruitment opened by Init was bought with.
    /// </summary>
    private static EvilWaveDataCenter.eCardSelect selectType;

    public static void SetSelectType(EvilWaveDataCenter.eCardSelect _type)
    {
        selectType = _type;
    }
}
