/*
 * Whenever the screen width changes, sets every listed transform's local scale to one of two
 * vectors, chosen by the screen's height-to-width ratio.
 */
using UnityEngine;

public class AutoSize : MonoBehaviour
{
	public Transform[] m_tsfObjs;

	public Vector3 m_vecSizeOn_16_9 = Vector3.one;

	public Vector3 m_vecSizeOn_16_10 = new Vector3(0.9f, 0.9f, 1f);

	private int m_nWidthRecord;

	private void Update()
	{
		if (Screen.width != m_nWidthRecord)
		{
			m_nWidthRecord = Screen.width;
			// For example, 1920x1080 gives 0.5625 and uses the 16_9 vector, while 1280x800 gives
			// 0.625 and uses the 16_10 vector.
			Vector3 localScale = (Screen.height / (float)m_nWidthRecord > 0.59375f) ? m_vecSizeOn_16_10 : m_vecSizeOn_16_9;
			for (int i = 0; i < m_tsfObjs.Length; i++)
			{
				if ((bool)m_tsfObjs[i])
				{
					m_tsfObjs[i].localScale = localScale;
				}
			}
		}
	}
}
