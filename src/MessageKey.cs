/// <summary>
/// Button codes that two-button boxes such as PropConsumeBox hand to their callback: 1 for the
/// left button, 2 for the right one.
/// </summary>
public enum MessageKey
{
    Second = 2,
}
