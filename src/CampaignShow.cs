/*
 * Cycles a list of sprite names through two sprites that slide by TweenPosition every m_fInterval
 * seconds of real time. AddSprite and Remove edit the list. Update picks the next name, loads it
 * into the waiting sprite and plays both tweens. OnFinish waits until both tweens end, then swaps
 * the two sprites' roles so the next slide runs the same way.
 */
using UnityEngine;
using System.Collections.Generic;

public class CampaignShow : MonoBehaviour
{
    public Transform m_pobjBorth;
    public UISprite m_pobjCurrent;
    public UISprite m_pobjNext;

    private TweenPosition m_pobjCurrentTweener;
    private TweenPosition m_pobjNextTweener;

    private float timer;
    private bool sliding = false;
    private bool bEnable = false;
    /// <summary>
    /// Count of tweens still running in the current slide; set to 2 at the start of each slide.
    /// </summary>
    private int n32Finish = 0;

    public float m_fInterval = 2f;
    private List<string> m_listSprites = new List<string>();

	private void Start ()
	{
		timer = Time.realtimeSinceStartup;
		m_pobjCurrentTweener = m_pobjCurrent.GetComponent<TweenPosition>();
		m_pobjNextTweener = m_pobjNext.GetComponent<TweenPosition>();
	}

    public void AddSprite(string sprName)
    {
        // Duplicates are ignored; the first name is shown at once, and a second name enables
        // sliding.
        if (m_listSprites.Contains(sprName))
        {
            return;
        }
        m_listSprites.Add(sprName);

        if (m_listSprites.Count == 1)
        {
            m_pobjCurrent.spriteName = sprName;
        }
        if (m_listSprites.Count > 1)
        {
            bEnable = true;
        }
    }

    /// <summary>
    /// Returns true when no names remain; removing a name that is not in the list just reports the
    /// current state.
    /// </summary>
    public bool Remove(string sprName)
    {
        m_listSprites.Remove(sprName);
        if (m_listSprites.Count == 0)
        {
            return true;
        }
        return false;
    }

    void Update()
    {
        // Real time is used, so the interval ignores Time.timeScale; no new slide starts while one
        // is running.
        if (sliding || false == bEnable || Time.realtimeSinceStartup - timer < m_fInterval)
        {
            return;
        }

        timer = Time.realtimeSinceStartup;
        if (m_listSprites.Count == 0)
        {
            bEnable = false;
            m_pobjCurrentTweener.Reset();
            m_pobjNextTweener.Reset();
            return;
        }

        int idx = 0;
        if (1 == m_listSprites.Count)
        {
            // With one name left, slide to it once and then stop cycling.
            bEnable = false;
            idx = 0;
        }
        else
        {
            // The next index wraps: with [a, b, c] and c showing, idx 2 + 1 >= 3 gives 0, so a
            // comes next; a showing name no longer in the list also restarts at 0.
            idx = m_listSprites.IndexOf(m_pobjCurrent.spriteName);
            if (-1 == idx || idx + 1 >= m_listSprites.Count)
            {
                idx = 0;
            }
            else
            {
                ++idx;
            }
        }

        n32Finish = 2;
        m_pobjNext.spriteName = m_listSprites[idx];
        m_pobjCurrentTweener.Reset();
        m_pobjCurrentTweener.Play(true);
        m_pobjCurrentTweener.onFinished = OnFinish;
        m_pobjNextTweener.Reset();
        m_pobjNextTweener.Play(true);
        m_pobjNextTweener.onFinished = OnFinish;

        sliding = true;
    }

    void OnFinish(UITweener tweener)
    {
        --n32Finish;
        if (n32Finish > 0)
        {
            return;
        }

        // The finished current sprite is parked under m_pobjBorth at its origin and the incoming
        // one sits at this transform's origin; then the references swap.
        m_pobjCurrent.transform.parent = m_pobjBorth;
        m_pobjCurrent.transform.localPosition = Vector3.zero;
        m_pobjNext.transform.parent = this.transform;
        m_pobjNext.transform.localPosition = Vector3.zero;

        UISprite temp = m_pobjCurrent;
        m_pobjCurrent = m_pobjNext;
        m_pobjNext = temp;

        TweenPosition temp2 = m_pobjCurrentTweener;
        m_pobjCurrentTweener = m_pobjNextTweener;
        m_pobjNextTweener = temp2;

        sliding = false;
    }

}
