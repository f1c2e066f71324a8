/*
 * Handles a meditate choice. DoHandle opens the card selection box in meditate mode with the coin
 * cost, DoMeditate takes the confirmed cards and sends a skill wash request, and
 * OnMeditateCallback deducts costs locally, raises the stored coin cost, refreshes the choice
 * buttons and opens the result window with the old and new skills. The fields carry state between
 * these steps, so DoHandle must run before WashSkill, which reads the section data, the choose id
 * and the chosen cards.
 */
using LitJson;
using UnityEngine;

/// <summary>
/// 冥想事件处理
/// </summary>
public class EvilWaveMeditateEventHandle : EvilWaveEventHandleBase
{
    private SelectCards selectCardBox;

    private JsonData m_sectionData;

    private string chooseId;

    private int needCons;

    private SelectCards.CardShowSimple[] MeditateCards;

    private string oldSkill;

    private string newSkill;

    private GameObject m_loadingObj;

    private bool ismindfulmeditation;

    /// <summary>
    /// 处理事件
    /// </summary>
    /// <param name="sendlayer"></param>
    /// <param name="chooseId"></param>
    /// <param name="data"></param>
    public override void DoHandle(UIWindow sendlayer, string chooseId, JsonData data)
    {
        this.chooseId = chooseId;
        m_sectionData = data;

        UISystem.Instance.CreateMessageBox("GUI/EvilWave/EvilWaveSelectedCard",UILayer.ZOrder.Layer_MessageBox_Low, box =>
        {
            selectCardBox = box.GetComponent<SelectCards>();
            needCons = int.Parse(data["stepInfo"]["NeedCoins"].ToString());
            selectCardBox.Init(SelectCards.ContentType.Meditate, false);
            selectCardBox.OnConfirm += DoMeditate;
            selectCardBox.NeedConCount = needCons;
        });
    }

    private void DoMeditate(SelectCards box, SelectCards.CardShowSimple[] userCards)
    {
        // Confirming with no cards does nothing, and only the first card is ever sent.
        if (userCards.Length == 0)
            return;

        MeditateCards = userCards;
        UISystem.Instance.StartLoading(selectCardBox.gameObject);
        WashSkill(new System.Action<GameServer.Response>(OnMeditateCallback), box.isMindfulMeditation);
    }

    //洗练技能，重置技能都要调用
    public void WashSkill(System.Action<GameServer.Response> callback, bool isMindfulMeditation, bool washOld = false)
    {
        ismindfulmeditation = isMindfulMeditation;
        WWWForm form = new WWWForm();
        form.AddField("MapId", Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.MapId);
        form.AddField("CoordinateX", m_sectionData["x"].ToString());
        form.AddField("CoordinateY", m_sectionData["y"].ToString());
        form.AddField("StepId", m_sectionData["stepInfo"]["StepId"].ToString());
        form.AddField("ChooseId", chooseId);
        if (isMindfulMeditation)
            form.AddField("StrengByProp", "1");
        else
            form.AddField("StrengByProp", "0");
        form.AddField("UserCardId", MeditateCards[0].user_card_id);
        // Sends oldSkill, which is set only by a successful wash reply, so this option needs an
        // earlier wash on this handler.
        if (washOld)
        {
            form.AddField("OldCardSkill", oldSkill);
        }

        GameServer.Instance.Request("evilWave.php?do=WashCardSkill", form, callback);
    }

    //这里根据返回值的oldSkill newSkill判断是否出现重置选项//洗练之后回调
    private void OnMeditateCallback(GameServer.Response ret)
    {
        // Loading ends before the success check, so a failed reply also clears it.
        UISystem.Instance.OnLoadOK(selectCardBox.gameObject);
        if (ret.Success)
        {
            Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.Tokens -= needCons;
            if (ismindfulmeditation)
            {
                Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.PropNum -= Singleton<EvilWaveDataCenter>.Instance.ConsumePropInfos.WashSkillPropNum;
            }
            // The cost rises by the second '_' part of StepValue. For example, NeedCoins 10 and
            // StepValue "x_5" store "15", which the next DoHandle on the same data reads.
            m_sectionData["stepInfo"]["NeedCoins"] = (needCons + int.Parse(m_sectionData["stepInfo"]["StepValue"].ToString().Split('_')[1])).ToString();
            EvilWaveSelectEvent selectEventLayer = UISystem.Instance.TopWindow as EvilWaveSelectEvent;
            // Refreshes the buttons only when the choice window is on top.
            if (selectEventLayer != null)
            {
                selectEventLayer.ReInitButton();
            }
            oldSkill = ret.Data["oldSkill"].ToString();
            newSkill = ret.Data["newSkill"].ToString();
            selectCardBox.Confirm();

            UISystem.Instance.CreateWindow("GUI/EvilWave/MapEvent/EvilWaveSkillMeditate", layer => layer.GetComponent<EvilWaveSkillMeditate>().Init(this, 
                MeditateCards[0],oldSkill,newSkill));
        }
    }
}
