/*
 * Handles one map region. On Start it measures its UITexture and clones it one unit further along
 * z with an outline material built from m_OutLineColor. Selecting moves the area two units forward
 * on z and shows the outlined clone; deselecting restores the saved z and hides it. LegionsBattle
 * calls OnClickArea after matching a pixel to m_PiexlColor and broadcasts OnMapAreaUnSelect on
 * release. SetColorGrayed swaps the picture between its original material and a grayscale one
 * created on first use.
 */
using UnityEngine;
using static UISystem;
using LitJson;


public class MapArea : MonoBehaviour
{
    /// <summary>
    /// The key color LegionsBattle matches against its lookup texture; areas sharing a color are
    /// all matched by one press.
    /// </summary>
    public Color m_PiexlColor = Color.white;      //贴图色素点
    /// <summary>
    /// Assigned by LegionsBattle.OnLoad and read only in Start when the outline material is built.
    /// </summary>
    public Color m_OutLineColor = Color.yellow;//Color.yellow   高亮边界颜色
    float m_f32EdgeSize = 0.01f;               //边缘厚度
    UITexture m_picture;
    GameObject m_pictureCopy;
    Material m_PicOldMat;
    Material m_PicSelectMat;
    Material m_PicGrayedMat;

    const string m_strSelectShader = "Custom/Unlit - OutEdge";
    const string m_strGrayedShader = "Custom/Unlit - ColorGrayed";

    Vector2 m_size = Vector2.one;   //size大小，用于点击检测计算

    bool m_bIsSelect = false;
    /// <summary>
    /// Local z of the area at Start, the base that SetSelect offsets from and restores.
    /// </summary>
    float m_picZSize = 0f;          //图片z坐标保存

    /// <summary>
    /// start时初始化，生成拷贝图片，点击时显示子图片
    /// </summary>
    void Start()
    {
        m_picture = gameObject.GetComponentInChildren<UITexture>();
        if (m_picture != null)
        {
            Bounds b = NGUIMath.CalculateRelativeWidgetBounds(m_picture.transform);
            m_size.x = b.size.x;
            m_size.y = b.size.y;

            // 边缘处理
            m_PicOldMat = m_picture.material;
            //原始头像拷贝
            GameObject go = GameObject.Instantiate(m_picture.gameObject);
            go.transform.parent = m_picture.transform.parent;
            // The clone shares the picture's parent and scale and sits one unit further along z.
            go.transform.localPosition = m_picture.transform.localPosition + new Vector3(0, 0, 1f);
            go.transform.localScale = m_picture.transform.localScale;
            m_pictureCopy = go;
            m_pictureCopy.SetActive(false);

            if (m_PicSelectMat == null)
            {
                //shader描边
                Shader shader = Shader.Find(m_strSelectShader);
                m_PicSelectMat = new Material(shader);
            }
            // The outline material shares the picture's texture; _LineColor and _OffValue are the
            // select shader's line color and edge thickness.
            m_PicSelectMat.mainTexture = m_picture.mainTexture;
            m_PicSelectMat.SetVector("_LineColor", m_OutLineColor);
            m_PicSelectMat.SetFloat("_OffValue", m_f32EdgeSize);
            m_pictureCopy.GetComponent<UITexture>().material = m_PicSelectMat;
        }

        m_picZSize = transform.localPosition.z;
    }


    void OnClick()
    {

    }

    void OnMapAreaUnSelect(bool sel)
    {
        SetSelect(false);
    }

    /// <summary>
    /// Selects the area first, so it stays selected whatever is returned. Returns true only when
    /// the picture has a texture, its pivot is Center and the world point lies inside its absolute
    /// bounds.
    /// </summary>
    public bool OnClickArea(Vector3 worldpos) //控件被点击
    {
        SetSelect(true); //显示底图
        //使用控件包围盒，不使用平面计算，按贴图中心缩放，而不是左下
        if (m_picture != null && m_picture.mainTexture != null)
        {
            Bounds b = NGUIMath.CalculateAbsoluteWidgetBounds(m_picture.transform); //图片重心
            m_size.x = b.size.x;
            m_size.y = b.size.y;
            Vector3 target = m_picture.transform.InverseTransformPoint(worldpos);//点击位置
            if (m_picture.pivot == UIWidget.Pivot.Center)
            {
                if (worldpos.x >= b.min.x && worldpos.x <= b.max.x && worldpos.y >= b.min.y && worldpos.y <= b.max.y)
                { //只判定图片宽高是否在控件区域内
                    float x = (worldpos.x - b.min.x) / m_size.x;
                    float y = (worldpos.y - b.min.y) / m_size.y;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns early when already in the requested state, so repeated broadcasts do not shift z
    /// again; it relies on Start having created the clone.
    /// </summary>
    private void SetSelect(bool sel)
    {
        if (sel == m_bIsSelect)
            return;
        m_bIsSelect = sel;
        if (sel)
        {
            Vector3 v = transform.localPosition;
            v.z = m_picZSize - 2;
            transform.localPosition = v;         //自身坐标往前提
            m_pictureCopy.SetActive(true);       //显示底图
        }
        else
        {
            Vector3 v = transform.localPosition;
            v.z = m_picZSize;
            transform.localPosition = v;
            m_pictureCopy.SetActive(false);
        }
    }

    public void SetColorGrayed(bool grayed)
    {
        if (grayed)
        {
            // The grayscale material is built on first use and then reused; ungraying restores the
            // material captured in Start.
            if (m_PicGrayedMat == null)
            {
                //shader灰度
                Shader shader = Shader.Find(m_strGrayedShader);
                m_PicGrayedMat = new Material(shader);
            }

            m_picture.material = m_PicGrayedMat;
        }
        else
        {
            m_picture.material = m_PicOldMat;
        }
    }
};
