/*
 * Each frame, sets the render queue of every draw call's material on the panel to renderQueue plus
 * that draw call's depth, so a depth of 2 under the default gives 3002.
 */
using UnityEngine;


/*
    <代码说明>
    脚本用于调整UIPanel在场景中渲染顺序

*/


public class UIPanelRenderQueue : MonoBehaviour
{
    public int renderQueue = 3000;
    UIPanel panel { get; set; }
    // Use this for initialization
    void Start()
    {
        panel = GetComponent<UIPanel>();
    }
    
    void Update()
    {
        foreach (var drawCall in panel.drawCalls)
            drawCall.materialInstance.renderQueue = renderQueue + drawCall.depth;
    }
}
