/// <summary>
/// Which kind of item a card/rune strengthen page works on; sent to its children through OnMsgType
/// (0 picks the card wording, 1 the rune wording).
/// </summary>
public enum eCardRandRuneMsgType
{
    eCard = 0,
    eRune = 1,
}
