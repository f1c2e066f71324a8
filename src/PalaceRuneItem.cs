/*
 * Shows one rune from an id and level string pair by creating a rune view under runeParent. A
 * click then opens the user rune detail window for that id and level.
 */
using System;
using UnityEngine;

public class PalaceRuneItem : MonoBehaviour
{
    public Transform runeParent;
    private RuneData mRuneData;
    private string runeID;
    private int runeLv;

    public void Init(string[] data)
    {
        this.runeID = data[0];
        // The level is parsed before the id check, so data needs two elements and a numeric second
        // entry even when the id is empty.
        this.runeLv = int.Parse(data[1]);
        if (string.IsNullOrEmpty(this.runeID))
        {
            return;
        }
        int runeLevel = int.Parse(data[1]);
        this.mRuneData = Singleton<RuneDataBase>.Instance.GetRuneForID(this.runeID);
        // A rune that can't be found is logged, and the view is still created and initialized with
        // null.
        if (this.mRuneData == null)
        {
            DebugLog.LogError("runeInfo == null---: " + this.runeID);
        }
        RuneObject runeObject = RuneObject.Create(RuneObject.Type.Head, this.runeParent);
        // Removes the created view's own UIPanel so that its widgets are drawn by the parent
        // panel.
        UnityEngine.Object.Destroy(runeObject.GetComponent<UIPanel>());
        runeObject.gameObject.SetActive(true);
        runeObject.Init(this.mRuneData, runeLevel);
    }

    public void OnClickedRune()
    {
        // A click does nothing when the id was empty or no rune was found.
        if (this.mRuneData != null)
        {
            CardRuneDetailsWindow.ShowUserRune(new UserRuneInfo("", this.runeID, this.runeLv), CardRuneDetailsWindow.ButtonType.None, CardRuneDetailsWindow.ButtonType.None);
        }
    }
}
