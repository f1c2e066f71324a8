/*
 * Builds one entry of the adventure list from a JSON record: a title, a line showing exploring or
 * the time used, and a grid of image icons in rows of horizontalCount. Init fills the labels. When
 * an Info object is present, InitChild creates the rows, grows the background by one cell height
 * per row and defers grid repositioning to the next tick. ItemSize exposes the resulting
 * background scale for whatever stacks these items. Icon textures come from the UserData cache, or
 * are downloaded and then cached.
 */
using System;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

public class EvilWaveAdeventureItem : MonoBehaviour
{
    [SerializeField] private UISprite bgSprite;
    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel useTimeLabel;
    [SerializeField] private UIGrid verticalGrid;
    [SerializeField] private Color exploringColor;
    [SerializeField] private Color exploredColor;
    [SerializeField] private GameObject horizontalGridPrefab;
    [SerializeField] private GameObject iconItemPrefab;
    [SerializeField] private int horizontalCount = 6;

    public Vector3 ItemSize { get; private set; }
    public bool Explored { get; private set; }
    public int ExploredCount { get; private set; }

    public void Init(LitJson.JsonData jsonData)
    {
        titleLabel.text = jsonData["MapName"].ToString();

        // Status "1" means still exploring. Any other value counts as explored and shows the Days
        // value.
        Explored = jsonData["Status"].ToString() == "1" ? false : true;
        ExploredCount = int.Parse(jsonData["count"].ToString());
        if (!Explored)
        {
            useTimeLabel.text = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_Adventure_Exploreing");
            useTimeLabel.color = exploringColor;
        }
        else
        {
            useTimeLabel.color = exploredColor;
            useTimeLabel.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("EvilWave_Adventure_UseTime")
                                                  , jsonData["Days"].ToString());
        }

        // Starts as the background's own scale. InitChild enlarges it when there are icons.
        ItemSize = bgSprite.transform.localScale;

        // Icons are built only when Info exists and is a JSON object.
        if (jsonData.Contains("Info") && jsonData["Info"].IsObject)
        {
            InitChild(jsonData["Info"]);
        }
    }

    private void InitChild(JsonData data)
    {
        // Rows needed, rounded up: 13 icons with 6 per row gives 3 rows of 6, 6 and 1.
        int horizontailGridCount = (int)Mathf.Ceil(data.Count / (float)horizontalCount);

        GameObject hGridObj;
        GameObject iconObj;
        int dataIndex = 0;
        for (int v = 0; v < horizontailGridCount; ++v)
        {
            hGridObj = GameObject.Instantiate(horizontalGridPrefab, verticalGrid.transform);
            hGridObj.SetActive(true);
            // dataIndex carries across rows, so the last row stops when the data runs out.
            for (int h = 0; dataIndex < data.Count && h < horizontalCount; ++h, ++dataIndex)
            {
                iconObj = GameObject.Instantiate(iconItemPrefab, hGridObj.transform);
                iconObj.SetActive(true);
                InitIcon(data[dataIndex].ToString(), iconObj);
            }

            // Copied to a local on each iteration so each deferred callback repositions its own
            // row rather than the last one.
            GameObject rowGridObj = hGridObj;
            GameClient.Instance.NextTick(() =>
            {
                rowGridObj.GetComponent<UIGrid>().Reposition();
            });
        }

        var s = bgSprite.transform.localScale;
        // The background grows by one cellHeight per row, and ItemSize follows it.
        s.y += horizontailGridCount * verticalGrid.cellHeight;
        bgSprite.transform.localScale = s;

        ItemSize = s;
        GameClient.Instance.NextTick(() =>
        {
            verticalGrid.Reposition();
        });
    }

    private void InitIcon(string ImageId, GameObject obj)
    {
        string Name = ImageId;
        string imgid = "EvilWave_Adventure_" + Name;

        if (UserData.Instance.m_objTextureData.ContainsKey(imgid))
        {
            obj.transform.Find("tex").GetComponent<UITexture>().mainTexture = UserData.Instance.m_objTextureData[imgid];
        }
        else
        {
            // The frame sprite is picked by id range: above 30000, strictly between 20000 and
            // 30000, or otherwise, which includes exactly 20000 and 30000. int.Parse requires the
            // image id to be numeric.
            if (int.Parse(Name) > 30000)
            {
                obj.transform.Find("frame").GetComponent<UISprite>().spriteName = "tong_diban";
            }
            else if (int.Parse(Name) < 30000 && int.Parse(Name) > 20000)
            {
                obj.transform.Find("frame").GetComponent<UISprite>().spriteName = "yin_diban";
            }
            else
            {
                obj.transform.Find("frame").GetComponent<UISprite>().spriteName = "jin_diban";
            }

            string path = "http://cdn.gameassets.example/mkhx/fullimg/EvilWave/Experience/" + Name + ".png";
            WebRequest.GetUrl(path, (UnityWebRequest res) =>
            {
                // On a download error the icon keeps only its frame and nothing is cached.
                if (!string.IsNullOrEmpty(res.error))
                {
                    return;
                }

                Texture2D tex = (res.downloadHandler as DownloadHandlerTexture).texture;

                obj.transform.Find("tex").GetComponent<UITexture>().mainTexture = tex;
                UserData.Instance.AddTexture(imgid, tex);
            });
        }
    }
}
