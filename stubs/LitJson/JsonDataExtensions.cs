// Stand-in for the members of LitJson's JsonData that the game's copy of LitJson had and the LitJson 0.19.0 package lacks.
using System;
using System.Collections;
using LitJson;

/// <summary>
/// In the global namespace, as the members were instance members: callers reach them without
/// importing LitJson.
/// </summary>
public static class JsonDataExtensions
{
    /// <summary>True when the data is an object holding the key; false for any other kind.</summary>
    public static bool Contains(this JsonData data, string key)
    {
        return data.IsObject && data.ContainsKey(key);
    }

    /// <summary>
    /// Passes each entry to the callback: an array's index and element, an object's key and
    /// value; other kinds of data have no entries.
    /// </summary>
    public static void GetKeyValue(JsonData data, Action<object, object> callback)
    {
        if (data.IsArray)
        {
            for (int i = 0; i < data.Count; i++)
            {
                callback(i, data[i]);
            }
        }
        else if (data.IsObject)
        {
            foreach (DictionaryEntry entry in (IDictionary)data)
            {
                callback(entry.Key, entry.Value);
            }
        }
    }
}
