/*
 * Wraps a JSON object and exposes its "CampId" and "CampName" as strings, read from the JSON on
 * each access.
 */
using UnityEngine;
using LitJson;

public class GraceFromGodInfo {

    private JsonData GraceFromGod;

    public string Id
    {
        get
        {
            return GraceFromGod["CampId"].ToString();
        }
    }

    public string Name
    {
        get
        {
            return GraceFromGod["CampName"].ToString();
        }
    }

    public GraceFromGodInfo(JsonData data)
    {
        GraceFromGod = data;
    }
}
