/*
 * Asks the server for the enemy lineup whenever the panel is enabled, then fills the view from the
 * response: enemy cards in a grid padded with card backs, rune slots, reward points and optional
 * entry themes. ShowEnemies is the request callback, and it rebuilds everything from that
 * response. It stores the parsed cards in us and the runes in ur so the click handlers can open a
 * details window for the clicked object. Card clicks find their entry in us by the Index stored on
 * the object. Rune clicks search ur by the rune ID stored on the object.
 */
using LitJson;
using System.Linq;
using UnityEngine;

public class StarExpeditionEnemyDescription : MonoBehaviour
{
    public UILabel m_labelReward;

    public GameObject[] runes;

    public GameObject enemy;

    public GameObject cardBack;

    public Transform enemySwpan;

    /// <summary>
    /// Parsed enemy cards, indexed by slot; OnEnemyClick reads them through the Index stored on
    /// each card object.
    /// </summary>
    private UserCardInfo[] us;

    /// <summary>
    /// Parsed runes, one entry per rune slot; entries for slots past the number of runes returned
    /// stay null.
    /// </summary>
    private UserRuneInfo[] ur;

    public UIGrid m_objGrids;

    public UIDraggablePanel m_objDraggablePanel;

    public GameObject itemPrefab;

    private void OnEnable()
    {
        // Each enabling sends a fresh request, so the view is rebuilt every time the panel opens.
        GameServer.Instance.Request("pve.php?do=GetEnemy", new WWWForm(), ShowEnemies);
    }

    private void ShowEnemies(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(base.gameObject);
        if (res.NetError)
        {
            // On a network error the window steps back and the view is left as it was.
            UISystem.Instance.Backward(base.gameObject, null);
            return;
        }
        JsonData enemyCards = res.Body["Card"];
        for (int i = 0; i < enemySwpan.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so childCount does not shrink during
            // this loop and every old child is removed.
            Object.Destroy(enemySwpan.GetChild(i).gameObject);
        }
        us = new UserCardInfo[enemyCards.Count];
        int slotCount = 0;
        // The grid shows at least 30 slots: 12 cards give 30 slots, 18 of them card backs, while
        // 35 cards give 35 slots and no backs.
        slotCount = ((30 - enemyCards.Count >= 0) ? 30 : enemyCards.Count);
        for (int slot = 0; slot < slotCount; slot++)
        {
            if (slot < enemyCards.Count)
            {
                GameObject enemyObject = Object.Instantiate(enemy, enemySwpan);
                enemyObject.GetComponent<UIButtonMessage>().target = base.gameObject;
                enemyObject.GetComponent<UIDragPanelContents>().draggablePanel = enemySwpan.parent.GetComponent<UIDraggablePanel>();
                CardElement cardElement = enemyObject.GetComponentInChildren<CardElement>();
                CardData cardForID = Singleton<CardDataBase>.Instance.GetCardForID(enemyCards[slot]["CardId"].ToString());
                // Stored before the card lookup, so each us index matches the slot index.
                us[slot] = new UserCardInfo(enemyCards[slot]);
                if (cardForID == null)
                {
                    // An unknown card ID ends the whole method, which skips later cards, grid
                    // repositioning, the reward label, runes and themes for this response.
                    return;
                }
                enemyObject.GetComponent<EnemyObjectID>().ID = enemyCards[slot]["CardId"].ToString();
                enemyObject.GetComponent<EnemyObjectID>().Index = slot;
                cardElement.Init(cardForID);
                cardElement.Active(cardForID, 0);
                SkillData skill = Singleton<SkillDataBase>.Instance.GetSkillData(enemyCards[slot]["SkillNew"].ToString());
                SetEnemy(enemyObject.transform, ref cardForID, ref skill);
            }
            else
            {
                Object.Instantiate(cardBack, enemySwpan);
            }
        }
        enemySwpan.GetComponent<UIGrid>().repositionNow = true;
        m_labelReward.text = res.Body["AwardPoint"].ToString();
        JsonData enemyRunes = res.Body["Rune"];
        ur = new UserRuneInfo[runes.Length];
        for (int j = 0; j < runes.Length; j++)
        {
            // Slots beyond the number of runes returned are hidden; for example, 2 runes and 4
            // slots hide slots 2 and 3.
            if (j > enemyRunes.Count - 1)
            {
                runes[j].gameObject.SetActive(value: false);
                continue;
            }
            runes[j].gameObject.SetActive(value: true);
            RuneData runeForID = Singleton<RuneDataBase>.Instance.GetRuneForID(enemyRunes[j]["RuneId"].ToString());
            // The level goes through int.Parse, so a non-numeric level throws here.
            ur[j] = new UserRuneInfo(string.Empty, enemyRunes[j]["RuneId"].ToString(), int.Parse(enemyRunes[j]["Level"].ToString()));
            runes[j].GetComponent<RuneObject>().Init(runeForID, int.Parse(enemyRunes[j]["Level"].ToString()));
            runes[j].GetComponent<EnemyObjectID>().ID = enemyRunes[j]["RuneId"].ToString();
        }
        // Themes are shown only when EntryStatus is present and equals "1"; otherwise the theme
        // grid keeps whatever it held before.
        if (res.Body.Contains("EntryStatus") && res.Body["EntryStatus"].ToString() == "1")
        {
            JsonData node_entry_themes_info = res.Body["EntryInfos"];
            SetEntryTheme(node_entry_themes_info);
        }
    }

    private void SetEnemy(Transform tr, ref CardData cardInfo, ref SkillData skill)
    {
        string spriteName = null;
        // Race selects the frame sprite, and values outside 1 to 5 get the default frame.
        switch (int.Parse(cardInfo.Race))
        {
            case 1:
                spriteName = "wangguo_kuang";
                break;
            case 2:
                spriteName = "senglin_kuang";
                break;
            case 3:
                spriteName = "manhuang_kuang";
                break;
            case 4:
                spriteName = "diyu_kuang";
                break;
            case 5:
                spriteName = "mozu_kuang";
                break;
            default:
                spriteName = "sucai_kuang";
                break;
        }
        tr.Find("fram").GetComponent<UISprite>().spriteName = spriteName;
        if (skill != null)
        {
            tr.Find("Skill").GetComponent<UILabel>().text = skill.Name;
            tr.Find("SkillBg").GetComponent<UITexture>().mainTexture = ResourceSystem.Load<Texture>("UIAtlas/CardRuneObject/icon_skill_" + skill.SkillCategory);
        }
        else
        {
            tr.Find("Skill").GetComponent<UILabel>().text = string.Empty;
        }
    }

    public void SetEntryTheme(JsonData data)
    {
        if (m_objGrids.transform.childCount != 0)
        {
            // Every existing item is hidden first and then reused by position, so items beyond
            // data.Count stay hidden.
            for (int i = 0; i < m_objGrids.transform.childCount; i++)
            {
                m_objGrids.transform.GetChild(i).gameObject.SetActive(value: false);
            }
        }
        m_objGrids.Reposition();
        m_objDraggablePanel.ResetPosition();
        m_objGrids.transform.localPosition = new Vector3(0f, 0f, 0f);
        for (int i = 0; i < data.Count; i++)
        {
            GameObject themeItem;
            if (m_objGrids.transform.childCount > i)
            {
                themeItem = m_objGrids.transform.GetChild(i).gameObject;
            }
            else
            {
                // New items are created only when the grid has fewer children than there are
                // themes.
                themeItem = Object.Instantiate(itemPrefab);
            }
            themeItem.SetActive(value: true);
            themeItem.transform.parent = m_objGrids.transform;
            themeItem.transform.localPosition = new Vector3(0f, 0f, 0f);
            themeItem.transform.localScale = Vector3.one;
            // Each item is named and initialised with its zero-based index.
            themeItem.name = i.ToString();
            themeItem.GetComponent<EntryThemeObjectAttribute>().Init(i.ToString(), data[i].ToString());
        }
        m_objDraggablePanel.ResetPosition();
        m_objGrids.Reposition();
        m_objGrids.repositionNow = true;
    }

    private void OnEnemyClick(GameObject ob)
    {
        CardRuneDetailsWindow.Options options = default(CardRuneDetailsWindow.Options);
        options.seasonSpecific = UISystem.Instance.FindWindow<StarExpeditionInterface>().Season;
        options.spellDescSpecialMode = true;
        // Index was set when the card was built in ShowEnemies, so it maps straight into us.
        CardRuneDetailsWindow.ShowUserCard(us[ob.GetComponent<EnemyObjectID>().Index], options);
    }

    private void OnRuneClick(GameObject ob)
    {
        CardRuneDetailsWindow.Options options = default(CardRuneDetailsWindow.Options);
        options.seasonSpecific = UISystem.Instance.FindWindow<StarExpeditionInterface>().Season;
        options.spellDescSpecialMode = true;
        // SingleOrDefault throws if two runes share the clicked ID and yields null if none
        // matches.
        CardRuneDetailsWindow.ShowUserRune(ur.SingleOrDefault((UserRuneInfo a) => a != null && a.RuneId == ob.GetComponent<EnemyObjectID>().ID), options);
    }

    private void OnCancelButton()
    {
        base.gameObject.SetActive(value: false);
    }
}
