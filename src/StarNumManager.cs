/*
 * Shows a star rating using a fixed set of star objects. When both star1 and star2 are set, all
 * stars stay visible: the first num use the star1 sprite and the rest use star2. Otherwise the
 * first num stars are shown and the rest are hidden.
 */
using UnityEngine;

public class StarNumManager : MonoBehaviour {
	public GameObject[] m_objStars;
    public string star1, star2;
	
	/// <summary>
	/// Holds the design-time local positions captured in Awake; they are used to re-centre fewer
	/// stars.
	/// </summary>
	private Vector3[] m_vecPosRecords;
	private void Awake()
	{
		int i = m_objStars.Length;
		if(i < 1)
			return;
		m_vecPosRecords = new Vector3[i];
		while((--i) > -1)
		{
			m_vecPosRecords[i] = m_objStars[i].transform.localPosition;
		}
	}
	
	public void setStarNum(int num)
	{
		setStarNum(num, false);
	}
	
	public void setStarNum(int num, bool reposition)
	{
        if (!string.IsNullOrEmpty(star1) && !string.IsNullOrEmpty(star2))
        {
            setStar(num);
            return;
        }

		int count = m_objStars.Length;
		int currentActivateCount = num > count ? count : num;
		for(int i=0; i<currentActivateCount; i++)
		{
			m_objStars[i].SetActive(true);
		}
		if(currentActivateCount < count)
		{
			for(int i=currentActivateCount; i<count; i++)
			{
				m_objStars[i].SetActive(false);
			}
		}
		
		if(reposition && m_vecPosRecords != null)
		{
			if(currentActivateCount > count)
				return;
			// Each visible star moves to the average of its own slot and the next n slots,
			// centring the group. With 5 slots and 3 stars, n is 2, so star 0 sits at the mean of
			// slots 0 to 2.
			int n = count - currentActivateCount;
			for(int i=0; i<currentActivateCount; i++)
			{
				Vector3 pos_total = Vector3.zero;
				int j = i;
				for(int limit = j + n + 1; j<limit; j++)
				{
					pos_total += m_vecPosRecords[j];
				}
				m_objStars[i].transform.localPosition = pos_total / (n + 1);
			}
		}
	}

    private void setStar(int num)
    {
        int count = m_objStars.Length;
        int currentActivateCount = num > count ? count : num;
        for (int i = 0; i < currentActivateCount; i++)
        {
            m_objStars[i].GetComponent<UISprite>().spriteName = star1;
            m_objStars[i].SetActive(true);
        }
        if (currentActivateCount < count)
        {
            for (int i = currentActivateCount; i < count; i++)
            {
                m_objStars[i].GetComponent<UISprite>().spriteName = star2;
                m_objStars[i].SetActive(true);
            }
        }
    }
}
