/*
 * Sets up one choice button for a map event from a '_'-separated choice string. Part 0 names the
 * background image, part 1 is the title, and part 4 up to '&' is the next step. The image comes
 * from the shared texture cache or is downloaded, and the parent's PendingCount stays raised until
 * that download answers.
 */
using System;
using UnityEngine;

/// <summary>
/// 事件选择按钮
/// </summary>
public class EvilWaveEventSelectButton : MonoBehaviour
{
    /// <summary>
    /// 资源
    /// </summary>
    public UITexture bgTexture;

    /// <summary>
    /// 事件标题
    /// </summary>
    public UILabel title;

    public GameObject conGameObject;

    public UILabel consCount;

    private int index = 0;

    public int Index
    {
        get
        {
            return index;
        }
    }

    /// <summary>
    /// 后续的步骤
    /// </summary>
    public string NextStep
    {
        get; private set;
    }
    /// <summary>
    /// 初始化事件按钮
    /// </summary>
    /// <param name="prent"></param>
    /// <param name="index"></param>
    /// <param name="chooseStr"></param>
    /// <param name="cons"></param>
    public void Init(EvilWaveSelectEvent prent, int index, string chooseStr, int cons = 0)
    {
        this.index = index;
        string imgid = "SelectEventButton_" + chooseStr.Split('_')[0];
        // For example, "a_T_x_y_meditate&z" gives NextStep "meditate"; fewer than five parts
        // throws.
        NextStep = chooseStr.Split('_')[4].Split('&')[0];
        title.text = chooseStr.Split('_')[1];
        if (NextStep == "NextMap")
        {
            Singleton<EvilWaveDataCenter>.Instance.CurrentMapData.isRefresh = true;
            Debug.LogWarning("isRefresh");
        }
        if (UserData.Instance.m_objTextureData.ContainsKey(imgid))
        {
            bgTexture.mainTexture = UserData.Instance.m_objTextureData[imgid];
        }
        else
        {
            // Decremented before the error check, so a failed download also releases the count.
            prent.PendingCount++;
            WebRequest.GetUrl($"http://cdn.example/mkhx/fullimg/EvilWave/Choose/{imgid}.png", res => {
                prent.PendingCount--;
                if (!string.IsNullOrEmpty(res.error)) return;
                var tex = (res.downloadHandler as UnityEngine.Networking.DownloadHandlerTexture).texture;
                bgTexture.mainTexture = tex;
                UserData.Instance.AddTexture(imgid, tex);
            });
        }

        // The cost row shows only when the next step contains "meditate" or "revert".
        var cnsData = NextStep.Contains("meditate") || NextStep.Contains("revert");
        conGameObject.SetActive(cnsData);
        consCount.text = cons.ToString();
    }
}
