/*
 * Message box asking which identity binding to do. Each choice returns its code and then opens the
 * matching phone or ID-card binding box, while the cancel handler just calls Cancel.
 */
using UnityEngine;

/*
 * 进入游戏时选择绑定身份证还是手机提示框
 */

public class ChooseBindingTypeMessagebox : UIMessageBox
{

    /// <summary>
    /// 绑定手机
    /// </summary>
    void OnBindTelephone()
    {
        Return(1);
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/UserBindingBox/UserBindingPhoneBoxPrefab", delegate (UIMessageBox box)
        {

        });
    }
    /// <summary>
    /// 绑定身份证
    /// </summary>
    void OnBindIDCard()
    {
        Return(2);
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/UserBindingBox/UserBindingIDBoxPrefab", delegate (UIMessageBox box)
        {

        });
    }

    /// <summary>
    /// 取消按钮
    /// </summary>
    void OnCancelButton()
    {
        Cancel();
    }
}
