/*
 * Every frame, copies sortingOrder onto the renderer of each draw call the UIPanel owns, so draw
 * calls created later also get the order.
 */
using UnityEngine;

public class PanelSortingOrder : MonoBehaviour {

    public int sortingOrder;
    
    UIPanel panel;

	void Start () 
    {
        panel = GetComponent<UIPanel>();

        setSortingOrder();
	}

	void Update () 
    {
        setSortingOrder();
	}

    void setSortingOrder()
    {
        foreach (var drawCall in panel.drawCalls)
        {
            if (drawCall.GetComponent<Renderer>() != null)
            {
                drawCall.GetComponent<Renderer>().sortingOrder = sortingOrder;
            }
        }
    }

}
