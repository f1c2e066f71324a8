/*
 * Keeps a child camera and quad in step with m_Size every frame. setRender draws the camera once
 * and switches it off on the next tick.
 */
using UnityEngine;

public class InvertedEffect : MonoBehaviour {
    public float m_Size = 1f;
    public int m_manualHeight = 640;
    private bool m_binit = false;
    private Camera m_Cam;
    private GameObject m_QuadObj;
	void Awake () {
        m_Cam = GetComponentInChildren<Camera>();
        m_QuadObj = GetComponentInChildren<MeshFilter>().gameObject;
    }
	
	// Update is called once per frame
	void Update () {
        m_Cam.orthographicSize = m_Size;
        // For example, 640 times 1.5 gives a quad 960 units wide.
        m_QuadObj.transform.localScale = new Vector3(m_manualHeight, m_manualHeight, 1) * m_Size;
	}

    public void setRender()
    {
        DebugLog.Log("---------Render-------------");
        m_Cam.gameObject.SetActive(true);
        m_Cam.Render();
        // The camera stays active until the next tick, then switches off.
        GameClient.Instance.NextTick(delegate ()
        {
            m_Cam.gameObject.SetActive(false);
        });
    }
}
