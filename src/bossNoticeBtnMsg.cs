/*
 * Sends OnClickBossWar with argument 0 up the parent hierarchy when clicked.
 */
using UnityEngine;

public class bossNoticeBtnMsg : MonoBehaviour
{
    private void OnClick()
    {
        base.SendMessageUpwards("OnClickBossWar", 0);
    }
}
