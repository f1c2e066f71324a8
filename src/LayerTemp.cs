/*
 * One row in the abyss layer list. Init maps the record state to icons: state 0 is locked (lock
 * sprite, grey title), state 1 is reached and state 2 is completed. For states 1 and 2, the static
 * UserAbyssData decides whether the battle icon or other markers appear. Clicking a layer that is
 * not locked highlights it and sends OnSelectLayer upwards with the row, and Cancle restores the
 * unhighlighted colours.
 */
using UnityEngine;

public class LayerTemp : MonoBehaviour {
    /// <summary>
    /// 标题
    /// </summary>
    public UILabel m_title;
    /// <summary>
    /// 上
    /// </summary>
    public UISprite m_spriteStatus;
    /// <summary>
    /// 锁
    /// </summary>
    public UISprite m_spriteSuo;
    /// <summary>
    /// 完成
    /// </summary>
    public UISprite m_spriteComplete;
    /// <summary>
    /// 选中状态
    /// </summary>
    public GameObject m_objSelect;
    /// <summary>
    /// 连线
    /// </summary>
    public GameObject m_objLine;
    /// <summary>
    /// 连线 圆点
    /// </summary>
    public UISprite m_objYuandian;
    /// 数据
    public UserAbyssData.AbyssRecordsData m_Data;

    public int m_level;
    public int m_index;

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init(UserAbyssData.AbyssRecordsData _data, int _index, bool isLastVisibleLevel = false)
    {
        m_Data = _data;
        m_title.text = _data.name;
        m_level = m_Data.level;
        m_index = _index;
        // State values other than 0, 1 and 2 leave the sprites as they were; only the line and
        // selection below are still set.
        if (m_Data.state == 0)
        {
            m_spriteComplete.gameObject.SetActive(false);
            m_spriteStatus.gameObject.SetActive(false);
            m_spriteSuo.gameObject.SetActive(true);
            m_title.color = new Color(156/255.0f, 156/255.0f, 156/255.0f);
        }
        else if (m_Data.state == 1)
        {
            m_spriteStatus.gameObject.SetActive(true);
            m_spriteSuo.gameObject.SetActive(false);
            m_spriteComplete.gameObject.SetActive(false);
            // If an instance is running on this level, the row shows the battle icon.
            if (UserAbyssData.abyssLayerInstanceData != null && UserAbyssData.abyssLayerInstanceData.level == m_Data.level)
            {
                m_spriteStatus.spriteName = "icon_duizhan";
            }
            else if (UserAbyssData.deepestArriveLevel < m_Data.level)
            {
                m_spriteStatus.spriteName = "icon_lock_up";
            }
            else
            {
                m_spriteStatus.gameObject.SetActive(false);
            }
            
            m_title.color = Color.white;
        }
        else if (m_Data.state == 2)
        {
            m_spriteSuo.gameObject.SetActive(false);
            // A completed layer that is the current instance shows the battle icon instead of the
            // completion mark.
            if (UserAbyssData.abyssLayerInstanceData != null && UserAbyssData.abyssLayerInstanceData.level == m_Data.level)
            {
                m_spriteComplete.gameObject.SetActive(false);
                m_spriteStatus.gameObject.SetActive(true);

                m_spriteStatus.spriteName = "icon_duizhan";
            }
            else
            {
                m_spriteStatus.gameObject.SetActive(false);
                m_spriteComplete.gameObject.SetActive(true);
            }
            m_title.color = Color.white;
        }

        // The last visible level hides its connector line.
        m_objLine.gameObject.SetActive(!isLastVisibleLevel);
        // Rows always start unselected; only OnActive turns the highlight on.
        m_objSelect.gameObject.SetActive(false);


    }

    public void OnClickSelef()
    {
        // Locked layers ignore clicks and send nothing upwards.
        if (m_Data.state == 0)
        {
            return;
        }
        OnActive();
        SendMessageUpwards("OnSelectLayer", this);
    }

	public void OnActive()
    {
        m_objSelect.gameObject.SetActive(true);
        m_title.color = new Color (66/255.0f, 31/255.0f, 17/255.0f);
        m_objYuandian.color = new Color(101 / 255.0f, 101 / 255.0f, 101 / 255.0f);
    }

    public void Cancle()
    {
        m_objSelect.gameObject.SetActive(false);
        m_title.color = Color.white;
        m_objYuandian.color = Color.white;
    }
}
