/// <summary>
/// Award types of the abyss items, as the server sends them in AwardType.
/// </summary>
public static class ItemTypeDefine
{
    public enum ItemType
    {
        DiamondsOfPower = 88,   //星石
        AbysCrystal = 1001,     //渊狱水晶
        AbyssStrength = 1002,   //水晶体力
    }
}
