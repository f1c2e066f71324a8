/*
 * Manages a row of card slots. Each slot is locked or unlocked to match the allowed slot count,
 * and a dictionary maps equipped card ids to slot indexes. EquipCard puts a card in the first
 * free, unlocked slot. setMaxEquipNum also plays an unlock effect on the last open slot when the
 * level has changed the slot count. Start gives each slot its index and unlocks all of them. Later
 * calls set the lock state.
 */
using System.Collections.Generic;
using UnityEngine;

public class RankBattleSeasionCardMain : MonoBehaviour
{

    int m_32MaxEquipNum;

    /// <summary>
    /// Maps a card id to the index of the slot it was placed in.
    /// </summary>
    Dictionary<string, int> m_dicEquipRunes = new Dictionary<string, int>();

    public UICardGroupElement[] m_UICardGroupElements;

    // 点击头像时的回调
    public System.Action<string> onClick;

    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < m_UICardGroupElements.Length; ++i)
        {
            m_UICardGroupElements[i].setLock(false);
            m_UICardGroupElements[i].Pos = i;
        }
    }

    /// <summary>
    /// Slots are checked in order. If every slot is locked or filled, a warning is logged and
    /// nothing is stored.
    /// </summary>
    public void EquipCard(string id)
    {
        for (int i = 0; i < m_UICardGroupElements.Length; i++)
        {
            if (!m_UICardGroupElements[i].isLock && !m_UICardGroupElements[i].isEquiped)
            {
                m_UICardGroupElements[i].setCardID(id);
                m_dicEquipRunes[id] = i;
                return;
            }
        }
        DebugLog.LogWarning("UICardMain->EquipRune err...." + id);
    }

    /// <summary>
    /// Clears the slot recorded for the id. An id that was never equipped logs an error.
    /// </summary>
    public void UnEquipCard(string id)
    {
        if (m_dicEquipRunes.ContainsKey(id))
        {
            m_UICardGroupElements[m_dicEquipRunes[id]].setCardID(null);
            return;
        }
        DebugLog.LogError("UICardMain->UnEquipRune err....");
    }

    public void setMaxEquipNum(int num, int nextLevel)
    {
        m_32MaxEquipNum = num;
        // Caps the unlocked count at the slot total. For example, num 3 with 5 slots unlocks slots
        // 0 to 2, locks 3 and 4, and shows the next unlock level on slot 3.
        int len = num > m_UICardGroupElements.Length ? m_UICardGroupElements.Length : num;
        for (int i = 0; i < len; i++)
        {
            if (m_UICardGroupElements[i].isLock)
            {
                m_UICardGroupElements[i].setLock(false);
            }
        }

        // The effect plays only when the user's level is above the last level seen and the slot
        // count for the previous level differs from num. The last level seen is updated right
        // after, so each level-up triggers this check only once.
        if (len > 0 
            && UserData.Instance.m_n32TagLevel_Card < UserData.Instance.Info.Level 
            && UserInfo.CardSlotThatLevel(UserData.Instance.Info.Level - 1) != num)
        {
            Effect.Create("fx_ui_unclock", (Effect effect) =>
            {
                effect.transform.parent = m_UICardGroupElements[len - 1].transform;
                effect.transform.localPosition = Vector3.zero;
            });
        }

        UserData.Instance.m_n32TagLevel_Card = UserData.Instance.Info.Level;

        // Only reached when some slots stay locked, so index len is always a valid slot here.
        if (len < m_UICardGroupElements.Length)
        {
            for (int i = len; i < m_UICardGroupElements.Length; i++)
            {
                m_UICardGroupElements[i].setLock(true);
            }
            m_UICardGroupElements[len].SetNextLevel(nextLevel);
        }

    }

    public void cleanEquipCards()
    {
        for (int i = 0; i < m_UICardGroupElements.Length; i++)
        {
            m_UICardGroupElements[i].setLock(true);
        }
    }

    public void ChangeLayout(float ratio)
    {
        Vector3 tmpScale = new Vector3(ratio, ratio, 1.0f);

        // Walks from the last slot down to index 0, giving each one the same uniform scale.
        for (int i = m_UICardGroupElements.Length; --i > -1;)
        {
            m_UICardGroupElements[i].transform.localScale = tmpScale;
        }
    }
}
