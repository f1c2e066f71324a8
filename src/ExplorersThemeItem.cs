/*
 * Reports its SkillID to the assigned callback when clicked, and does nothing if no callback is
 * set.
 */
using UnityEngine;
using Newtonsoft.Json;
using DG.Tweening;
using System;
public class ExplorersThemeItem:MonoBehaviour
{
    [HideInInspector]
    public string SkillID;

    public Action<string> callback = null;


    void OnClickSKill()
    {
        if (callback != null) {
            callback(SkillID);
        }
    }

}
