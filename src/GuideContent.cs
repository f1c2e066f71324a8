/*
 * A clickable dialog step that fills its label from a string ID or plain text. One tick later it
 * grows its background to fit the content and reports clicks through the inherited callback.
 */
using UnityEngine;

public class GuideContent : StepDialog
{
    public StringIDLabel m_strlabelContent;
    public UIWidget m_widgetBG;
    public Transform m_tsfContent;

    public override void Init(Dialogue param)
    {
        base.Init(param);
        if (m_strlabelContent == null)
            return;

        if (m_strId != null)
            m_strlabelContent.stringID = m_strId;
        if (m_strContent != null)
            m_strlabelContent.text = m_strContent;

		if (!m_widgetBG)
			return;

		// The resize waits a tick so the label has laid out its new text before it is measured.
		GameClient.Instance.NextTick(AdjustDescribePanel);
    }

	void AdjustDescribePanel()
    {
        // The object may have been destroyed before the deferred call runs.
        if (!this || !m_tsfContent)
            return;

        var bounds = NGUIMath.CalculateRelativeWidgetBounds(m_tsfContent);
		var scale = m_widgetBG.transform.localScale;
        // For example, content 100 high gives a target of 250; with scale.y at 200, the background
        // grows by 50 and the content moves up 25. A negative value leaves the background as it
        // is.
        var heightReduction = (bounds.size.y * 2 + 50) - scale.y;
        if (heightReduction < 0)
            return;

		scale.y += heightReduction;
        m_widgetBG.transform.localScale = scale;
        
        var position = m_tsfContent.localPosition;
        position.y += heightReduction / 2;
        m_tsfContent.localPosition = position;
    }

    void OnClick()
    {
        if(m_pfunCallback != null)
            m_pfunCallback(1);
    }
}
