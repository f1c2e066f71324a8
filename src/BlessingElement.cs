/*
 * Shows a list of experience modifiers in a fixed set of entry slots: slot i gets data[i]'s id and
 * exist flag, and slots past the end of the list are hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public  class BlessingElement : MonoBehaviour
{
    public CrystalAbyssEntryDetails[] items;

    public void Create(List<AbyssServiceController.ExperienceModifiersAndBuff> data)
    {
        for (int i=0;i<items.Length;i++)
        {
            if (i < data.Count)
            {
                items[i].gameObject.SetActive(true);
                // The third argument is always false for these slots.
                items[i].Create(data[i].id.ToString(), data[i].exist, false);
            }
            else
            {
                items[i].gameObject.SetActive(false);
            }
        }
    }
}
