/*
 * One maze button. Init(int, int, GameObject) sets up a sub-maze item from a 0 or 1 flag and a map
 * ID. Init(bool, GameObject) sets up the large item. OnClickMaze acts on the m_bSatus those calls
 * stored. Whether m_uiSpriteopen is assigned decides which click branch runs. m_parent must carry
 * MysticMazeUI for the branch that opens MazeShow.
 */
using UnityEngine;

public class mazeItem : MonoBehaviour
{
    public StringIDLabel m_strlabelName;
    public UISprite m_bk;
    public BoxCollider m_box;
    public UISprite m_uiSpriteopen;

    private int m_n32ID;
    private bool m_bSatus = true;
    private GameObject m_parent;

    public void Init(int flag, int id, GameObject obj)
    {
        m_n32ID = id;
        m_parent = obj;
        // Only flags 1 and 0 change the status and sprite. Any other value keeps the previous look
        // but still updates the ID and the name.
        if (flag == 1) 
        {
            m_bSatus = true;
            m_boxStatus.spriteName = "small_open";
            m_bk.gameObject.SetActive(false);
        }
        else if (flag == 0)
        {
            m_bSatus = false;
            m_boxStatus.spriteName = "small_close";
            m_bk.gameObject.SetActive(true);
        }

        // The name comes from the map data keyed by the ID as a string, so ID 2 looks up "2".
        m_strlabelName.text = Singleton<MapDataBase>.Instance.GetMapData(m_n32ID.ToString()).MazeStage.Name;
 
    }

    public void Init(bool open, GameObject obj)
    {
        m_parent = obj;
        if (open == true)
        {
            m_bSatus = true;
            m_boxStatus.spriteName = "big_open";
            m_uiSpriteopen.gameObject.SetActive(false);
            m_bk.gameObject.SetActive(false);
        }
        else
        {
            m_bSatus = false;
            m_boxStatus.spriteName = "big_close";
            m_uiSpriteopen.gameObject.SetActive(true);
            m_bk.gameObject.SetActive(true);
        }
        // Resizes the sprite to the native size of the newly chosen big sprite.
        m_boxStatus.MakePixelPerfect();
    }

    public UISprite m_boxStatus;
    void OnClickMaze()
    {
        if (m_uiSpriteopen != null)
        {
            // Large item: a closed status shows only a notice, and an open one opens MazeShow at
            // the parent window's layer.
            if (m_bSatus == false)
            {
                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
               delegate (UIMessageBox layer)
               {


                   layer.GetComponent<AlphaBox>().Init("mystic_close", "dialog_sclose");

               });
                return;
            }
            UISystem.Instance.CreateWindow("GUI/Maze/MazeShow",
                delegate (UIWindow layer)
                {
                    layer.GetComponent<MazeShow>().Init(null, m_parent.GetComponent<MysticMazeUI>().GetLayer());
                });
        }
        else
        {
            // Sub-maze: the meaning flips here. A set status only shows a notice, and a cleared
            // one opens MazeUI for the stage ID of this map.
            if (m_bSatus == true)
            {

                UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab",
                delegate (UIMessageBox layer)
                {


                    layer.GetComponent<AlphaBox>().Init("mystic_clear", "dialog_sclose");

                });
                return;
            }


            UISystem.Instance.CreateWindow("GUI/Maze/MazeUI",
            delegate (UIWindow layer)
            {
                layer.GetComponent<MazeUI>().Init(Singleton<MapDataBase>.Instance.GetMapData(m_n32ID.ToString()).MazeStage.ID);
            });
        }
    }
}
