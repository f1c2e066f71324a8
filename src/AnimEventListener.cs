/*
 * Handles animation events: grow events reveal and scale up a named child of the grid, other
 * events stop the parent PrayTrack animator, and audio events load a sound and pass it to the
 * parent PrayDrawCard to play.
 */
using UnityEngine;

public class AnimEventListener : MonoBehaviour {
    public UIGrid m_grid;
    AudioClip clip;
	public void OnAnimEvent(AnimationEvent ev)
	{
        // The int parameter names the grid child, so 3 finds the child called "3"; Reposition
        // re-lays the grid after that child becomes active.
        if (ev.stringParameter == "grow")
        {
        
            m_grid.transform.Find(ev.intParameter.ToString()).gameObject.SetActive(true);
            TweenScale.Begin(m_grid.transform.Find(ev.intParameter.ToString()).gameObject, 0.2f, Vector3.one);
            m_grid.Reposition();
        }
        else
        {
            GetComponentInParent<PrayTrack>().m_AnimatiorObj.speed = 0f;
        }
	}

    public void OnAudioEvent(AnimationEvent ev)
    {
        // "process" loops Sound/Pray_process; any other name plays once, with "10" appended to the
        // path when isTen is set.
        if (ev.stringParameter == "process")
        {
            clip = ResourceSystem.Load<AudioClip>("Sound/Pray_" + ev.stringParameter);
            GetComponentInParent<PrayDrawCard>().m_pobjAudio.loop = true;
        }
        else
        {
            GetComponentInParent<PrayDrawCard>().m_pobjAudio.loop = false;
            if (GetComponentInParent<PrayDrawCard>().isTen)
            {
                clip = ResourceSystem.Load<AudioClip>("Sound/Pray_" + ev.stringParameter+"10");
            }
            else
            {
                clip = ResourceSystem.Load<AudioClip>("Sound/Pray_" + ev.stringParameter);

            }
        }
        GetComponentInParent<PrayDrawCard>().PrayMusic(clip);
    }
}
