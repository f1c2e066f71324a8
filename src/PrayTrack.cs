/*
 * Shows a rarity badge and glow by instantiating prefabs chosen by a rarity code, and starts its
 * animator on Play.
 */
using UnityEngine;

public class PrayTrack : MonoBehaviour {
    public GameObject m_pobjRarityParant;
    public GameObject[] m_pobjRarity;
    public GameObject[] m_pobjRarityGlow;
    public GameObject m_pobjGlowParant;
    public Animator m_AnimatiorObj;
    public void Init(string rarity,int index)
    {
        // Only the first existing child of each parent is removed before the new one is added.
        if (m_pobjRarityParant.transform.childCount > 0)
        {
            Transform go = m_pobjRarityParant.transform.GetChild(0);
            go.parent = null;
            GameObject.Destroy(go.gameObject);
        }

        if (m_pobjGlowParant.transform.childCount > 0)
        {
            Transform go = m_pobjGlowParant.transform.GetChild(0);
            go.parent = null;
            GameObject.Destroy(go.gameObject);
        }
        // Rarity is a 1-based text code, so "2" picks m_pobjRarity[1].
        GameObject g01 = Instantiate(m_pobjRarity[int.Parse(rarity) - 1]);
        g01.transform.parent = m_pobjRarityParant.transform;
        g01.transform.localScale = Vector3.one;
        g01.transform.localPosition = new Vector3(0f, 0f, 0f);
        // Codes 4 and 5 get a badge but no glow.
        if (rarity == "4" || rarity == "5")
            return;

        GameObject g02 = Instantiate(m_pobjRarityGlow[int.Parse(rarity) - 1]);
        g02.transform.parent = m_pobjGlowParant.transform;
        g02.transform.localScale = Vector3.one;
        g02.transform.localPosition = new Vector3(0f, 0f, 0f);

    }
    public void Play()
    {
        // Sets the animator's playback speed to 1.
        m_AnimatiorObj.speed = 1f;
    }
}
