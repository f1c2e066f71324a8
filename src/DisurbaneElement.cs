/*
 * Maps a list of modifier entries onto a fixed array of slots. Slot i shows entry i, slots beyond
 * the list are hidden, and entries beyond the slot count are not shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisurbaneElement : MonoBehaviour 
{
    public CrystalAbyssEntryDetails[] items;

    public void Create(List<AbyssServiceController.ExperienceModifiersAndBuff> data)
    {
        for(int i = 0; i < items.Length; i++)
        {
            if(i < data.Count)
            {
                items[i].gameObject.SetActive(true);
                // Passes the id as a string along with the exist flag and a fixed false.
                items[i].Create(data[i].id.ToString(), data[i].exist, false);
            }
            else
            {
                items[i].gameObject.SetActive(false);
            }
        }
    }
}
