/*
 * Window that lists the current abyss themes: on load it takes its title from the first theme's
 * skill name and stacks one entry per theme id, each with an icon and an HTML description, growing
 * the grid's collider to fit. Closing tells the server once that the themes were shown, then goes
 * back.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class CrystalAbyssAbnormalEntry : UIWindow
{
    public UILabel m_title;
    public GameObject m_prefab;
    public UIGrid m_grid;

    BoxCollider boxCollider;
    float itemInitialHight;     //初始item高度,包含缝隙

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.transparent = true;
        op.startTransferEffect = false;

        ShowTheme();

    }

    public void ShowTheme()
    {
        // With no theme ids the window shows nothing.
        if (UserAbyssData.abyssData.theme_ids.Count <= 0)
            return;
        SkillData skillData = Singleton<SkillDataBase>.Instance.GetSkillData(UserAbyssData.abyssData.theme_ids[0].ToString());
        m_title.text = skillData.Name;
        boxCollider = m_grid.GetComponent<BoxCollider>();
        // An item's height without text is the bg1 scale height plus 10 for the gap.
        itemInitialHight = m_prefab.transform.Find("bg1").transform.localScale.y + 10;
        m_grid.transform.localPosition = new Vector3(0, 0, 0);
        // Position and collider height start at 0 so CreateItem can stack items downward from the
        // top.
        boxCollider.size = new Vector3(boxCollider.size.x, 0, 0);

        for (int i = 0; i < UserAbyssData.abyssData.theme_ids.Count; i++)
        {
            CreateItem(UserAbyssData.abyssData.theme_ids[i].ToString(), i);
        }

    }

   public async void ReqShowTheme()
    {
        // When the flag is already set the window closes without a request; otherwise it closes
        // only after the server confirms, and on failure it stays open.
        if(UserAbyssData.abyssData.show_theme == false)
        {
            var result = await AbyssServiceController.ShowTheme();
            if(result.success)
            {
                UserAbyssData.abyssData.show_theme = true;
                UISystem.Instance.Backward(gameObject);
            }
        }
        else
        {
            UISystem.Instance.Backward(gameObject);
        }
    }

    public void CreateItem(string id, int index)
    {
        GameObject go = Instantiate(m_prefab);
        go.gameObject.SetActive(true);
        go.transform.parent = m_grid.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.transform.localEulerAngles = Vector3.zero;

        SkillData skillData = Singleton<SkillDataBase>.Instance.GetSkillData(id);

        UITexture icon = go.transform.Find("icon_lv").GetComponent<UITexture>();
        NGUIHTML dec = go.transform.Find("dec").GetComponent<NGUIHTML>();
        if (icon)
        {

            if (ResourceSystem.Load<Texture>("Imgs/CrystalAbyss/Icon/icon_skill_" + skillData.SkillCategory) != null)
            {
                icon.mainTexture = ResourceSystem.Load<Texture>("Imgs/CrystalAbyss/Icon/icon_skill_" + skillData.SkillCategory);
            }
        }

        if (dec)
        {
            HTMLEngine.HtEngine.DefaultFontFace = "Font_common";
            HTMLEngine.HtEngine.DefaultFontSize = 18;
            HTMLEngine.HtEngine.LinkHoverColor = HTMLEngine.HtEngine.DefaultLinkColor;
            dec.html = skillData.GetFullDesc(Singleton<SeasonDataBase>.Instance.SeasonGlobal);
            dec.Process();
            dec.gameObject.AddComponent<HTMLLinkNotifier_Entry>();

            // Each item sits at y = -(collider height so far), then the collider grows by its
            // height and its center moves to half that depth. With itemInitialHight 110 and text
            // 40 high, item 0 sits at 0, the collider becomes 150 tall with its center at -75, and
            // item 1 sits at -150.
            var curHight = dec.Height + itemInitialHight;
            go.transform.localPosition = new Vector3(0, -boxCollider.size.y, 0);
            go.transform.localScale = Vector3.one;
            go.name = index.ToString();
            boxCollider.size += new Vector3(0, curHight, 0);
            boxCollider.center = new Vector3(0, -boxCollider.size.y * 0.5f, 0);
        }
       m_grid.repositionNow = true;

    }


    public void OnClickClose()
    {
        ReqShowTheme();
    }
}
