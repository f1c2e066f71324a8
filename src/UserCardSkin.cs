using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// Skins the player owns for one card ("userCardSkins.php"), deserialized with Newtonsoft.Json:
/// the card id, the owned skin ids and the skin worn by default.
/// </summary>
public class UserCardSkin
{
    [JsonProperty("CardId")]
    public int CardId { get; set; }

    [JsonProperty("Skins")]
    public List<int> Skins { get; set; } = new List<int>();

    [JsonProperty("Default")]
    public int Default { get; set; }
}
