/*
 * Plays the reveal of a high-rarity draw result. Init waits 4 seconds and then shows the star,
 * title and background, each TweenAlpha set to 0.5, and at 4.5 seconds sets the star again. OnSkip
 * does the same at once, clears the start delay on the position tweens of the line, card details
 * and two typeface textures, and sets the star again after 0.5 seconds.
 */
using UnityEngine;
using LitJson;
public class URDrawShow : MonoBehaviour
{
    public UITexture m_pobjURTitle;
    public UITexture m_pobjURBG;
    public GameObject m_pobjLine;
    public GameObject m_pobjCardDetails;
    public UITexture m_texStar;
    public UILabel m_labName;
    public UITexture[] m_texTypeface;
    
    public void Init(int index)
    {
        // Both timers are set when Init is called, so the second one fires half a second after the
        // first.
        GameClient.Instance.NextTick(() =>
        {
            m_texStar.gameObject.SetActive(true);
            m_pobjURTitle.gameObject.SetActive(true);
            m_pobjURTitle.GetComponent<TweenAlpha>().alpha = 0.5f;
            m_pobjURBG.gameObject.SetActive(true);
            m_pobjURBG.GetComponent<TweenAlpha>().alpha = 0.5f;
            m_texStar.GetComponent<TweenAlpha>().alpha = 0.5f;
        },4f);

        GameClient.Instance.NextTick(() =>
        {
            m_texStar.gameObject.SetActive(true);
            m_texStar.GetComponent<TweenAlpha>().alpha = 0.5f;
        }, 4.5f);
        


    }
    public void OnSkip(int index)
    {
        m_texStar.gameObject.SetActive(true);
        m_pobjURTitle.gameObject.SetActive(true);
        m_pobjURTitle.GetComponent<TweenAlpha>().alpha = 0.5f;
        m_pobjURBG.gameObject.SetActive(true);
        m_pobjURBG.GetComponent<TweenAlpha>().alpha = 0.5f;
        m_texStar.GetComponent<TweenAlpha>().alpha = 0.5f;

        // With no delay the position tweens start at once; the typeface array needs at least two
        // entries.
        m_pobjLine.GetComponent<TweenPosition>().delay = 0f;
        m_pobjCardDetails.GetComponent<TweenPosition>().delay = 0f;
        m_texTypeface[0].GetComponent<TweenPosition>().delay = 0f;
        m_texTypeface[1].GetComponent<TweenPosition>().delay = 0f;
        
        GameClient.Instance.NextTick(() =>
        {
            m_texStar.gameObject.SetActive(true);
            m_texStar.GetComponent<TweenAlpha>().alpha = 0.5f;
        }, 0.5f);
        
    }

}
