/*
 * Shows how many spell casts remain for self, opponent and a shared pool. Each Set method turns a
 * used count and a total into a "left/" label and a total label. It then sets a 0 to 1 progress
 * value, which is clamped and scaled by that sprite's maximum fill. Start fills all three bars to
 * their maximum.
 */
using UnityEngine;

public class SpellCastLimit : MonoBehaviour
{
	public UISprite spriteSelf;
	public UISprite spriteOppo;
	public UISprite spriteShare;

	public UILabel labelSelfCurrent;
	public UILabel labelSelfTotal;

	public UILabel labelOppoCurrent;
	public UILabel labelOppoTotal;

	public UILabel labelShareCurrent;
	public UILabel labelShareTotal;


    /// <summary>
    /// The bars use only part of their sprite: full progress gives a fillAmount of 0.2, or 0.23 for
    /// the shared bar.
    /// </summary>
    float progSelfMax = 0.2f;
    float progOppoMax = 0.2f;
    float progShareMax = 0.23f;

	public float progSelf
	{
		set
		{
			if (value < 0)
				value = 0;
			if (value > 1)
				value = 1;

			spriteSelf.fillAmount = progSelfMax*value;
		}
	}
	
	public float progOppo
	{
		set
		{
			if (value < 0)
				value = 0;
            if (value > 1)
                value = 1;

            spriteOppo.fillAmount = progOppoMax * value;
		}
	}

    public float progShare
    {
        set
        {
            if (value < 0)
                value = 0;
            if (value > 1)
                value = 1;

            spriteShare.fillAmount = progShareMax * value;
        }
    }


	void Start() 
	{
		progSelf = 1;
		progOppo = 1;
        progShare = 1;
	}

	public void SetSelf(int current, int total)
	{
		// The current argument counts casts used. For current 3 and total 10, the labels read "7/"
		// and "10", progSelf is 0.7, and fillAmount is 0.14.
		int extern_last = total - current;

		labelSelfCurrent.text = extern_last.ToString() + "/";
		labelSelfTotal.text = total.ToString();

		progSelf = (float)extern_last/total;
    }

	public void SetOppo(int current, int total)
	{
		int extern_last = total - current;
		
		labelOppoCurrent.text = extern_last.ToString() + "/";
		labelOppoTotal.text = total.ToString();
		
        progOppo = (float)extern_last/total;
	}

    public void SetShare(int current, int total)
    {
        int extern_last = total - current;

        labelShareCurrent.text = extern_last.ToString() + "/";
        labelShareTotal.text = total.ToString();

        progShare = (float)extern_last / total;
    }
}
