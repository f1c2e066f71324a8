using LitJson;

/// <summary>
/// 事件处理Base
/// </summary>
public abstract class EvilWaveEventHandleBase
{
    /// <summary>
    /// 响应事件
    /// </summary>
    /// <param name="sendlayer"></param>
    /// <param name="chooseId"></param>
    /// <param name="sectionData"></param>
    public abstract void DoHandle(UIWindow sendlayer, string chooseId, JsonData sectionData);

    /// <summary>
    /// 刷新选择页面
    /// </summary>
    public virtual void OnRefershSelectEventWindow()
    {

    }
}
