/*
 * Fills one skill entry row from its id. It first picks a highlighted or plain background
 * depending on whether the id is among the abyss theme ids, then looks the skill up. It shows
 * either the skill name at full opacity or a not-discovered label with the row's active sprites,
 * name and icon faded to 20%, and loads a category icon from one of two folders. Create must run
 * before any click, because the ID, visibility and enemy flag it stores decide whether
 * OnClickSelef opens the details popup and how that popup is initialised.
 */
using UnityEngine;
public class CrystalAbyssEntryDetails : MonoBehaviour
{
    public UILabel m_entryName;
    public UITexture level_icon;
    bool m_isShow = true;

    bool m_is_enemy_equipspells;
    public GameObject bg1;
    public GameObject bg2;
    public string ID { set; get; }
    public void Create(string id, bool isShow = true,bool is_enemy_equipspells = false)
    {
        if (UserAbyssData.abyssData.theme_ids != null)
        {
            if (bg1 && bg2)
            {
                // id must parse as an int here or int.Parse throws; bg2 plus white text marks a
                // theme entry, e.g. id "105" with theme_ids {105} shows bg2 and hides bg1.
                if (UserAbyssData.abyssData.theme_ids.Count > 0 && UserAbyssData.abyssData.theme_ids.Contains(int.Parse(id)))
                {    
                    bg1.SetActive(false);
                    bg2.SetActive(true);
                    m_entryName.color = Color.white;
                }
                else
                {
                    bg1.SetActive(true);
                    bg2.SetActive(false);
                   
                }
            }
         
            
                
        }



        m_is_enemy_equipspells = is_enemy_equipspells;
        ID = id;
        // The background choice above has already been applied even if this lookup fails; a null
        // result marks the entry not shown, skips setting text and icon, and makes clicks only
        // log.
        SkillData data = SkillDataBase.Instance.GetSkillData(id);
        m_isShow = isShow;
        if (data == null)
        {
            m_isShow = false;
            return;
        }
   
        if (!m_isShow)
        {  
            m_entryName.text = LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_NotDiscovered");

            // GetComponentsInChildren skips inactive objects by default, so sprites under
            // whichever background was deactivated above keep their alpha.
            var objs = this.gameObject.GetComponentsInChildren<UISprite> ();
            for (int i = 0; i < objs.Length; i++)
            {
                objs[i].color = new Color(objs[i].color.r, objs[i].color.g, objs[i].color.b, 0.2f);
                
				

            }

            m_entryName.color = new Color (m_entryName.color.r, m_entryName.color.g, m_entryName.color.b, 0.2f);
            if (level_icon)
            {
                
                level_icon.color = new Color(level_icon.color.r, level_icon.color.g, level_icon.color.b, 0.2f);
            }
        }
        else
        {
            
			m_entryName.text = data.Name;
            var objs = this.gameObject.GetComponentsInChildren<UISprite> ();
            for (int i = 0; i < objs.Length; i++)
            {
                objs[i].color = new Color(objs[i].color.r, objs[i].color.g, objs[i].color.b, 1.0f);
            }
            m_entryName.color = new Color (m_entryName.color.r, m_entryName.color.g, m_entryName.color.b, 1.0f);
            if (level_icon)
            {
                
                level_icon.color = new Color(level_icon.color.r, level_icon.color.g, level_icon.color.b, 1.0f);
            }
        }
            
        // Enemy-equipped entries take their icon from the card rune atlas folder and others from
        // the abyss icon folder, both named by skill category; when no texture loads, the icon
        // keeps whatever texture it had.
        if (m_is_enemy_equipspells)
        {
            if (level_icon)
            {
                if (ResourceSystem.Load<Texture>("UIAtlas/CardRuneObject/icon_skill_"+data.SkillCategory.ToString()))
                {
                    level_icon.mainTexture = ResourceSystem.Load<Texture>("UIAtlas/CardRuneObject/icon_skill_"+data.SkillCategory.ToString());
					
					
                }
				
            }
        }
        else
        {
          if (level_icon)
          {
            if (ResourceSystem.Load<Texture>("Imgs/CrystalAbyss/Icon/icon_skill_"+data.SkillCategory.ToString()))
            {
                level_icon.mainTexture = ResourceSystem.Load<Texture>("Imgs/CrystalAbyss/Icon/icon_skill_"+data.SkillCategory.ToString());
            }
          }   
        }
            
			

        

    }


    public void OnClickSelef()
    {
        // Undiscovered or unknown ids only log their ID and open nothing.
        if (!m_isShow)
        {
            Debug.Log("当前id没有获取： "+ID);
            return;  
        }
        
        string str = "skill:" + ID;
		
        OnLinkClicked(str);
		
    }
    public void OnLinkClicked(string linkText)
    {
        // Any details popup already open is cancelled first, so a new click replaces it.
        var popup = UISystem.Instance.FindMessageBox<EntryDetailsPopup>();
        
        if (popup != null)
        {
            popup.Cancel();
        }

        string path = "GUI/CrystalAbyss/EntryDetailsPopup";
        // The callback receives the created layer; Init gets the link text, e.g. skill:105, and
        // the enemy flag stored by Create.
        UISystem.Instance.CreateMessageBox(path, UILayer.ZOrder.Layer_Dialogue,layer =>
        {
            popup = layer as EntryDetailsPopup;
            popup.Init(linkText,m_is_enemy_equipspells);
        });

     
    }
}
