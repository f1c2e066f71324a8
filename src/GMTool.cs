/*
 * An immediate-mode GUI tool panel that Toggle creates as a single object kept across scene loads
 * and later destroys. Its buttons post fixed FreshStep values to the server, wipe saved
 * preferences and the stored passport or the downloaded asset cache, and start a repeating
 * purchase test that writes each returned card to local log files. Text fields edit the test uid
 * and the pay server, uid and amount.
 */
using System;
using System.IO;
using UnityEngine;

public class GMTool : MonoBehaviour
{
    public static GMTool instance { get; protected set; }

    string testUid = "";

    /// <summary>
    /// Each call switches between creating the panel object and destroying it; instance is reset so
    /// the next call creates a fresh one.
    /// </summary>
    public static void Toggle()
    {
        if (instance == null)
        {
            instance = new GameObject().AddComponent<GMTool>();
            DontDestroyOnLoad(instance.gameObject);
        }
        else
        {
            Destroy(instance.gameObject);
            instance = null;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    int batchCount;
    void OnGUI()
    {
        GUILayout.BeginVertical();
        GUILayout.BeginHorizontal();
        // The repair buttons differ only in the FreshStep value sent to the same endpoint; a
        // message box appears only when the request succeeds.
        if (GUILayout.Button("修复战斗"))
        {
            var form = new WWWForm();
            form.AddField("FreshStep", "1_21");
            GameServer.Instance.Request("user.php?do=EditFresh", form, (ret) =>
            {
                if (ret.Success)
                    Message("修复战斗成功");
            });
        }
        if (GUILayout.Button("修复卡组"))
        {
            var form = new WWWForm();
            form.AddField("FreshStep", "2_17");
            GameServer.Instance.Request("user.php?do=EditFresh", form, (ret) =>
            {
                if (ret.Success)
                    Message("修复卡组成功");
            });
        }
        if (GUILayout.Button("修复符文"))
        {
            var form = new WWWForm();
            form.AddField("FreshStep", "4_13");
            GameServer.Instance.Request("user.php?do=EditFresh", form, (ret) =>
            {
                if (ret.Success)
                    Message("修复符文成功");
            });
        }
        if (GUILayout.Button("修复强化"))
        {
            var form = new WWWForm();
            form.AddField("FreshStep", "3_17");
            GameServer.Instance.Request("user.php?do=EditFresh", form, (ret) =>
            {
                if (ret.Success)
                    Message("修复强化成功");
            });
        }
        if (GUILayout.Button("修复迷宫"))
        {
            var form = new WWWForm();
            form.AddField("FreshStep", "7_7");
            GameServer.Instance.Request("user.php?do=EditFresh", form, (ret) =>
            {
                if (ret.Success)
                    Message("修复迷宫成功");
            });
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(5);
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("清除数据缓存"))
        {
            // Preferences are deleted and saved to disk before the passport is removed.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            UserPassportData.deletePassPort();
        }
        if (GUILayout.Button("清除资源缓存"))
        {
            Caching.ClearCache();
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(20);
        // The uid field appears only once user info has loaded.
        if (UserData.Instance.Info != null)
            GUILayout.TextField("角色Uid " + UserData.Instance.Info.UID);
        GUILayout.Space(20);
        if (GUILayout.Button("测试购买限时包"))
        {
            int uid;
            if (!int.TryParse(testUid, out uid))
                Debug.LogErrorFormat("测试UID: {0} 不是数字", testUid);
            else
            {
                // Resetting the batch counter makes card numbering for the first uid start at 1.
                batchCount = 0;
                TestBuy(uid);
            }
        }
        testUid = GUILayout.TextField(testUid);


        GUILayout.Space(20);
        if (GUILayout.Button("GM模拟充值"))
        {
            GMPay();
        }

        GUILayout.Label("服务器");
        payServer = GUILayout.TextField(payServer);
        GUILayout.BeginHorizontal();
        GUILayout.Label("用户id");
        payUid = GUILayout.TextField(payUid);
        GUILayout.Label("充值金额");
        // The amount round-trips through text every frame; if the text does not parse, TryParse
        // leaves payAmount at 0.
        int.TryParse(GUILayout.TextField(payAmount + ""), out payAmount);

        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
    }

    void Message(string text)
    {
        // Opens the shared message box prefab and fills in its text from the creation callback.
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AlphaBoxPrefab", layer =>
        {
            var alphaBox = layer.GetComponent<AlphaBox>();
            alphaBox.Init("", "dialog_sclose");
            alphaBox.setInfoText(text);
        });
    }
    /// <summary>
    /// Each call shows loading, requests one purchase batch of goods 7 for uid, and calls itself
    /// again from the response callback, so requests run one after another.
    /// </summary>
    void TestBuy(int uid)
    {
        UISystem.Instance.StartLoading(gameObject);
        WWWForm form = new WWWForm();
        form.AddField("GoodsId", 7);
        form.AddField("TenTimesBatch", 1);
        // After 30 batches on one uid the test moves to the next uid and restarts its count.
        if (batchCount >= 30)
        {
            uid++;
            batchCount = 0;
        }
        form.AddField("Uid", uid);
        GameServer.Instance.Request("http://p1.game-server.example/shop_test.php?do=Buy", form, (ret) =>
        {
            if (ret.Success)
            {
                batchCount++;
                // The response data is an underscore-separated list of card ids; index numbers
                // cards across batches, so the second batch's first card gives (2-1)*10+0+1 = 11.
                string[] cardIds = ((string)ret.Data).Split('_');
                for (int i = 0; i < cardIds.Length; i++)
                {
                    int index = (batchCount - 1) * 10 + i + 1;
                    string cardId = cardIds[i];
                    CardData card = CardDataBase.Instance.GetCardForID(cardId);
                    File.AppendAllText("TestBuy.log", uid + "\t" + index + "\t" + cardId + "\t" + card.Star + "\n");
                    // When either of these two ids appears, it is written to a second log, the
                    // rest of the batch is skipped and the test moves to the next uid.
                    if (cardId == "242" || cardId == "394")
                    {
                        File.AppendAllText("PurchaseDistribute.log", uid + "\t" + index + "\t" + cardId + "\n");
                        batchCount = 0;
                        uid++;
                        break;
                    }
                }
            }
            // The next request is sent whether or not this one succeeded.
            TestBuy(uid);
        });
    }
    #region GM模拟充值
    string payServer = "p1.game-server.example";
    string payUid = "";
    int payAmount = 0;
    void GMPay()
    {
    }
    #endregion
}
