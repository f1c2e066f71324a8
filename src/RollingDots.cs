/*
 * Animates a row of dots by showing the UIGrid's children one at a time, one every m_fInterval
 * seconds of real time. After all the dots are shown, the next tick hides them all and the cycle
 * starts over. Start gathers the children and leaves them hidden and stopped, and StartRoll and
 * StopRoll switch the animation on and off.
 */
using UnityEngine;

public class RollingDots : MonoBehaviour
{
    public float m_fInterval = 0.5f;
    private float m_fStartTime;
    private UIGrid m_pobjGrid;
    private Transform[] m_szChildren;
    private int index;
    private bool m_bRolling;
    void Start()
    {
        m_pobjGrid = GetComponentInChildren<UIGrid>();
        if (m_pobjGrid != null)
        {
            m_szChildren = new Transform[m_pobjGrid.transform.childCount];
            for (int i = 0; i < m_szChildren.Length; i ++ )
            {
                m_szChildren[i] = m_pobjGrid.transform.GetChild(i);
            }
        }

        StopRoll();
        // The interval uses real time, so the dots keep their pace even when Time.timeScale is
        // zero.
        m_fStartTime = Time.realtimeSinceStartup;
    }

    public void StartRoll()
    {
        m_bRolling = true;
        index = 0;
    }

    public void StopRoll()
    {
        m_bRolling = false;
        index = 0;
        if (m_szChildren != null)
        {
            foreach (var child in m_szChildren)
            {
                child.gameObject.SetActive(false);
            }
        }
    }

	void Update () 
	{
        if (!m_bRolling)
        {
            return;
        }

        if(m_szChildren == null || m_szChildren.Length == 0)
        {
            return;
        }

        if (Time.realtimeSinceStartup - m_fStartTime >= m_fInterval)
        {
            m_fStartTime = Time.realtimeSinceStartup;
            // With three dots, one loop takes four ticks: show the first, show the second, show
            // the third, then hide all.
            if (index >= m_szChildren.Length)
            {
                foreach (var child in m_szChildren)
                {
                    child.gameObject.SetActive(false);
                }
                index = 0;
            }
            else
            {
                m_szChildren[index].gameObject.SetActive(true);
                index++;
            }
        }
	}
}
