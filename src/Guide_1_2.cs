/*
 * Intro bubble for a guide step. init loads a localized tip and starts a coroutine that types it
 * one character every 0.1 s inside a panel that scales open. When typing ends, the panel scales
 * shut, and one second later OnClicked shows the circle hint and disables the button's collider.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

// 卡组介绍
public class Guide_1_2 : StepDialog
{
    public UILabel mLabTip;   
    public GameObject m_pobjTipParent;
    public GameObject mCircleTip;    
    public GameObject mButton;

    private float m_fCurSeRiFuTime = 0;
    private bool m_bPanelOpening;
    public bool PanelOpening
    {
        get { return m_bPanelOpening; }
        protected set
        {
            // A tween starts only when the value changes, and the field is assigned inside the
            // condition. Scale 1 means open and 0 means shut, over 0.3 s.
            if (m_bPanelOpening != value)
            {
                TweenScale.Begin(m_pobjTipParent, 0.3f, (m_bPanelOpening = value) ? Vector3.one : Vector3.zero);
            }
        }
    }
	public bool IsTalking { get; protected set; }


    private string tips;
    public void init()
    {
      
        tips = LanguageSystem.Instance.IDTable.GetUIString("NewbieTask_NoviceGuide");
        mCircleTip.gameObject.SetActive(false);
        Talk();
    }

	// 点击事件
    public void OnClicked()
    {              
        mCircleTip.gameObject.SetActive(true);
        m_pobjTipParent.SetActive(false);

        mButton.gameObject.GetComponent<BoxCollider>().enabled = false;       // 禁用  伊瑞希亚头像  

       
    }
	public void Talk()
	{
		Vector3 temptRight = mLabTip.transform.localPosition;
		// The height is chosen from the label's text at call time, before typing adds to it: more
		// than 22 characters gives y 140, otherwise y 120.
		temptRight.y =  mLabTip.text.Length>22 ? 140 : 120;
		mLabTip.transform.localPosition = temptRight;
        // An empty tip starts no coroutine, so the panel never opens and OnClicked is never
        // reached.
        if (tips.Length > 0)
		{
			StartCoroutine(YourWifeTalk());
        }
	}

    private IEnumerator YourWifeTalk()
    {
        // IsTalking is set first, then PanelOpening, which opens the panel.
        PanelOpening = IsTalking = true;        
        for (int i = 0 ; i < tips.Length ; ++i)
        {
            // Characters are appended to whatever text the label already holds. A 30-character tip
            // takes about 3 s to type.
            mLabTip.text += tips[i].ToString();
            yield return new WaitForSeconds(0.1f);
            m_fCurSeRiFuTime -= 0.1f;
        }
        StartCoroutine(YourWifeTalkOver());
    }

    private IEnumerator YourWifeTalkOver()
    {
        IsTalking = false;
        // Starting from 0 and losing 0.1 for each character, the counter is never positive here,
        // so the extra wait is skipped.
        if (m_fCurSeRiFuTime > 0)
        {
            yield return new WaitForSeconds(m_fCurSeRiFuTime);
        }
        m_fCurSeRiFuTime = 0;
        PanelOpening = false;
        GameClient.Instance.NextTick(() => { OnClicked(); }, 1.0f);
    }

    public void CloseTalk()
    {
        PanelOpening = IsTalking = false;
    }
}
