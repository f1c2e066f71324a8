/*
 * Keeps one icon per buff id, split between two NGUI grids chosen by the buff's primary flag.
 * SetBuff clones the matching template the first time it sees an id and reuses that icon
 * afterwards, resetting it with the new data. RemoveBuff drops the id, destroys the icon and picks
 * the grid again from the icon's stored buff. Both methods re-lay out the affected grid after
 * changing it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 增益、减值状态图标管理器
/// 相关条件：
///     <see cref="FighterBase.BuffData.buffId"/>
///     <see cref="FighterBase.BuffData.primary"/>
/// </summary>
public class BuffsIconManager : MonoBehaviour
{
    /// <summary>
    /// 增益状态栏
    /// </summary>
    public UIGrid listPrimary;
    /// <summary>
    /// 增益状态模板
    /// </summary>
    public GameObject objBuffPrimaryTemplate;

    /// <summary>
    /// 减值状态栏
    /// </summary>
    public UIGrid listSecondary;
    /// <summary>
    /// 减值状态模板
    /// </summary>
    public GameObject objBuffSecondaryTemplate;
        
    /// <summary>
    /// Buff id to live icon. An id is stored at most once, so repeated SetBuff calls update the
    /// existing icon instead of adding another.
    /// </summary>
    Dictionary<int, BuffsIcon> dictBuffs = new Dictionary<int,BuffsIcon>();

    public void SetBuff(FighterBase.BuffData buff)
    {
        // Both templates are kept hidden so they never appear in a grid as buffs themselves.
        objBuffPrimaryTemplate.SetActive(false);
        objBuffSecondaryTemplate.SetActive(false);
        GameObject objBuffTemplate = buff.primary ? objBuffPrimaryTemplate : objBuffSecondaryTemplate;
        UIGrid list = buff.primary ? listPrimary : listSecondary;

        BuffsIcon newicon;
        if (!dictBuffs.TryGetValue(buff.buffId, out newicon))
        {
            GameObject newobj = GameObject.Instantiate(objBuffTemplate);
            // Parent first, then zero position and unit scale, so the clone sits in the grid's
            // local space before Reposition places it.
            newobj.transform.parent = list.transform;
            newobj.name = "buff_" + buff.buffId;
            newobj.transform.localPosition = Vector3.zero;
            newobj.transform.localScale = Vector3.one;
            newicon = newobj.GetComponent<BuffsIcon>();
            dictBuffs.Add(buff.buffId, newicon);
        }
        newicon.Reset(buff);
        list.Reposition();
    }

    public void RemoveBuff(int buffId)
    {
        BuffsIcon icon;
        // Unknown ids return here, so removing the same id twice does nothing the second time.
        if (!dictBuffs.TryGetValue(buffId, out icon))
        {
            return;
        }
        dictBuffs.Remove(buffId);
        DestroyImmediate(icon.gameObject);

        UIGrid list = icon.buff.primary ? listPrimary : listSecondary;
        list.Reposition();
    }
}
