/*
 * One card-fragment tile. SetMagicCard records its index and, after an asynchronous shader load,
 * swaps its texture to a grey or normal material. A click sends the index upward so the parent
 * window can show a tip.
 */
using UnityEngine;

/*
 * 魔力卡牌碎片
 */

public class MagicCard : MonoBehaviour
{

    private UITexture m_Tex;
    private int m_n32Index;
    protected Shader m_pobjShaderOrigin;

    void Awake()
    {
        m_Tex = transform.GetComponentInChildren<UITexture>();
        m_pobjShaderOrigin = m_Tex.shader;
    }

    public void SetMagicCard(int id, bool bHave)
    {
        m_n32Index = id;
        if (!bHave)
        {
            ResourceSystem.LoadAsync("Shaders/Unlit - ColorGrayed", (Asset) =>
            {
                Material mat = new Material(Asset as Shader);
                // Copying the current material's properties keeps its texture and settings under
                // the new shader.
                mat.CopyPropertiesFromMaterial(m_Tex.material);
                m_Tex.material = mat;
            });
        }
        else
        {
            ResourceSystem.LoadAsync("Shaders/Unlit - Transparent Colored", (Asset) =>
            {
                Material mat = new Material(Asset as Shader);
                mat.CopyPropertiesFromMaterial(m_Tex.material);
                m_Tex.material = mat;
            });
        }
    }

    void OnClick()
    {
        SendMessageUpwards("OnSetTipText", m_n32Index);
    }
}
