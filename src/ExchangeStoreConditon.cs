/*
 * A selectable filter row: it shows or hides its check mark, and when clicked it reports the index
 * given to Init back to the registered handler.
 */
using System;
using UnityEngine;

public class ExchangeStoreConditon : MonoBehaviour
{
    public GameObject mGou;
    private int mIndex;
    private Action<int> ClickHandle;

    public void Init(int index, Action<int> clickHandle)
    {
        this.mIndex = index;
        this.ClickHandle = clickHandle;
    }

    public void UpdateDisplay(bool _state)
    {
        mGou.SetActive(_state);
    }

    public void OnClicked ()
    {
        ClickHandle?.Invoke(mIndex);
    }
}
