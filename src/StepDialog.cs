/*
 * Base window for guide dialogs. Init copies a Dialogue's text, portraits, names and ids into
 * protected fields for subclasses to read, and initializes any child Box. Subclasses report back
 * through the callback set by SetCallback.
 */
using UnityEngine;

public class StepDialog : UIWindow
{
    /// <summary>
    /// Filled from the Dialogue's numeric stepId in Init.
    /// </summary>
    public int strengthstepId { get; set; }
    public int guideId { get; set; }
    /// <summary>
    /// Not set by Init. Init reads it, so it must be assigned beforehand for the "1" check to take
    /// effect.
    /// </summary>
    public string stepId { get; set; }
    protected string m_strId;
    protected string m_strContent;
    protected string m_strLeftPerson;
    protected string m_strRightPerson;
    protected string m_strLeftName;
    protected string m_strRightName;
    protected System.Action<int> m_pfunCallback;
    protected Dialogue data;

    protected bool m_over { get; set; }

    public bool blockXboxKey
    {
        get
        {
            var step = data as GuideSystem.Step;
            // Returns true when the data is not a guide Step at all, or when the step ends on a
            // tap.
            return step == null || step.finishCondition == GuideEvent.Tap;
        }
    }

    #region 添加回调
    public void SetCallback(System.Action<int> cb)
    {
        m_pfunCallback = cb;
    }
    #endregion

    /// <summary>
    /// Nothing is done on load.
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op) { }

    public virtual void Init( Dialogue param )
    {
        inited = true;
        this.data = param;
        m_strId = param.strId;
        m_strContent = param.content;
        m_strLeftPerson = param.leftPerson;
        m_strRightPerson = param.rightPerson;
        m_strLeftName = param.leftName;
        m_strRightName = param.rightName;
        m_over = false;
        strengthstepId = param.stepId;
        guideId = param.guideId;
		Box box = this.GetComponentInChildren<Box>();
		if(box != null)
		{
			box.Init();
		}

        // Outside console mode, a dialog whose stepId is "1" closes the main interface menu, if
        // that interface exists.
        if(!GameClient.Instance.ConsoleMode && stepId == "1")
        {
            var ui = UISystem.Instance.RootWindow.GetComponent<MainInterface>();
            if (ui)
            {
                ui.CloseMenu();
            }
        }
    }

}
