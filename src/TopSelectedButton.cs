using UnityEngine;


/// <summary>
/// Top tab button showing a selected highlight and a red notice dot.
/// </summary>
public class TopSelectedButton : MonoBehaviour
{

    // 这个指针得到(有消息)后就会被相关的控件赋值，设置是否显示小红圈
    public GameObject m_Notice = null;

    public UISprite m_buttonImage;  //选中状态显示按钮

    bool m_haveNotes;


    //用于启用小红点的函数
    public bool HaveNotes
    {
        // m_Notice must be assigned before this is set or called.
        set
        {
			
            m_Notice.SetActive(value);
            m_haveNotes = value;
        }
    }
    /// <summary>
    /// 改变精灵
    /// </summary>
    /// <param name="isSelected">If set to <c>true</c> is selected.</param>
    /// <param name="haveNews">If set to <c>true</c> have news.</param>
    public void ChangeButtonsSprite(bool isSelected, bool haveNews)
	{
        m_Notice.SetActive(haveNews);
        m_buttonImage.gameObject.SetActive(isSelected);

	}



}
