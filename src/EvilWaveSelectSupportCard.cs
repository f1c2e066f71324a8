using LitJson;
using UnityEngine;

/// <summary>
/// Picker of the combat section's extra support card: shows the offered cards and sends the
/// chosen one's index; the combat screen is then rebuilt from the reply, as after any support
/// change. Closing without a choice leaves the offer open (the combat screen offers it again).
/// </summary>
public class EvilWaveSelectSupportCard : UIMessageBox
{
    public UIGrid m_grid;
    public GameObject m_cardSocketPrefab;

    /// <summary>
    /// extraCards: the offered cards, each "cardId_level_skill" as the combat screen lists cards.
    /// </summary>
    public void init(JsonData extraCards)
    {
        for (int i = 0; i < extraCards.Count; i++)
        {
            string[] card = extraCards[i].ToString().Split('_');
            GameObject go = Instantiate(m_cardSocketPrefab, m_grid.transform);
            go.name = i.ToString("00");
            go.SetActive(true);
            EvilWaveCombatCardSocket socket = go.GetComponent<EvilWaveCombatCardSocket>();
            socket.Init(new UserCardInfo("0", card[0], int.Parse(card[1]), card[1] == "15", card[2]), false, true);
            int index = i;
            socket.OnSelectedCard += s => SelectCard(index);
        }
        m_cardSocketPrefab.SetActive(false);
        m_grid.Reposition();
    }

    private void SelectCard(int index)
    {
        EvilWaveDataCenter.EvilWaveSectionData section = Singleton<EvilWaveDataCenter>.Instance.CurrentSectionData;
        WWWForm form = new WWWForm();
        form.AddField("MapId", Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.MapId);
        form.AddField("CoordinateX", section.X);
        form.AddField("CoordinateY", section.Y);
        form.AddField("StepId", section.StepInfo.StepId);
        form.AddField("ChooseId", index);
        UISystem.Instance.StartLoading(gameObject);
        GameServer.Instance.Request("evilWave.php?do=SelectAddCard", form, res =>
        {
            UISystem.Instance.OnLoadOK(gameObject);
            if (!res.Success)
            {
                return;
            }
            EvilWaveCombatEvents combat = UISystem.Instance.FindWindow<EvilWaveCombatEvents>();
            if (combat != null)
            {
                combat.Init(res.Data);
            }
            Confirm();
        });
    }
}
