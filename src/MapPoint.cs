/*
 * Makes one clickable region of a world map page. Init derives a fill colour from the digits after
 * the object's first three name characters and builds the normal, additive-highlight and
 * one-colour materials. It then leaves the picture in one-colour mode, so MapView can render a
 * colour mask and later match a clicked pixel back through isInArea. MapView then calls setIcons
 * and the status setters to show lock, name, skull and nightmare state. SetSelect swaps the
 * picture for its additive copy while pressed. openMap hands the id to MapSelectorUI, but only
 * while the MapPointUnlockAnimation added in Init is idle.
 */
using System;
using UnityEngine;

public class MapPoint : MonoBehaviour
{
    public UILabel mapName;
    public Color m_OutLineColor = Color.yellow;

    public UITexture m_picture;
    GameObject m_pictureCopy;
    Material m_PicOldMat;
    Material m_PicSelectMat;
    Material m_PicGrayedMat;
    Material m_PicOneColorMat;
    const string m_strSelectShader = "Mobile/Particles/Additive";
    const string m_strGrayedShader = "Custom/Unlit - ColorGrayed";
    const string m_strNormalShader = "Unlit/Transparent Colored";
    const string m_strOneColorShader = "Custom/Unlit - OneColor";

    /// <summary>
    /// Mask colour for this point. Init sets it from the id, and isInArea compares clicked pixels
    /// against it.
    /// </summary>
    Color m_PiexlColor = Color.white;
    Vector2 m_size = Vector2.one;

    bool m_bIsSelect = false;

    /// <summary>
    /// Resting local z recorded in Init. SetSelect moves the point 2 units below this value while
    /// selected and puts it back on release.
    /// </summary>
    float m_picZSize;

    private BoxCollider box;
    private UISprite skullIcon;
    private UITexture nightMareIcon;
    
    public void Init()
    {
        // The id is read as base-4 digits, and each digit becomes 0, 0.25, 0.5 or 0.75 in one
        // channel. Example: id 21 gives k = 1, j = 5 % 4 = 1 and i = 1, so the colour is (0.25,
        // 0.25, 0.25). Only 64 colours exist, so ids 64 apart share a colour. Parse throws if the
        // name holds no integer after its third character.
        int idx = Int32.Parse(name.Substring(3));
        int k = idx % 4;
        int j = Mathf.FloorToInt(idx / 4) % 4;
        int i = Mathf.FloorToInt(idx / 16) % 4;

        m_PiexlColor = new Color(0.25f * i, 0.25f * j, 0.25f * k);
        if (m_picture != null)
        {
            // Size is taken from the widget bounds measured relative to the picture's own
            // transform.
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(m_picture.transform);
            m_size.x = b.size.x;
            m_size.y = b.size.y;
            m_PicOldMat = new Material(Shader.Find(m_strNormalShader));
            m_PicOldMat.mainTexture = m_picture.mainTexture;

            // The copy sits one unit further along local z and draws the same texture with the
            // additive shader. It is shown only while the point is selected.
            GameObject copy = GameObject.Instantiate(m_picture.gameObject);
            copy.transform.parent = m_picture.transform.parent;
            copy.transform.localPosition = m_picture.transform.localPosition + new Vector3(0.0f, 0.0f, 1.0f);
            copy.transform.localScale = m_picture.transform.localScale;
            m_pictureCopy = copy;
            m_pictureCopy.SetActive(false);
            if (m_PicSelectMat == null)
            {
                Shader s = Shader.Find(m_strSelectShader);
                m_PicSelectMat = new Material(s);
            }
            m_PicSelectMat.mainTexture = m_picture.mainTexture;
            m_pictureCopy.GetComponent<UITexture>().material = m_PicSelectMat;

            // Flat-colour material used for the mask capture. Both color and _Color are set to the
            // point's mask colour.
            if (m_PicOneColorMat == null)
            {
                Shader s = Shader.Find(m_strOneColorShader);
                m_PicOneColorMat = new Material(s);
                m_PicOneColorMat.color = m_PiexlColor;
                m_PicOneColorMat.SetVector("_Color", m_PiexlColor);
            }
            m_PicOneColorMat.mainTexture = m_picture.mainTexture;
        }
        // Whether sp_lock is active also serves as the locked flag, which ifLocked and the unlock
        // animation both read.
        sp_lock = transform.Find("content/icon_lock").GetComponent<UISprite>();
        mapNameTxt = transform.Find("content/mapName").GetComponent<UITexture>();
        mapNameTxt.gameObject.SetActive(false);

        mapName.gameObject.SetActive(true);
        mapName.transform.localScale = new Vector3(27, 27, 1);
        mapName.color = new Color(0.85490196f, 0.85490196f, 0.85490196f, 1);
        mapName.font = LanguageSystem.Instance.titleFont;

        m_picZSize = transform.localPosition.z;

        // 只有地图轮廓
        setOnlyMapPicMode();

        // The animation component is added here but stays unconfigured until initUnlockAnimation
        // is called.
        unlock_animation = this.gameObject.AddComponent<MapPointUnlockAnimation>();
    }

    public void initUnlockAnimation(AnimationCurve curve1, AnimationCurve curve2, GameObject shineAttention)
    {
        unlock_animation.init(sp_lock, m_picture, curve1, curve2, shineAttention);
    }

    public string getMapId()
    {
        return name.Substring(3);
    }

    [ContextMenu("Test SetIcon")]
    public void setIcons()
    {
        // Each icon is created only once. Both are placed 20 units above the name label plus its y
        // scale, start hidden, and are toggled by setCounterStatus and setNightMareStatus.
        if (skullIcon == null)
        {
            GameObject go = new GameObject(name + "_skullIcon");
            go.transform.parent = transform.Find("content");
            go.layer = this.gameObject.layer;
            var pos = mapName.transform.localPosition;
            pos.y += mapName.transform.localScale.y + 20;
            go.transform.localPosition = pos;
            go.transform.localScale = new Vector3(56, 56, 1);
            go.gameObject.SetActive(false);
            skullIcon = go.AddComponent<UISprite>();

            skullIcon.atlas = ResourceSystem.Load<UIAtlas>("UIAtlas/map/ui_map");
            skullIcon.spriteName = "icon_skeleton";
        }
        if (nightMareIcon == null)
        {
            GameObject go = new GameObject(name + "_nightMareIcon");
            go.transform.parent = transform.Find("content");
            go.layer = this.gameObject.layer;
            var pos = mapName.transform.localPosition;
            pos.y += mapName.transform.localScale.y + 20;
            go.transform.localPosition = pos;
            go.gameObject.SetActive(false);
            nightMareIcon = go.AddComponent<UITexture>();

            // The texture and the 56 scale are set in the load callback, so the nightmare icon has
            // no texture until the load completes.
            ResourceSystem.LoadAsync("Localization/chs/textures/text/text_emeng_quanditutishi", delegate(UnityEngine.Object t) {
                nightMareIcon.mainTexture = t as Texture;
                nightMareIcon.transform.localScale = new Vector3(56, 56, 1);
            });
        }
    }

    public void playUnlockAnimation()
    {
        unlock_animation.play();
    }

    void OnClick()
    {
    }

    public bool isInArea(Color colorOfClickPoint)
    {
        return comparisonColor(this.m_PiexlColor, colorOfClickPoint);
    }

    private bool comparisonColor(Color c1, Color c2)
    {
        // Channels that differ by less than 0.02 count as equal. Mask colours are at least 0.25
        // apart, so small sampling differences still match while neighbouring colours stay
        // distinct.
        float comparisonValue = 0.02f;
        if (Mathf.Abs(c1.r - c2.r) < comparisonValue && Mathf.Abs(c1.g - c2.g) < comparisonValue && Mathf.Abs(c1.b - c2.b) < comparisonValue)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public Vector3 getSize()
    {
        return GetComponent<BoxCollider>().size;
    }

    public void SetSelect(bool sel)
    {
        // Nothing happens on locked points or when the point is already in the requested state, so
        // repeated presses or releases never shift z twice.
        if (ifLocked() || isSelected(sel))
        {
            return;
        }
        m_bIsSelect = sel;

        if (sel)
        {
            var pos = transform.localPosition;
            pos.z = m_picZSize - 2.0f;
            transform.localPosition = pos;
            m_pictureCopy.SetActive(true);
            m_picture.gameObject.SetActive(false);
        }
        else
        {
            var pos = transform.localPosition;
            pos.z = m_picZSize;
            transform.localPosition = pos;
            m_pictureCopy.SetActive(false);
            m_picture.gameObject.SetActive(true);
        }
    }

    MapPointUnlockAnimation unlock_animation;
    GameObject info;
    public void openMap()
    {
        // 判断是否有动画播放中，是的话不进入地图
        if (unlock_animation.isPlaying == false)
        {
            // The id passed on is the name after its first three characters, the same value
            // getMapId returns.
            GetComponentInParent<MapSelectorUI>().openMapUI(this.name.Substring(3));

            // 这里重置一下，免得错过动画
            unlock_animation.reset();
        }
    }
    
    void SetColorGrayed(bool grayed)
    {
        if (grayed)
        {
            // The grayed material is created once and reused. Setting _Color_Rate to 0 gives the
            // starting value that MapPointUnlockAnimation ramps up from through its curve.
            if (m_PicGrayedMat == null)
            {
                Shader s = Shader.Find(m_strGrayedShader);
                m_PicGrayedMat = new Material(s);
                m_PicGrayedMat.mainTexture = m_picture.mainTexture;
            }
            m_picture.material = m_PicGrayedMat;
            m_picture.material.SetFloat("_Color_Rate", 0.0f);
        }
        else
        {
            m_picture.material = m_PicOldMat;
        }

        // Any UIPanel on this object is switched off and on after the material swap, so the panel
        // rebuilds with the new material.
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.gameObject.SetActive(false);
            panel.gameObject.SetActive(true);
        }
    }

    private UITexture mapNameTxt;
    private UISprite sp_lock;

    public bool ifLocked()
    {
        // A point counts as locked when the lock sprite is active and enabled. setLockStatus and
        // the unlock animation both change this.
        return sp_lock.isActiveAndEnabled;
    }

    public bool isSelected(bool bl)
    {
        return m_bIsSelect == bl;
    }

    public void setMapName(string str)
    {
        // The label is the id, a dot, then the given text. For example, id 12 with "Forest" gives
        // "12.Forest".
        mapName.text = this.name.Substring(3) + "." + str;
    }

    public void setLockStatus(bool ifLock)
    {
        // Locking hides the name and grays the picture. Unlocking restores the normal material.
        sp_lock.gameObject.SetActive(ifLock);
        mapName.gameObject.SetActive(!ifLock);
        SetColorGrayed(ifLock);
    }

    public void setCloudVisible(bool bl)
    {
        var cloudTr = transform.Find("content/cloud");
        if (cloudTr != null)
        {
            cloudTr.gameObject.SetActive(bl);
        }
    }

    public void setCounterStatus(bool ifCounter)
    {
        skullIcon.gameObject.SetActive(ifCounter);
    }
    public void setNightMareStatus(bool ifNightMare)
    {
        nightMareIcon.gameObject.SetActive(ifNightMare);
    }
    /// <summary>
    /// Puts the point in the state used for the mask capture: no lock, no name, and the picture
    /// drawn in its flat mask colour. This only works after Init has built m_PicOneColorMat.
    /// </summary>
    public void setOnlyMapPicMode()
    {
        sp_lock.gameObject.SetActive(false);
        mapName.gameObject.SetActive(false);
        m_picture.material = m_PicOneColorMat;
    }
}
