/// <summary>
/// What an abyss blessing refresh was paid with, as the server sends it in the consume's AwardType:
/// a prop (AwardValue is the prop id, AwardNum the count) or star stones.
/// </summary>
public enum RefreshConsumeType
{
    Item = 10,
    Stone = 88,
}
