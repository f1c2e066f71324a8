/*
 * Fills one selectable blessing card from a skill id with its name, category name, HTML
 * description and category icon, and picks the background from the current abyss layer's
 * special_pool flag. Clicking lights the card's highlight and sends OnBlessingSelectItem up the
 * hierarchy with this component, so a parent can react to the choice. Active and UnActive only
 * toggle the highlight.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class BlessingItemSelect : MonoBehaviour
{
    public int m_index { get; set; }
    public int m_id { get; set; }
    public UILabel m_title1;
    public UILabel m_title2;
    public NGUIHTML m_dec;
    public UITexture m_icon;
    public GameObject m_SelectLight;
    public GameObject m_New;
    public GameObject m_Bg1;
    public GameObject m_Bg2;
    public void Init(int _index, int id,bool isnew)
    {
        m_index = _index;
        m_id = id;

       m_New.SetActive(isnew);

        // Exactly one of the two backgrounds is shown, chosen by the layer's special_pool flag.
        m_Bg1.SetActive(!UserAbyssData.abyssLayerInstanceData.special_pool);
        m_Bg2.SetActive(UserAbyssData.abyssLayerInstanceData.special_pool);

        SkillData skillData = Singleton<SkillDataBase>.Instance.GetSkillData(id.ToString());

        if(m_title1)
        {
            m_title1.text = skillData.Name;
        }

        if(m_title2)
        {
            m_title2.text = UserAbyssData.GetBuffNameById(skillData.SkillCategory);
        }

        if(m_dec)
        {
            // The HTML engine's defaults are shared settings, so they are set here before Process
            // renders this description.
            HTMLEngine.HtEngine.DefaultFontFace = "Font_common";
            HTMLEngine.HtEngine.DefaultFontSize = 16;
            HTMLEngine.HtEngine.LinkHoverColor = HTMLEngine.HtEngine.DefaultLinkColor;
            m_dec.html = skillData.GetFullDesc(Singleton<SeasonDataBase>.Instance.SeasonGlobal);
            m_dec.Process();
            m_dec.gameObject.AddComponent<HTMLLinkNotifier_Entry>();
        }

        if(m_icon)
        {
            // If no icon exists for the category, the method returns and the current texture
            // stays; this is the last step, so nothing else is skipped.
            if (!ResourceSystem.Load<Texture>("Imgs/CrystalAbyss/Icon/icon_insbuff_" + skillData.SkillCategory))
                return;
            m_icon.mainTexture = ResourceSystem.Load<Texture>("Imgs/CrystalAbyss/Icon/icon_insbuff_" + skillData.SkillCategory);
        }
    }

    public void OnClickSelf()
    {
        Active();
        SendMessageUpwards("OnBlessingSelectItem", this);
    }

    public  void Active()
    {
        m_SelectLight.SetActive(true);
    }

    public void UnActive()
    {
        m_SelectLight.SetActive(false);
    }


}
