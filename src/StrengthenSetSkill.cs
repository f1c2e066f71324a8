/*
 * Window for choosing a new skill for a card from server-generated candidates, with a material
 * card and a cash cost. Init shows the card and requests the current candidates, and each response
 * fills the m_skillEle elements by position. OnSelect records the chosen index, and OnSaveSkill
 * sends it with both card ids. A successful reply deducts the stored cost and passes the skill id
 * back to the previous CardGrowth window. OnUpdateSkill requests a new candidate set and clears
 * the selection, while Update scales the content to the screen shape.
 */
using UnityEngine;
using UnityEngine.UI;

public class StrengthenSetSkill : UIWindow
{
    public Transform m_tranContent;
    public Transform m_tranParent;
    public ArenakingSkillElement[] m_skillEle;

    private string m_strID;
    private string m_strMatID;
    private string m_strCash = "0";

    private CardObject cardObject;
    private int m_selectIndex = -1;  //选中哪个技能

    private int m_nWidthRecord;

    protected override void OnLoad(UISystem.Navigation op)
    {
        // The window opens in the loading state, and the OnLoadOK call in the skill response ends
        // it.
        op.startLoading = true;
    }

    /// <summary>
    /// id ：卡牌ID matID ：材料卡牌ID cash ：消耗
    /// </summary>
    public void Init(string id, string matID, int cash)
    {
        // Any card view from an earlier Init is destroyed before a new one is made.
        CardObject.Destroy(cardObject);
        m_strMatID = matID;
        m_strCash = cash.ToString();
        UserCardInfo userCardInfo = UserData.Instance.Cards.GetUserCardInfo(id);
        if (userCardInfo == null)
        {
            // For an unknown card id the window stays loading, no request is sent, and m_strID
            // keeps its earlier value.
            UISystem.Instance.StartLoading(gameObject);
            return;
        }
        m_strID = id;
        cardObject = CardObject.Create(CardObject.Type.Middle, m_tranParent);
        cardObject.Init(userCardInfo, 0);
        //-------------刷新技能--------------
        WWWForm form = new WWWForm();
        form.AddField("UserCardId", m_strID);
        GameServer.Instance.Request("evolution.php?do=GetSKills", form, NetRGetSkill);
    }

    /// <summary>
    /// 接收随机出来的技能
    /// </summary>
    private void NetRGetSkill(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.Success)
        {
            // Candidates fill elements by position, so the server list must not be longer than
            // m_skillEle. Elements past the list's end are not touched.
            for (int i = 0; i < ret.Data["SkillNews"].Count; i++)
            {
                m_skillEle[i].Init(ret.Data["SkillNews"][i].ToString(),i);
                m_skillEle[i].showBtn(true);
            }
        }
        else
        {
            // If the candidates fail to load, the window closes.
            UISystem.Instance.Backward(gameObject);
        }
    }

    private void OnGUICancel()
    {
        UISystem.Instance.Backward(gameObject);
    }

    private void OnClickCard()
    {
        CardRuneDetailsWindow.ShowUserCard(
            m_strID,
            CardRuneDetailsWindow.ButtonType.None,
            CardRuneDetailsWindow.ButtonType.None);
    }

    private void OnSelect(int index)
    {
        // Picking the index that is already selected does nothing. Otherwise every element is told
        // the new index.
        if (this.m_selectIndex == -1 || this.m_selectIndex != index)
        {
            this.m_selectIndex = index;
            for (int i = 0; i < m_skillEle.Length; i++)
            {
                m_skillEle[i].SetSelect(m_selectIndex);
            }
        }
    }

    /// <summary>
    /// 保存选择的技能
    /// </summary>
    private void OnSaveSkill()
    {
        // -1 means nothing is selected, so saving without a choice sends nothing.
        if (m_selectIndex < 0 || m_selectIndex >= m_skillEle.Length)
            return;
        NetSSelectNewSkill(m_skillEle[m_selectIndex].ID);
    }

    public void NetSSelectNewSkill(string id)
    {
        UISystem.Instance.StartLoading(gameObject);

        WWWForm form = new WWWForm();
        form.AddField("UserCardId1", m_strID);
        form.AddField("UserCardId2", m_strMatID);
        form.AddField("SkillId", id);
        GameServer.Instance.Request("evolution.php?do=SetSkill", form, NetRSelectNewSkill);
    }

    /// <summary>
    /// 接收选择技能后返回值
    /// </summary>
    private void NetRSelectNewSkill(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (!ret.Success)
            return;
        for (int i = 0; i < m_skillEle.Length; i++)
        {
            m_skillEle[i].showBtn(false);
        }
        // The cost given to Init is deducted only after the server accepts. For example, a cash of
        // 500 lowers Info.Cash by 500.
        UserData.Instance.Info.Cash -= int.Parse(m_strCash);
        // Backward returns the window shown before, which is cast to CardGrowth and receives the
        // id of the chosen skill.
        CardGrowth itemPrefab = UISystem.Instance.Backward(gameObject) as CardGrowth;
        itemPrefab.m_ObjCardEvolutionWash.setSkillBackward(m_skillEle[m_selectIndex].ID);
    }

    /// <summary>
    /// 刷新技能
    /// </summary>
    private void OnUpdateSkill()
    {
        NetSFreshSkill();
    }

    public void NetSFreshSkill()
    {
        UISystem.Instance.StartLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("UserCardId", m_strID);
        GameServer.Instance.Request("evolution.php?do=RefreshSkills", form, NetRFreshSkill);
    }

    /// <summary>
    /// 接收随机出来的技能
    /// </summary>
    private void NetRFreshSkill(GameServer.Response ret)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (ret.Success)
        {
            // Clearing the index keeps it from pointing at a replaced candidate.
            m_selectIndex = -1;//刷新之后未选择技能
            for (int i = 0; i < ret.Data["SkillNews"].Count; i++)
            {
                m_skillEle[i].Init(ret.Data["SkillNews"][i].ToString(),i);
                m_skillEle[i].showBtn(true);
            }
        }
        else
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
              delegate (UIMessageBox layer)
              {
                  layer.GetComponent<AlphaBox>().Init("http_io", "dialog_sclose");
              });
        }
    }

    private void Update()
    {
        // Rescales only when the width changes. m_nWidthRecord starts at 0, so the first frame on
        // any real screen runs the rescale.
        if (Screen.width == m_nWidthRecord) return;
        m_nWidthRecord = Screen.width;
        float ratio = Screen.height / (float)Screen.width;
        // Screens squarer than the threshold shrink the content: 1024x768 gives 0.75 and a scale
        // of 0.9, while 1920x1080 gives 0.5625 and a scale of 1.
        ratio = ratio > 0.59375f ? 0.9f : 1f;
        m_tranContent.localScale = new Vector3(ratio, ratio, 1);
    }
}
