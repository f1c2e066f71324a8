/*
 * Fills a fixed set of glory-peak rank slots from a JSON array. Slot i shows entry i, and slots
 * past the end of the array show an empty seat, as do all slots when data is null.
 */
using System;
using UnityEngine;
using Spine.Unity;
using System.Security.Cryptography;
using System.Linq;
using Newtonsoft.Json;
using Spine;
using AnimationState = Spine.AnimationState;
using Vector3 = UnityEngine.Vector3;
using UnityEngine.SceneManagement;
using Spine.Unity.Modules;
using LitJson;
using UnityEngine.Networking;

public class DLCGloryPeakGroup : MonoBehaviour
{
    public DLCGloryRankItem[] m_items;
    public void SetData(JsonData data)
    {
        for(int i = 0; i < m_items.Length; i++)
        {
            if (data != null && i < data.Count)
            {
                m_items[i].ShowGloryPeakItemData(data[i]);
            }
            else
            {
                m_items[i].ShowEmptySeat();
            }
        }
    }
}
