/*
 * Runs the help window. OnLoad loads the help JSON for the current language, builds a HelpRecord
 * row for each "name" entry, and opens the first one. ShowContent fades the title and text out,
 * swaps in the chosen record's text when the fade finishes, and fades them back in. It then
 * refreshes the label collider and scroll position. Update rewraps the text whenever the screen
 * width changes.
 */
using UnityEngine;
using GameDefine;

public class Menu_HelpInterface : UIWindow
{
  public GameObject m_objHelpRecordPrefab;
  public UIGrid m_objListGrids;
  public UILabel m_objDetailContent;
  public UILabel m_objTitle;
  public GameObject m_objContentBackground;
  HelpRecord m_selRecord;
  /// <summary>
  /// This holds the last seen Screen.width. Starting at 0 means the first Update always lays out
  /// the text.
  /// </summary>
  int m_nWidthRecord = 0;

  #region 所有UI响应函数【类代码块必备的函数。】
  /// <summary>
  /// UIWindow会自动调用。不管窗口被创建了多少次。只有第一次被创建会被调用。
  /// 在这里设置物理数据。
  /// </summary>
  protected override void OnLoad(UISystem.Navigation op)
  {
      // No loading overlay is requested for this window's asynchronous load.
      op.startLoading = false;

      // For example, language "en" gives the path "Localization/en/help_en".
      ResourceSystem.LoadAsync("Localization/"+GameClient.Instance.m_strLanguage+"/help_"+GameClient.Instance.m_strLanguage,
        delegate(Object asset) {
        TextAsset _text = asset as TextAsset;
        LitJson.JsonData data = LitJson.JsonMapper.ToObject(_text.text);
        // Once parsed, the text asset is unloaded and only the parsed data is kept.
        Resources.UnloadAsset(_text);
        int entryCount = data["name"].Count;
        for (int i = 0; i < entryCount; ++i)
        {
            GameObject obj = Instantiate(m_objHelpRecordPrefab);
            obj.transform.parent = m_objListGrids.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3(0, 0, 0);
            obj.name = i.ToString("0000");
            // Each data["name"][i] must be a [name, content] pair, which HelpRecord.Init reads by
            // index.
            obj.GetComponent<HelpRecord>().Init(data["name"][i], gameObject);
        }
        m_objListGrids.Reposition();
        if (entryCount > 0)
        {
             // The grid's first child is opened without a click. An empty list leaves the detail
             // area untouched.
             m_objListGrids.transform.GetChild(0).GetComponent<HelpRecord>().OnClickRecord();
        }
       
      });
  }
  #endregion

  public void ShowContent(HelpRecord record)
  {
    // Choosing the open record again does nothing, so the fade does not restart.
    if (m_selRecord == record) return;

    // The previously open row is deselected before the new one is highlighted.
    if (m_selRecord)
      m_selRecord.Select(false);
    
    (m_selRecord = record).Select(true);
    TweenAlpha alphacontent = TweenAlpha.Begin(m_objDetailContent.gameObject, 0.1f, 0);
    alphacontent.method = UITweener.Method.EaseInOut;
    TweenAlpha alphatitle = TweenAlpha.Begin(m_objTitle.gameObject, 0.1f, 0);
    alphatitle.method = UITweener.Method.EaseInOut;
    // Both fades take 0.1 seconds, so the text swap waits on the title's fade alone.
    alphatitle.onFinished = delegate(UITweener tweener) {
      // Each CRLF is doubled, which adds a blank line between paragraphs. Text using bare LF stays
      // unchanged.
      m_objDetailContent.text = record.Content.Replace("\r\n", "\r\n\r\n");
      m_objTitle.text = record.m_objRecordName.text;
      TweenAlpha resultcontentta = TweenAlpha.Begin(m_objDetailContent.gameObject, 0.1f, 1);
      resultcontentta.method = UITweener.Method.EaseInOut;
      TweenAlpha resulttitleta = TweenAlpha.Begin(m_objTitle.gameObject, 0.1f, 1);
      resulttitleta.method = UITweener.Method.EaseInOut;

      // The collider is rebuilt to fit the new text, and the scroll reset is deferred with
      // NextTick.
      NGUITools.AddWidgetCollider(m_objDetailContent.gameObject);
      GameClient.Instance.NextTick(ResetContentPos);

    };

  }
  void Update()
  {
      base.Update();
      if (Screen.width == m_nWidthRecord)
      {
          return;
      }
      m_nWidthRecord = Screen.width;
      GameClient.Instance.NextTick(() => 
        {
          // The line width is the background width minus the label's x minus 45. For example, 600
          // - 20 - 45 gives 535.
          m_objDetailContent.lineWidth = (int)(m_objContentBackground.transform.localScale.x - m_objDetailContent.transform.localPosition.x - 45);
          NGUITools.AddWidgetCollider(m_objDetailContent.gameObject);
        });
      
  }
  void ResetContentPos()
  {
    // 问题的原因在于设置完Text之后，下一帧UIDraggablePanel才会重新计算自己的长度
    m_objDetailContent.gameObject.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
  }
  #region 界面底部按钮相应函数。
  void OnClickBack()
  {
    UISystem.Instance.Backward(gameObject);
  }
  #endregion
}
