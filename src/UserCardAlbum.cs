using System.Collections.Generic;
using LitJson;

/// <summary>
/// Ids of every card the player has ever owned ("card.php?do=GetUserCardIds", "CardIds"), as
/// UserRuneAlbum holds them for runes.
/// </summary>
public class UserCardAlbum
{
    private List<string> m_listUserCardAlbum = new List<string>();

    public UserCardAlbum(JsonData data)
    {
        if (data == null || !data.IsArray)
        {
            return;
        }
        for (int i = 0; i < data.Count; ++i)
        {
            m_listUserCardAlbum.Add(data[i].ToString());
        }
    }
}
