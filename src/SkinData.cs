/*
 * One card skin as deserialized by Newtonsoft.Json, with each property bound to the JSON field
 * named in its attribute; the "Story" field fills SkinStory.
 */
using Newtonsoft.Json;
using UnityEngine;

public class SkinData
{
    [JsonProperty("ID")]
    public int ID { get; set; }

    [JsonProperty("CardId")]
    public int CardId { get; set; }

    [JsonProperty("SkinId")]
    public int SkinId { get; set; }

    [JsonProperty("SkinRaity")]
    public int SkinRaity { get; set; }

    [JsonProperty("AddHP")]
    public int AddHP { get; set; }

    [JsonProperty("AddATK")]
    public int AddATK { get; set; }

    [JsonProperty("Flicker")]
    public int Flicker { get; set; }

    [JsonProperty("Story")]
    public string SkinStory { get; set; }

    [JsonProperty("SkinName")]
    public string SkinName { get; set; }

}
