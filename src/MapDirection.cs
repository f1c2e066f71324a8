/// <summary>
/// Direction from a map tile to its neighbour, the suffix of the road sprite names, clockwise from
/// the top.
/// </summary>
public enum MapDirection
{
    top = 0,
    right = 1,
    bottom = 2,
    left = 3,
}
