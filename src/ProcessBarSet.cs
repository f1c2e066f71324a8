/*
 * Draws a progress bar made of a scaled straight foreground and a circular end piece. ReflashBar
 * turns now/total into a fraction. Up to m_scale the straight part grows proportionally; beyond it
 * the straight part is full and the arc fills only near the end. It also writes the numbers into
 * the labels. ReflashBarContinuity first places check marks at each step, then calls ReflashBar;
 * Awake must run first to record the starting lengths and load the check prefab.
 */
using LitJson;
using Newtonsoft.Json;
using System;
using UnityEngine;
using DG.Tweening;

public class ProcessBarSet : MonoBehaviour {
	
	public UISprite foreGround;		//前景
    public UISprite foreGroundCricle;       //前景圆弧部分
	public GameObject m_text;		//是否显示值，以及显示形式
    public UILabel m_nowHave;		//现有值
	public UILabel m_Totalneed;		//总值
	public float m_scale=0.9f;		//比例，直线与圆弧的比例
	private float m_startForceLength;//开始时直线前景的长度，Localscale的X值
    private float m_startForceCricleLength;  //开始时圆弧前景的长度，Localscale的X值
	public bool isDiamon;
	GameObject check;
	GameObject[] checks;
	void Awake () {
        // The starting X scales are treated as full length, so the size set in the editor is the
        // 100% state.
        m_startForceLength=foreGround.transform.localScale.x;
        m_startForceCricleLength = foreGroundCricle.transform.localScale.x;
		check=Resources.Load<GameObject>("GUI/Activity/NewActive/check");
	}
	
	public void ReflashBar(float now,float total)
	{
		// For example, now 45 and total 100 with m_scale 0.9 give 0.45, and the straight part is
		// drawn at 0.45 / 0.9, half its full length.
		float percent=now/total;		//计算出进度条应该达到的比例
		if(percent>m_scale)				//如果到达了总比例的90%
		{
			//应该是无圆弧，则该部分需要填满
				
			percent=percent>=1?1:percent;
			// At 0.99 the value is (0.99 - 0.9) / 0.1 = 0.9, below 0.95, so the arc stays empty;
			// from 0.995 on it fills all at once.
			if((percent-m_scale)/(1-m_scale)>=0.95f)//在最后的5%部分，开始显示圆弧，直到全部显示
			{
				foreGroundCricle.fillAmount=1;
			}
			else
			{
				foreGroundCricle.fillAmount=0;
			}
			foreGround.transform.localScale=new Vector3(m_startForceLength,foreGround.transform.localScale.y,foreGround.transform.localScale.z);


		}else
		{
            foreGroundCricle.fillAmount = 0;
			//未到直线部分的90%
            foreGround.transform.localScale = new Vector3(percent / m_scale * m_startForceLength,
			                                              foreGround.transform.localScale.y,
			                                              foreGround.transform.localScale.z);
		}
		
		if(m_text!=null)
		{
			// Values are rounded to integers for display.
			m_nowHave.text=Convert.ToInt32(now)+"";
			m_Totalneed.text=Convert.ToInt32(total)+"";
			if(isDiamon)
			{
				m_Totalneed.text+=" ("+LanguageSystem.Instance.IDTable.GetUIString("晶钻")+")";
			}
		}
	}
	//不连续的过渡――进度条设置
	public void ReflashBarContinuity(float now,float total)
	{
		Clear ();
		int nows=Convert.ToInt32(now);
		int totals=Convert.ToInt32(total);
		// One check for each step boundary, so a total of 5 gives 4 checks.
		checks=new GameObject[totals-1];
		if(check==null)
			return;
		
		// Spacing uses the straight and arc starting lengths together, so a total of 4 places
		// checks at 1/4, 2/4 and 3/4 of that length.
		float t_count=(m_startForceLength+m_startForceCricleLength)/total;
		for(int i=1;i<total;i++)
		{
		//实例化并赋予父物体
		GameObject go=Instantiate<GameObject>(check);
		go.transform.parent=foreGround.transform.parent;
		go.transform.localScale=Vector3.one;
		go.transform.localPosition=new Vector3(t_count*i,0,0);
		//初始化还未变化状态
		ReflashCheck(false,go);
		//储存打勾预制体
		checks[i-1]=go;
		}
		//检测到满时则减一
		if(nows>=totals)
		{
			// Reaching or passing the total lights every check, so now 7 with total 5 lights all
			// 4.
			nows=totals-1;
		}
		if(nows!=0)
		{
			//有点亮的则亮灯
			for(int i=0;i<nows;i++)
			{
				ReflashCheck(true,checks[i]);
			}
		}
		// Step mode hides the numeric text before the bar is drawn.
		m_text.SetActive(false);
		ReflashBar(now,total);
			
	}
	/// <summary>
	/// Child 0 is the lit state and child 1 the unlit one; exactly one of them is active.
	/// </summary>
	private void ReflashCheck(bool LightOn,GameObject go)
	{
		if(LightOn)
		{
			go.transform.GetChild(0).gameObject.SetActive(true);
			go.transform.GetChild(1).gameObject.SetActive(false);
			
		}
		else
		{
			go.transform.GetChild(0).gameObject.SetActive(false);
			go.transform.GetChild(1).gameObject.SetActive(true);
		}
	}
	private void Clear()
	{
		if(checks==null)
			return;
		for(int i=0;i<checks.Length;i++)
		{
			Destroy(checks[i]);
		}
		checks=null;
	}
}
