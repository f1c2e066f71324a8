/*
 * Displays a rune as a UI widget: icon, frame, name, level, stars, halo, check and lock marks, or
 * a back face when no rune is given. Init fills these from RuneData or UserRuneInfo and loads the
 * textures asynchronously, while InitBack shows the empty state. The write-only properties forward
 * to optional child widgets and skip any that are not assigned. Create instantiates the prefab
 * matching a Type and parents it with a reset local transform.
 */
using System;
using UnityEngine;

public class RuneObject : MonoBehaviour
{
    #region enum Type
    public enum Type
    {
        Big,
        Middle,
        Small,
        Head,
    };
    #endregion

    #region Vars
    public RuneObject.Type type;
    public UITexture tex_frame;
    public UITexture tex_main;
    public UILabel label_name;
    public UILabel label_level;

    public UISprite sprite_halo;

	public UISprite sprite_frame;

    public GameObject obj_checkMark;
    public UISprite sprite_lockMark;
    public StarNumManager obj_stars;

    public GameObject obj_back;

    /// <summary>
    /// Incremented once per Init with data; InitBack leaves it unchanged, so a load still pending
    /// after InitBack is still applied.
    /// </summary>
    private int mainTexLoadId;
    #endregion

    #region Properties
    public UserRuneInfo userRuneInfo { get; protected set; }
    public RuneData baseRuneData { get; protected set; }
    /// <summary>
    /// Write-only, and hides the inherited object name: assigning it through a RuneObject reference
    /// changes only the label text.
    /// </summary>
    public string name
    {
        set
        {
            if (label_name != null)
            {
                label_name.text = value;
            }
        }
    }

    public int level
    {
        set
        {
            if (this.label_level != null)
            {
                this.label_level.text = value.ToString();
            }
        }
    }

    /// <summary>
    /// Head runes keep their star positions; other types re-centre the visible stars.
    /// </summary>
    public int stars
    {
        set
        {
            if (this.obj_stars)
            {
                this.obj_stars.setStarNum(value, type!=Type.Head);
            }
        }
    }

    public bool showHalo
    {
        get
        {
            return sprite_halo != null && sprite_halo.gameObject.activeSelf;
        }
        set
        {
            if (sprite_halo != null)
            {
                sprite_halo.gameObject.SetActive(value);
            }
        }
    }

    public bool check
    {
        get
        {
            return obj_checkMark != null && obj_checkMark.activeSelf;
        }
        set
        {
            if (obj_checkMark != null)
            {
                obj_checkMark.SetActive(value);
            }
        }
    }

    public bool locked
    {
        get
        {
            return sprite_lockMark != null && sprite_lockMark.gameObject.activeSelf;
        }
        set
        {
            if (sprite_lockMark != null)
            {
                sprite_lockMark.gameObject.SetActive(value);
            }
        }
    }

    /// <summary>
    /// True when this object has a UIPanel. Setting true adds one if it is missing; setting false
    /// destroys it immediately.
    /// </summary>
    public bool independentPanel
    {
        get
        {
            return GetComponent<UIPanel>();
        }
        set
        {
            UIPanel panel = GetComponent<UIPanel>();
            if (value)
            {
                if (!panel)
                {
                    gameObject.AddComponent<UIPanel>();
                }
            }
            else
            {
                DestroyImmediate(panel);
            }
        }
    }

    public bool showName
    {
        set
        {
            if (this.label_name)
            {
                this.label_name.gameObject.SetActive(value);
            }
        }
    }
    #endregion

    #region Funcs
    public void Init(RuneData rune)
    {
        Init(rune, 0);
    }

    /// <summary>
    /// A null rune shows the back instead. Init resets check, halo and lock and clears
    /// userRuneInfo, so callers set those afterwards; the one-argument overload passes level 0.
    /// </summary>
    public void Init(RuneData rune, int lv)
    {
        if (rune == null)
        {
            InitBack();
            return;
        }
        if (this.obj_back)
        {
            this.obj_back.SetActive(false);
        }
        tex_main.gameObject.SetActive(true);
        userRuneInfo = null;
        baseRuneData = rune;
        name = rune.RuneName;
        stars = rune.Star;
        check = false;
        showHalo = false;
        locked = false;
        level = lv;
        // Textures load asynchronously; only the latest icon and frame loads are applied, so a
        // quick re-Init cannot show an older rune's icon or frame.
        int loadId = ++mainTexLoadId;
        // Head runes load the full image, other types the icon.
        ResourceSystem.LoadAsync(type == Type.Head ? Common.GetRuneImgPath(rune.RuneId) : Common.GetRuneIconPath(rune.RuneId),
            (UnityEngine.Object asset) => 
            {
                if (loadId != mainTexLoadId)
                {
                    return;
                }
                tex_main.mainTexture = asset as Texture;
            });
        // The frame is picked by rune property and loaded only for non-Head types that have a
        // frame texture.
        if (type != Type.Head && tex_frame)
        {
            ResourceSystem.LoadAsync(Common.GetRuneFramePath(rune.Property),
             (UnityEngine.Object asset) =>
             {
                 if (loadId != mainTexLoadId)
                 {
                     return;
                 }
                 tex_frame.mainTexture = asset as Texture;
             });
        }
    }

    public void Init(UserRuneInfo userRune)
    {
        if (userRune == null)
        {
            InitBack();
            return;
        }
        // userRuneInfo is assigned after the inner Init because that call clears it.
        Init(userRune.BaseRune, userRune.Level);
        userRuneInfo = userRune;
    }

    /// <summary>
    /// Head types hide the main texture and clear the stars; other types only show the back object
    /// and leave texts and textures as they were.
    /// </summary>
    public void InitBack()
    {
        userRuneInfo = null;
        baseRuneData = null;
        if (type == Type.Head)
        {
            stars = 0;
            tex_main.gameObject.SetActive(false);
        }
        else
        {
            if (this.obj_back)
            {
                this.obj_back.SetActive(true);
            }
        }
    }

    public static RuneObject Create(Type type, Transform parent)
    {
        // The prefab path uses the enum name, so Type.Small loads
        // GUI/Common/CardRuneObject/RuneSmall.
        GameObject temp = GameObject.Instantiate(ResourceSystem.Load<GameObject>("GUI/Common/CardRuneObject/Rune" + type));
        RuneObject temp2 = temp.GetComponent<RuneObject>();
        // Position, scale and rotation are reset after parenting so the prefab sits at the
        // parent's origin at unit scale.
        temp.transform.parent = parent;
        temp.transform.localPosition = Vector3.zero;
        temp.transform.localScale = Vector3.one;
        temp.transform.localEulerAngles = Vector3.zero;

        return temp2;
    }

    public static void Destroy(RuneObject rune)
    {
        // Destroys the rune's whole GameObject, not just this component; null is ignored.
        if (rune != null)
        {
            GameObject.Destroy(rune.gameObject);
        }
    }
    #endregion
}
