/*
 * Guide dialog on a white panel. Init fills the content text and loads the left and right
 * portraits asynchronously, hiding any side with no person. It also sets GuideSystem's
 * StrengthSteps flag from the guide and step. Update keeps the text line width matched to the
 * background, and a click reports 1 through the callback.
 */
using UnityEngine;

// 白底引导界面
public class White_Dialog : StepDialog
{
    public StringIDLabel m_objContent;
    public UITexture m_objTexLeft;
    public TweenAlpha tween_objLeft;
    public UITexture m_objTexRight;
    public TweenAlpha tween_objRight;
    public StringIDLabel m_objLeftName;
    public StringIDLabel m_objRightName;
    public GameObject m_objLeftNameLabel;
    public GameObject m_objRightNameLabel;
    public UISprite m_objContentBackground;
    public override void Init(Dialogue param)
    {
        base.Init(param);
        if (m_strId != null)
        {
            // A string id is applied first. When literal content is present, it overrides the
            // text.
            m_objContent.stringID = m_strId;
        }
        if (m_strContent != null)
        {
            m_objContent.text = m_strContent;
        }
        // For example, guide 3 step 4 sets the flag, while guide 3 step 7 or guide 2 step 4 clears
        // it.
        if (param.guideId==3 && param.stepId<=6)//如果是指定关卡强化这一步，就是让强化ui进行显示和强化动作
        {
            Singleton<GuideSystem>.Instance.StrengthSteps = true;
        }
        else
        {
            Singleton<GuideSystem>.Instance.StrengthSteps = false;
        }

        if (m_strLeftPerson != null)
        {
            // The portrait appears and its fade tween restarts only after the texture loads, while
            // the name is set at once.
            ResourceSystem.LoadAsync("Imgs/GuideTex/" + m_strLeftPerson, "", (UnityEngine.Object asset) =>
            {
                m_objTexLeft.mainTexture = asset as Texture;
                m_objTexLeft.gameObject.transform.parent.gameObject.SetActive(true);
                m_objLeftNameLabel.SetActive(true);
                tween_objLeft.Reset();
                tween_objLeft.Play(true);
            });
            m_objLeftName.text = m_strLeftName;
        }
        else
        {
            m_objTexLeft.gameObject.transform.parent.gameObject.SetActive(false);
            m_objLeftNameLabel.SetActive(false);
        }
        if (m_strRightPerson != null)
        {
            ResourceSystem.LoadAsync("Imgs/GuideTex/" + m_strRightPerson, "", (UnityEngine.Object asset) =>
            {
                m_objTexRight.mainTexture = asset as Texture;
                m_objTexRight.gameObject.transform.parent.gameObject.SetActive(true);
                m_objRightNameLabel.SetActive(true);
                tween_objRight.Reset();
                tween_objRight.Play(true);
            });
            m_objRightName.text = m_strRightName;
        }
        else
        {
            m_objTexRight.gameObject.transform.parent.gameObject.SetActive(false);
            m_objRightNameLabel.SetActive(false);
        }
    }

    private void Update()
    {
        // For example, a background x scale of 800 and a content x of 40 give a width of 750.
        m_objContent.lineWidth = (int)(m_objContentBackground.transform.localScale.x - m_objContent.gameObject.transform.localPosition.x - 10f);
    }

    private void OnClick()
    {
        if (m_pfunCallback != null)
        {
            m_pfunCallback(1);
        }
    }
}
