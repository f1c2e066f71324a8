/*
 * Shows one skill's icon, name and description in a popup that has a small and a large layout.
 * Init builds an HTML string from the skill's full description, its extra quote and an optional
 * card link, switches to the large box when extra text or a card link is present, and feeds the
 * same HTML to both boxes. Clicking a link in it closes any open detail box and opens a card or
 * keyword box.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;
using LitJson;

public class ExplorersSkillDetails : UIWindow
{
    public GameObject m_objBigDetail;//large detail box
    public GameObject m_objSmallDetail;// small detail box


    public UITexture[] m_textureIcons;// list box rule icon
    public UILabel[] m_labelSkillName;// list name box

    public SkillDiscrptionHtml m_htmlDescription; // rules and regulations will be displayed large format box  
    public SkillDiscrptionHtml m_htmlDescriptionSmall; // rules and regulations box will be displayed in the small box
    public UILabel m_labelSimple;


    public void Init(SkillData skill, string cardID="0")
    {
    
        // A null skill leaves whatever the popup showed before.
        if (skill != null)
        {

          
            Texture2D textureIcon = ResourceSystem.Load<Texture2D>("UIAtlas/CardRuneObject/icon_skill_" + skill.SkillCategory.ToString());
            string szSkillName = skill.Name;
            //refresh header
            for (int i = 0; i < 2; ++i)
            {
                m_textureIcons[i].mainTexture = textureIcon;
                m_labelSkillName[i].text = szSkillName;
            }

            //refresh detail
            string szHtml = "";
            szHtml += skill.GetFullDesc(
                Singleton<SeasonDataBase>.Instance.SeasonGlobal, 0, false);


            //HTML
            ShowSmallBoxs();
           
            if (!string.IsNullOrEmpty(skill.DescExtra))
            {
                ShowBigBoxs();
                if (string.IsNullOrEmpty(szHtml))
                {
                    szHtml += "<p/><p align=\"left\"><font size=\"18\" color=\"#aaaaaa\">\"" + skill.DescExtra + "\"</font></p>";
                }
                else
                {
                    szHtml += "<p/><p align=\"center\"><font size=\"18\" color=\"#aaaaaa\">\"" + skill.DescExtra + "\"</font></p>";
                }
            }

            if (szHtml.Contains("ExtraCard"))
            {
                ShowBigBoxs();
                //return word with a hyperlink is 10000+card id
                cardID = (int.Parse(cardID) - 10000).ToString();
                string name=Singleton<CardDataBase>.Instance.GetCardForID(cardID).CardName;
                string info = "<a href=\"card:" + cardID + "\"><u>"+ name + "</u></a>";
                szHtml =szHtml.Replace("ExtraCard", info);
            }


            m_htmlDescription.ExplorersInit(szHtml);
            m_htmlDescriptionSmall.ExplorersInit(szHtml);
        }
    }

    void ShowBigBoxs()
    {
        m_objBigDetail.SetActive(true);
        m_objSmallDetail.SetActive(false);
    }

    void ShowSmallBoxs()
    {
        m_objBigDetail.SetActive(false);
        m_objSmallDetail.SetActive(true);
    }

    /// <summary>
    /// Hides the popup rather than navigating back, so the window stays loaded for the next Init.
    /// </summary>
    void Backward()
    {
        gameObject.SetActive(false);
    }

    //HYPERLINKS BUTTON
    public void OnLinkClicked(string linkText)
    {
      
        CardRuneDetailsBox popup = UISystem.Instance.FindMessageBox<CardRuneDetailsBox>();
        if (popup != null)
        {
            popup.Cancel();
        }

       
        string path = "GUI/CommonWindows/CardRuneInfo/CardRuneDetailsKeywordBoxPrefab";
        // Links built in Init start with "card:", so they open the card box; any other link text
        // opens the keyword box.
        if (linkText.StartsWith("card"))
        {
            path = "GUI/CommonWindows/CardRuneInfo/CardRuneDetailsCardBoxPrefab";
        }

       
        UISystem.Instance.CreateMessageBox(path, UILayer.ZOrder.Layer_Dialogue,
             delegate (UIMessageBox layer)
             {
                 popup = layer as CardRuneDetailsBox;
                 popup.Init(linkText);
             });
    }

    protected override void OnLoad(UISystem.Navigation op)
    {
    } 

}
