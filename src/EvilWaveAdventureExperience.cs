/*
 * Shows the player's explored adventures. On entry it fills the player's name, level and avatar
 * from local user data and asks the server for adventures grouped by map. The reply builds one
 * item per map entry from a prefab under the grid, adds up each item's explored count into a
 * label, and on the next tick stacks the items vertically. Loading starts on entry and ends when
 * the reply arrives, whether or not it succeeded.
 */
using System;
using UnityEngine;
using LitJson;
using PathologicalGames;
using Newtonsoft.Json;

public class EvilWaveAdventureExperience : UIMessageBox
{
    ///<summary>
    ///奇遇奖励纵向间距
    ///</summary>
    [SerializeField]
    float ItemVerticalPadding = 12f;
    [SerializeField]
    private UITexture userHeadTexture;
    [SerializeField]
    private GameObject childItemPrefab;
    [SerializeField]
    private UILabel userNameLabel;
    [SerializeField]
    private UILabel userlevelLabel;
    [SerializeField]
    private Transform chilParentGrid;
    [SerializeField]
    private UILabel exploredCountLabel;
    


    protected override void OnEnter()
    {
        UISystem.Instance.StartLoading(gameObject);
        // The user info is filled right after the request is sent, without waiting for the reply.
        GameServer.Instance.Request("evilWave.php?do=GetUserAdventureByMap", null, OnAdventtureExperience);
        SetUserInfo();
    }

    private void OnAdventtureExperience(GameServer.Response ret)//处理返回的数据
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (!ret.Success)
            return;
        //动态实例化奇遇小窗口
        EvilWaveAdeventureItem item;
        int exploredCount = 0;
        // Each item is initialized with its entry before its ExploredCount is added to the total.
        for (int i = 0; i < ret.Data["UserAdventureByMap"].Count; i++)
        {
            GameObject go = UnityEngine.Object.Instantiate(childItemPrefab, chilParentGrid.transform);
            go.SetActive(true);
            item = go.GetComponent<EvilWaveAdeventureItem>();
            item.Init(ret.Data["UserAdventureByMap"][i]);
            exploredCount += item.ExploredCount;
        }
        //调节子列表的位置
        GameClient.Instance.NextTick(() =>
        {
            AdjustLayout(chilParentGrid.transform);
        });
        //展示已经去过的奇遇数量
        exploredCountLabel.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("EvilWave_Adventure_Explored_Count"), new string[] { exploredCount.ToString() });
        
    }
    /// <summary>
    /// 动态排列子列表的位置
    /// </summary>
    private void AdjustLayout(Transform parent)
    {
        // Stacks every child of the parent downward from y = 0, each one placed its height plus
        // ItemVerticalPadding below the one before. With heights 100 and 80 and padding 12, the
        // children sit at 0, -112 and -204. Every child must carry an EvilWaveAdeventureItem.
        float py = 0f;
        Transform child;
        for (int i = 0; i < parent.childCount; i++)
        {
            child = parent.GetChild(i).transform;
            child.localPosition = new Vector3(0, py, child.localPosition.z);
            py -= child.GetComponent<EvilWaveAdeventureItem>().ItemSize.y +
                ItemVerticalPadding;
        }
    }
    /// <summary>
    /// 获取用户信息
    /// </summary>
    private void SetUserInfo()
    {
        UserInfo info = UserData.Instance.Info;
        this.userNameLabel.text = info.NickName;
        this.userlevelLabel.text = "LV." + info.Level.ToString();
        ResourceSystem.LoadAsync(
            Common.GetCardHeadPath(info.Avatar, info.isMale ? "0" : "1"),
            (obj) =>
            {
                this.userHeadTexture.mainTexture = obj as Texture2D;
            });
    }
    
    private void CloseSelf()
    {
        Confirm();
    }


}
