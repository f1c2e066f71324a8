/*
 * Caches the prop catalogue and the player's own props from server JSON, each keyed by its PropId
 * string, and groups catalogue ids by their numeric Type. ResetAllPropData fills the catalogue and
 * the type index. ResetUserPropData fills the owned set. The Find methods read these back and
 * return null for unknown keys.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using LitJson;

public class AlbumData : Singleton<AlbumData>
{
    public Dictionary<string, JsonData> AllPropDataDic = new Dictionary<string, JsonData>();
    public Dictionary<int, List<string>> ClassPropDataDic = new Dictionary<int, List<string>>();

    public Dictionary<string, JsonData> UserPropDataDic = new Dictionary<string, JsonData>();

    public void ResetAllPropData(JsonData _data)
    {
        if (_data == null)
        {
            return;
        }

        AllPropDataDic.Clear();
        ClassPropDataDic.Clear();

        // Expects the shape {"data":{"Props":[...]}}, and each entry needs PropId and Type.
        JsonData _proplist = _data["data"]["Props"];
        for (int i = 0; i < _proplist.Count; i++)
        {
            JsonData _one = _proplist[i];

            string _aid = _one["PropId"].ToString();
            // With a duplicate PropId the first entry wins and later ones are skipped whole, so
            // the type list never holds the same id twice.
            if (!AllPropDataDic.ContainsKey(_aid))
            {
                AllPropDataDic.Add(_one["PropId"].ToString(), _one);

                // int.Parse throws if Type is not integer text, which leaves both dictionaries
                // partly filled.
                int _type = int.Parse(_one["Type"].ToString());

                if (!ClassPropDataDic.ContainsKey(_type))
                {
                    ClassPropDataDic.Add(_type, new List<string>());
                }
                ClassPropDataDic[_type].Add(_aid);
            }
        }
    }

    public void ResetUserPropData(JsonData _data)
    {
        if (_data == null)
        {
            return;
        }

        UserPropDataDic.Clear();

        JsonData _proplist = _data["data"]["Props"];
        for (int i =0;i< _proplist.Count; i++)
        {
            JsonData _one = _proplist[i];

            string _aid = _one["PropId"].ToString();
            // Unlike the catalogue reset, Add throws on a duplicate PropId.
            UserPropDataDic.Add(_aid, _one);

        }
    }
    public List<string> FindPropsByType(int _type)
    {
        if (ClassPropDataDic.ContainsKey(_type))
        {
            // Returns the live index list, so callers that change it also change the index.
            return ClassPropDataDic[_type];
        }

        return null;
    }

    public Dictionary<int, List<string>> FindAddType()
    {
        // Returns the internal dictionary itself, not a copy.
        return ClassPropDataDic;
    }

    public JsonData FindPropDataByIdInAll(string _id)
    {
        if (AllPropDataDic.ContainsKey(_id))
        {
            return AllPropDataDic[_id];
        }

        return null;
    }

    public JsonData FindPropDataByIdInUser(string _id)
    {
        if (UserPropDataDic.ContainsKey(_id))
        {
            return UserPropDataDic[_id];
        }

        return null;
    }
}
