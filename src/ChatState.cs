/// <summary>
/// Steps of the chat-hint blink, shown as the sprite's fill: full shows 0, one_qua 0.33, two_qua
/// 0.65, three_qua 1. four_qua follows three_qua and is full again, so the blink loops.
/// </summary>
public enum ChatState
{
    full = 0,
    one_qua = 1,
    two_qua = 2,
    three_qua = 3,
    four_qua = 0,
}
