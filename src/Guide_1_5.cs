/*
 * Guide dialog with two fixed lines. InitSelf shows the first line and hides the circle hint.
 * OnClicked switches to the second line, shows the circle and disables the button's collider.
 * English text replaces the built-in lines when the client language is "en".
 */
using UnityEngine;
using DG.Tweening;

// 引导 2
public class Guide_1_5 : StepDialog
{   
    public UILabel mLabTip;    
    public GameObject mCircleTip;    

    private string tip1 = "尽量与更多的伙伴一起战斗吧，这样更容易获得胜利。";
    private string tip2 = "现在，让我也加入战斗吧！";
    public GameObject mButton;

    public void InitSelf()
    {
        if(GameClient.Instance.m_strLanguage == "en")
        {
            // Only the first line is swapped here; the second is swapped in OnClicked.
            tip1 = "Try to set more cards, and that will be easy to win the fight.";
        }      
        mLabTip.text = tip1;
        mCircleTip.gameObject.SetActive(false);
    }

	// 点击事件
    public void OnClicked()
    {
        if(GameClient.Instance.m_strLanguage == "en")
        {
            tip2 = "Alright, let me join the fight!";
        }      
        mLabTip.text = tip2;
        mCircleTip.gameObject.SetActive(true);     

        mButton.gameObject.GetComponent<BoxCollider>().enabled = false;       // 禁用  伊瑞希亚头像  
    }
}
