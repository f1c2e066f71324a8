/*
 * Builds the update-log text from the log held in UserActivity. Each entry adds the date part of
 * "Date" in a highlight color, then every comma-separated item of "Content" numbered from 1, then
 * a divider line. Update resizes the label's line width and its collider every frame to follow the
 * background's scale.
 */
using System.Text;
using System.Text.RegularExpressions;
using LitJson;
using UnityEngine;

public class UpdateInterface : MonoBehaviour
{
	private GameObject m_tabController;							
	private JsonData m_jsData=null;
	private StringBuilder m_strings = null;

	public UILabel m_containsLabel = null;
	public GameObject m_lists;
	public GameObject m_objContentBackground;

	public void Init( GameObject Controller )
	{
		m_tabController = Controller;
	}

	public void Enter()
    {
		m_strings = new StringBuilder();

		m_containsLabel.text = "";

		m_jsData=UserActivity.Instance.m_updateLog;

		string diver = "------------------------------------------------------------------------------------\n\n";;

		for (int i = 0; i < m_jsData.Count; i ++ )
		{
			// Only the text before the first space of "Date" is shown; the bracketed color codes
			// tint the date and then switch back to white for the items.
			string[] contains = m_jsData[ i ] ["Date"].ToString().Split(' ');
			string showContains = "[ffe371]" + contains[ 0 ] + " \n[ffffff]" + "\n";
			m_strings.Append( showContains );

			// The text must be at least two characters long, because its first and last characters
			// are removed next.
			string tContainer = m_jsData[ i ][ "Content" ].ToString();
			//去掉双引号
			tContainer = tContainer.Substring( 1,tContainer.Length - 2);

			//解码utf-8字符串
			tContainer=new Regex("(?i)\\\\[uU]([0-9a-f]{4})").Replace(tContainer, delegate(Match m) {
				return ((char)System.Convert.ToInt32(m.Groups[1].Value, 16)).ToString();
			});

			//按逗号拆分
			string[] tLogs=tContainer.Split(',');

			for (int j = 0; j < tLogs.Length; j ++ )
			{
				// Each item must also be quoted, e.g. "\"Fixed crash\"" at index 0 becomes "1、
				// Fixed crash".
				string tLogResults=tLogs[j].ToString();

				//去掉字符串的第一个和最后一个的双引号
				tLogResults=tLogResults.Substring(1,tLogResults.Length-2);

				m_strings.Append((j +1)+ "、 " + tLogResults + "\n");
			}  
			m_strings.Append(diver);
		}
		
		m_containsLabel.text = m_strings.ToString();
	}

	private void Update()
	{
		// Line width is the background's x scale minus the label's x offset and a 30-unit margin,
		// e.g. 600 - 20 - 30 = 550.
		m_containsLabel.lineWidth= (int) (m_objContentBackground.transform.localScale.x - m_containsLabel.gameObject.transform.localPosition.x - 30);
	
		BoxCollider mCollider=m_containsLabel.transform.gameObject.GetComponent<BoxCollider>();
	
		// Width is the background's width in label-local units, and height is half the label's
		// scaled height.
		mCollider.size=new Vector3(m_objContentBackground.transform.localScale.x / m_containsLabel.transform.localScale.x,
			m_containsLabel.relativeSize.y * m_containsLabel.transform.localScale.y * 0.5f,
			mCollider.size.z);
		// Centering at half size puts the collider's top-left corner on the label's origin, so the
		// collider extends right and down.
		mCollider.center=new Vector3(mCollider.size.x / 2,-mCollider.size.y / 2,mCollider.center.z);   
	}
}
