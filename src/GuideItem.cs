/*
 * Drives one entry of the wasteland guide list. Init stores an id, fills the title, tip and enter
 * labels from language keys built with that id, and loads a banner texture; the entry is dimmed
 * when the OpenUpWasteland window's islock does not return 1. The enter button then dispatches on
 * the same id to one of ten destinations. Most open a window by prefab path, and some first check
 * the player's level and show an AlphaBox notice instead when it is too low.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GuideItem : MonoBehaviour {
    public UILabel m_lab_Tasktatle;
    public UILabel m_lab_Taskdescribe;
    public UITexture m_tex_Taskicon;
    public UILabel m_lab_Enter;
    public int Id;

    public void Init(int id)
    {
        Id = id;

        // Keys and the banner path are the id appended to a fixed prefix, so id 3 reads
        // OpenUpWasteland_EnterTitle3 and loads kaihuang_banner3; islock equal to 1 gives the
        // plain look.
        if (UISystem.Instance.FindWindow<OpenUpWasteland>().islock(id) == 1)
        {
            m_lab_Tasktatle.text =LanguageSystem.Instance.IDTable.GetUIString("OpenUpWasteland_EnterTitle" + id );
            m_lab_Taskdescribe.text = LanguageSystem.Instance.IDTable.GetUIString("OpenUpWasteland_EnterTip" + id );            
            m_lab_Enter.text = LanguageSystem.Instance.IDTable.GetUIString("OpenUpWasteland_Enter");
            ResourceSystem.LoadAsync("UIAtlas/OpenUpWasteland/kaihuang_banner" + id, (asset) =>
            {
                if (asset != null)
                {
                    m_tex_Taskicon.mainTexture = asset as Texture;
                }
            });
        }
        else
        {
            // Otherwise the title and enter texts are prefixed with NGUI colour tags and the icon
            // is drawn at half alpha. In both branches a null asset leaves the icon texture as it
            // was.
            m_lab_Tasktatle.text ="[C8BB94]"+ LanguageSystem.Instance.IDTable.GetUIString("OpenUpWasteland_EnterTitle" + id );
            m_lab_Taskdescribe.text = LanguageSystem.Instance.IDTable.GetUIString("OpenUpWasteland_EnterTip" + id );
            m_lab_Enter.text ="[8A8A8A]"+ LanguageSystem.Instance.IDTable.GetUIString("OpenUpWasteland_Enter");
            m_tex_Taskicon.alpha = 0.5f;
            ResourceSystem.LoadAsync("UIAtlas/OpenUpWasteland/kaihuang_banner" + id, (asset) =>
            {
                if (asset != null)
                {
                    m_tex_Taskicon.mainTexture = asset as Texture;
                }
            });
        } 
    }

    public void OnclickGuideEnter()
    {
        // Ids 0 to 9 each map to one handler; any other id does nothing.
        switch (Id)
        {
            case 0:
                OnOutCity();
                break;
            case 1:
                OnClickDungeonMain();
                break;
            case 2:
                OnClickMaze();
                break;
            case 3:
                OnClickRankBattle();
                break;
            case 4:
                OnShop();
                break;
            case 5:
                OnClickCardRune();
                break;
            case 6:
                OnClickRuneStrengthen();
                break;
            case 7:
                OnClickLegionButton();
                break;
            case 8:
                OnNewsLetter();
                break;
            case 9:
                OnClickAchievement();
                break;
            default:
                break;
        }

    }
    void OnNewsLetter()
    {
        Debug.Log("OnClick News Letter");

        // Both UserActivity flags are set before init() is called, so they already hold true when
        // it runs.
        UserActivity.Instance.isCreate = true;
        UserActivity.Instance.GuideCreate = true;
        UserActivity.Instance.init();
    }

    void OnClickAchievement()
    {
        UISystem.Instance.CreateWindow("GUI/Menu_Achievement/Menu_Achievement");
    }
    public void OnClickRuneStrengthen()
    {
        // Levels below 21 get the openTempleByLevel notice and no window; level 21 and above open
        // the rune tower.
        if (UserData.Instance.Info.Level < 21)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
            {
                layer.GetComponent<AlphaBox>().Init("openTempleByLevel", "dialog_sclose");
            });
            return;
        }

        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/Rune/RuneTowerWindowPrefab", layer =>
        {
        });
    }

	public void OnClickMaze()
    {
		// The stage id is fixed at 13; the maze window opens only when that stage's data has
		// isMaze set, otherwise a notice is shown.
		string stage = "13";
        if (Singleton<MapDataBase>.Instance.GetStageData(stage).isMaze)
		{
			UISystem.Instance.CreateWindow("GUI/Maze/MazeUI", layer =>{
				layer.GetComponent<MazeUI>().Init(stage);
			});
		}
		else
		{
			UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",(layer) =>
            {
                layer.GetComponent<AlphaBox>().Init("OpenUpWasteland_MazeTips", "dialog_sclose");
            });
		}
	}

    public void OnClickDungeonMain()
    {
        // The dungeon needs level 30; at 29 the dungeonLevelDown notice is shown and the method
        // returns.
        if (UserData.Instance.Info.Level< 30)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
            {
                layer.GetComponent<AlphaBox>().Init("dungeonLevelDown", "dialog_sclose");
            });
            return;
        }
        UISystem.Instance.CreateWindow("GUI/Arena/Dungeon/DungeonMain");
    }

    public void OnClickLegionButton()
    {
            UISystem.Instance.CreateWindow("GUI/Society/legion/LegionTab");
    }
    void OnShop()
    {
        UISystem.Instance.CreateWindow("GUI/Store/UIStoreNew", (layer) =>
        {
            // OnClickHeishi is called on the store inside the creation callback, once its window
            // exists.
            layer.GetComponent<UIStoreNew>().OnClickHeishi();
        });
    }
    void OnClickRankBattle()
    {
        // Rank battle and OnClickArenan share the level 11 gate and the openArenaByLevel notice
        // key.
        if (UserData.Instance.Info.Level < 11)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
            {
                layer.GetComponent<AlphaBox>().Init("openArenaByLevel", "dialog_sclose");
            });
            return;
        }
        UISystem.Instance.CreateWindow("GUI/Arena/RankBattle/RankBattle");
    }

    public void OnClickCardRune()
    {
        // Card growth opens from level 7; below that the openGrowthByLevel notice appears.
        if (UserData.Instance.Info.Level < 7)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
            {
                layer.GetComponent<AlphaBox>().Init("openGrowthByLevel", "dialog_sclose");
            });
            return;
        }
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/CardGrowth");
    }

    public void OnClickArenan()
    {
        if (UserData.Instance.Info.Level < 11)
        {
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", (layer) =>
            {
                layer.GetComponent<AlphaBox>().Init("openArenaByLevel", "dialog_sclose");
            });
            return;
        }
        UISystem.Instance.CreateWindow("GUI/Arena/Arena");
    }

    void OnOutCity()
    {
        UISystem.Instance.CreateWindow("GUI/OutCity/OutCityUI");
    }

}
