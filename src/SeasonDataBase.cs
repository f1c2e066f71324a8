/*
 * Holds the current global season number, set from a JSON value that may be an int, a long, or a
 * numeric string; any other form leaves the previous value in place.
 */
using UnityEngine;
using LitJson;

//赛季数据
public class SeasonDataBase : Singleton<SeasonDataBase>
{
    public int SeasonGlobal { get; protected set; }

    public void Reset(JsonData data)
    {
        if (data.IsInt)
        {
            this.SeasonGlobal = (int) data;
        }
        else if (data.IsLong)
        {
            // A long outside int range wraps when cast.
            this.SeasonGlobal = (int)(long)data;
        }
        else if (data.IsString)
        {
            int season;
            if (int.TryParse(data.ToString(), out season))
            {
                this.SeasonGlobal = season;
            }
        }

        Debug.Log("当前赛季: " + this.SeasonGlobal);
    }
}
