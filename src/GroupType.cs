/// <summary>
/// Card group "Type" values from the server; an ordinary (attack) group is 0.
/// </summary>
public enum GroupType
{
    Defense = 1,
    Wizard = 2,
}
