/*
 * Shows a floating number label effect. SetNumber formats the value, and SetCritical stores the
 * flag and turns the child scale tween on only for critical hits.
 */
using UnityEngine;

public class Effect_FloatNumber : Effect
{
    public UILabel m_pobjLabel;
    public bool Critical { get; protected set; }
	// Use this for initialization
	protected new void Start()
	{
        // Runs the base Play and placement first, then applies Critical to the tween.
        base.Start();
        var scale = GetComponentInChildren<TweenScale>();
        if(scale != null)
        {
            scale.enabled = Critical;
        }
	}

    private void SetNumber(int number)
    {
        if(number > 0)
        {
            // For example, 5 gives "+5", 0 gives "0" and -3 gives "-3".
            m_pobjLabel.text = "+" + number;
        }
        else
        {
            m_pobjLabel.text = number.ToString();
        }
    }

    private void SetColor(Color color)
    {
        m_pobjLabel.color = color;
    }

    private void SetCritical(bool crit)
    {
        Critical = crit;
        TweenScale scale = GetComponentInChildren<TweenScale>();
        if(scale != null)
        {
            scale.enabled = Critical;
        }
    }
}
