/*
 * Runs the setup window for three teams' card and rune selections. Init takes the per-team card
 * and rune id lists, the group ids and the DevilTrialsInterface, then selects team 0, which fills
 * the card and rune slots. Team buttons switch the selection, and the edit buttons open
 * DevilSetCardRune for the selected team. ChangeCard and ChangeRune put an id into a team's list,
 * reusing a slot before appending. SaveChange joins the non-null ids with underscores and posts
 * them with the team's group id, and OnSaved sets the interface's Changed flag. Update rescales
 * the panels when the screen width changes.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class DevilTrialsConfigure : UIWindow
{
    #region UI Binding
    public UISprite[] teams;
    public Transform runes;
    public Transform cards;
    #endregion

    #region Struct
    /// <summary>
    /// Card id lists indexed by team. A null entry is an empty slot left by ChangeCard.
    /// </summary>
    public List<string>[] peakCards { get; private set; }
    public List<string>[] peakRunes { get; private set; }
    /// <summary>
    /// Group id per team, sent as GroupId by SaveChange.
    /// </summary>
    public string[] m_groupId { get; private set; }
    #endregion

    #region Member Variable
    int selectedTeam;
    DevilTrialsInterface peakInterface;
    #endregion

    #region Control Callback
    protected override void OnLoad(UISystem.Navigation op)
    {
        // Reset here, so the later SelectTeam(0) from Init sees no previous team to deselect.
        selectedTeam = 0;
        
    }

    #endregion

    #region Logic Function
    public void Init(List<string>[] cards, List<string>[] runes, string[] groupId, DevilTrialsInterface script)
    {
        peakCards = cards;
        peakRunes = runes;
        m_groupId = groupId;
        peakInterface = script;
        // SelectTeam always reactivates the team and calls SetTeam, so the slots are refilled even
        // when team 0 is already selected.
        SelectTeam(0);
    }

    public void Refresh(List<string>[] cards, List<string>[] runes, string[] groupId)
    {
        // The interface is marked Changed before the lists are replaced, and the existing
        // interface is kept.
        peakInterface.Changed = true;
        Init(cards, runes, groupId, peakInterface);
    }

    void SelectTeam(int team)
    {
        // The old team is greyed only when it differs from the new one. The new team is always set
        // active.
        if (selectedTeam != team)
        {
            teams[selectedTeam].color = Color.gray;
            teams[selectedTeam].transform.parent.Find("Active").gameObject.SetActive(false);
            teams[selectedTeam].transform.parent.Find("Deactive").gameObject.SetActive(true);
        }
        selectedTeam = team;
        teams[selectedTeam].color = Color.white;
        teams[selectedTeam].transform.parent.Find("Active").gameObject.SetActive(true);
        teams[selectedTeam].transform.parent.Find("Deactive").gameObject.SetActive(false);
        SetTeam(selectedTeam);
    }

    void SetTeam(int team)
    {
        // Returning here also skips the rune slots, so missing card lists leave both panels
        // untouched.
        if (peakCards == null || peakCards[team] == null)
        {
            return;
        }

        int length = cards.childCount;
        for (int i = 0; i < length; ++i)
        {
            DevilCheckItem item = cards.GetChild(i).GetComponent<DevilCheckItem>();
            if (i < peakCards[team].Count)
            {
                // Children beyond the list length are set empty with a null id. With 5 children
                // and 3 ids, children 3 and 4 are empty.
                item.Init(false, peakCards[team][i], team, this);
            }
            else
            {
                item.Init(true, null, team, this);
            }
        }

        if (peakRunes == null || peakRunes[team] == null)
        {
            return;
        }

        length = runes.childCount;
        for (int i = 0; i < length; ++i)
        {
            DevilRuneCheckItem item = runes.GetChild(i).GetComponent<DevilRuneCheckItem>();
            if (i < peakRunes[team].Count)
            {
                item.Init(false, peakRunes[team][i], team, this);
            }
            else
            {
                item.Init(true, null, team, this);
            }
        }
    }
    #endregion

    #region UI Binding

    void OnBtnTeam1()
    {
        // Clicking the team that is already selected does nothing.
        if (selectedTeam != 0)
            SelectTeam(0);
    }

    void OnBtnTeam2()
    {
        if (1 != selectedTeam)
            SelectTeam(1);
    }

    void OnBtnTeam3()
    {
        if (2 != selectedTeam)
            SelectTeam(2);
    }
    void OnBtnEditCard()
    {
        UISystem.Instance.CreateWindow(
            "GUI/DevilTrials/DevilSetCardRune",
            layer =>
            {
                // Race comes from the interface's data. The first argument is true for card
                // editing, while OnBtnEditRune passes false.
                layer.GetComponent<DevilSetCardRune>().Init(true, selectedTeam, this, int.Parse(peakInterface.data["Race"].ToString()));
            }
            );
    }

    void OnBtnEditRune()
    {
        UISystem.Instance.CreateWindow(
            "GUI/DevilTrials/DevilSetCardRune",
            layer =>
            {
                layer.GetComponent<DevilSetCardRune>().Init(false, selectedTeam, this, int.Parse(peakInterface.data["Race"].ToString()));
            }
            );
    }

    void OnBtnBack()
    {
        UISystem.Instance.Backward(gameObject);
    }
    #endregion

    /// <summary>
    /// A matching old id is nulled and its index remembered. A new id then goes into that index, or
    /// else into the first null slot, or else is appended. With a null new id the old slot stays
    /// null. For [a,null,b], adding c with no old id gives [a,c,b].
    /// </summary>
    public void ChangeCard(string oldUserId,string newUserId, int group)
    {

        int index = -1;
        int count = peakCards[group].Count;
        if (oldUserId != null)
        {
            for (int i = 0; i < count; ++i)
            {
                if (peakCards[group][i] == oldUserId)
                {
                    index = i;
                    peakCards[group][index] = null;
                    break;
                }
            }
        }

        if(newUserId != null)
        {
            if(index > -1)
            {
                // The new id takes the nulled slot, so the list keeps its length.
                // For [a,b], replacing a with c gives [c,b].
                peakCards[group][index] = newUserId;
            }
            else
            {
                bool find = false;
                count = peakCards[group].Count;
                for(int i = 0; i < count; ++i)
                {
                    if(peakCards[group][i] == null)
                    {
                        peakCards[group][i] = newUserId;
                        find = true;
                        break;
                    }
                }

                if (!find)
                {
                    peakCards[group].Add(newUserId);
                }
            }
        }
    }

    /// <summary>
    /// Applies the same replace, reuse-null and append rules as ChangeCard, but to the team's rune
    /// list.
    /// </summary>
    public void ChangeRune(string oldUserId, string newUserId, int group)
    {

        int index = -1;
        int count = peakRunes[group].Count;
        if (oldUserId != null)
        {
            for (int i = 0; i < count; ++i)
            {
                if (peakRunes[group][i] == oldUserId)
                {
                    index = i;
                    peakRunes[group][index] = null;
                    break;
                }
            }
        }

        if (newUserId != null)
        {
            if (index > -1)
            {
                peakRunes[group][index] = newUserId;
            }
            else
            {
                bool find = false;
                count = peakRunes[group].Count;
                for (int i = 0; i < count; ++i)
                {
                    if (peakRunes[group][i] == null)
                    {
                        peakRunes[group][i] = newUserId;
                        find = true;
                        break;
                    }
                }

                if (!find)
                {
                    peakRunes[group].Add(newUserId);
                }
            }
        }
    }

    private void SaveChange(int group, bool isCard)
    {
        UISystem.Instance.StartLoading(gameObject);

        StringBuilder cardIds = new StringBuilder();
        // Null slots are skipped and each id gets a leading "_", which is removed afterwards.
        // [a,null,b] becomes "a_b", and a list of only nulls becomes "".
        int count = peakCards[group].Count;
        for (int i = 0; i < count; ++i)
        {
            if (peakCards[group][i] != null)
            {
                cardIds.Append("_");
                cardIds.Append(peakCards[group][i]);
            }
        }

        if (cardIds.Length > 0)
        {
            cardIds.Remove(0, 1);
        }

        StringBuilder runeIds = new StringBuilder();
        count = peakRunes[group].Count;
        for (int i = 0; i < count; ++i)
        {
            if (peakRunes[group][i] != null)
            {
                runeIds.Append("_");
                runeIds.Append(peakRunes[group][i]);
            }
        }
        if (runeIds.Length > 0)
        {
            runeIds.Remove(0, 1);
        }

        WWWForm form = new WWWForm();
        form.AddField("GroupId", m_groupId[group]);
        form.AddField("CardIds", cardIds.ToString());
        form.AddField("RuneIds", runeIds.ToString());
        // The group id and both joined id strings are posted together in one save request.
        GameServer.Instance.Request("peakarena.php?do=SaveUserCardGroup", form, OnSaved);
    }

    void OnSaved(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        // Changed is set even on failure, and a failed save also closes this window.
        peakInterface.Changed = true;
        if (!res.Success)
        {
            UISystem.Instance.Backward(gameObject);
        }
    }


    /// <summary>
    /// Starts at 0, so the first Update always applies a scale.
    /// </summary>
    int m_nWidthRecord = 0;
    private void Update()
    {
        base.Update();
        if (Screen.width == m_nWidthRecord)
            return;
        m_nWidthRecord = Screen.width;
        float scale = (Screen.height / (float)Screen.width);
        // A height/width ratio above 0.59375 gives 0.9, otherwise 1. At 1024x768 the ratio is
        // 0.75, giving 0.9, and at 1920x1080 it is 0.5625, giving 1.
        scale = (scale > 0.59375f) ? 0.9f : 1;

        Vector3 vectorScale = new Vector3(scale, scale, 1) ;
        cards.localScale = vectorScale;
        runes.localScale = vectorScale;
        // Only the parent of the first team sprite is scaled.
        teams[0].transform.parent.localScale = vectorScale;
    }
}
