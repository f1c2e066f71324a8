/*
 * Builds a grid of BuffStat entries, one for each effect id given to Init, and routes later stack
 * updates to the entry for that id. Init hides the whole panel when no ids are given and widens
 * the background to fit the number of grid lines.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffStatistics : MonoBehaviour
{
    public UISprite spriteBackground;
    public UIGrid grid;
    public GameObject objBuffStatTemplate;

    protected Dictionary<int, BuffStat> dictBuffStats = new Dictionary<int, BuffStat>();
    protected float fBackgroundWidth;

    public void Init(params int[] buffEffects)
    {
        fBackgroundWidth = spriteBackground.transform.localScale.x;
        objBuffStatTemplate.SetActive(false);

        if (buffEffects == null || buffEffects.Length == 0)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        foreach (var effect in buffEffects)
        {
            var item = Instantiate(objBuffStatTemplate);
            item.transform.parent = grid.transform;
            item.name = "buff_stat_" + effect;
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = Vector3.one;
            item.SetActive(true);

            var stat = item.GetComponent<BuffStat>();
            stat.Set(effect, 0);

            // A repeated effect id creates a second item, but only the last one stays reachable
            // through Set.
            dictBuffStats[effect] = stat;
        }

        grid.Reposition();

        var scale = spriteBackground.transform.localScale;
        // Integer division counts lines of maxPerLine items, e.g. 5 buffs with maxPerLine 4 give
        // (4/4 + 1) = 2, doubling the width read at the start of Init.
        scale.x = ((dictBuffStats.Count - 1) / grid.maxPerLine + 1) * fBackgroundWidth;
        spriteBackground.transform.localScale = scale;
    }

    public void Set(int effect, int stack)
    {
        BuffStat stat;
        if (!dictBuffStats.TryGetValue(effect, out stat))
            return;

        stat.Set(effect, stack);
    }

    public bool Has(int effect)
    {
        return dictBuffStats.ContainsKey(effect);
    }
}
