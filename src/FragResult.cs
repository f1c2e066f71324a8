/*
 * Shows the result of a fragment decomposition. OnLoad sets localized labels and hides the card
 * slots. Init reads "info": "num" goes to a label, and "data" maps each card UID to a list of chip
 * entries. Those entries are kept per UID for the detail popup, and their counts are summed per
 * chip ID into one award item each. OnDetail passes the per-UID entries kept by the last Init, so
 * it shows nothing useful before Init.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FragResult : UIWindow
{

    public UISprite m_perfectNum;
	public FragResultCard[] m_FragResultCards;
	public UILabel m_pobjResourece;
	public UILabel m_pobjTitle;
	public UILabel m_pobjjyzcNum;
	public UILabel m_pobjsuipian;

	public GameObject m_prefabItem;//分解奖励展示预设
	public UIGrid m_gridItem;
	public UIDraggablePanel m_drgpanelItems;
    Dictionary<string, int> chip_num = new Dictionary<string, int>();
    Dictionary<string, LitJson.JsonData> ucid = new Dictionary<string, LitJson.JsonData>();
    LitJson.JsonData Info;

	protected override void OnLoad(UISystem.Navigation op)
	{
		m_pobjResourece.text = LanguageSystem.Instance.IDTable.GetUIString("UI_FragDecompose_ziyuan");
		m_pobjTitle.text = LanguageSystem.Instance.IDTable.GetUIString("UI_FragDecompose_jiyizhichen");
		m_pobjsuipian.text = LanguageSystem.Instance.IDTable.GetUIString("chip");

		for (int i = 0; i < m_FragResultCards.Length; i++)
		{
			m_FragResultCards[i].gameObject.SetActive(false);
		}

	}



	FragDecoAward NewItem()
	{

		Transform childTrans = Instantiate(m_prefabItem, m_gridItem.transform).transform;
		// The child count is read after instantiation, so it includes the new item; the fifth item
		// is named "005".
		childTrans.name = m_gridItem.transform.childCount.ToString("000");
		childTrans.localScale = Vector3.one;
		childTrans.localPosition = Vector3.zero;
		childTrans.localRotation = Quaternion.identity;
		return childTrans.GetComponent<FragDecoAward>();
	}

	public void Init(LitJson.JsonData resultData)
	{
		if (resultData == null)
		{
			return;
		}

		DebugLog.Log(resultData.ToJson());
		Info = resultData["info"];
		m_pobjjyzcNum.text = Info["num"].ToJson();
        var dataList = Info["data"];
        List<string> key = new List<string>();
        // Both maps are rebuilt on each call, so totals from an earlier result are not carried
        // over.
        ucid = new Dictionary<string, LitJson.JsonData>();
        chip_num = new Dictionary<string, int>();

        foreach (DictionaryEntry k in dataList as IDictionary)
        { 
            key.Add(k.Key.ToString());
            Debug.Log("卡牌UID" + k.Key.ToString());
            LitJson.JsonData data_XiangQing = Info["data"][k.Key.ToString()];
            ucid.Add(k.Key.ToString(), data_XiangQing);
            for (int j=0;j< data_XiangQing.Count;j++)
            {
                string chipid = data_XiangQing[j]["ChipId"].ToJson();
                int chipnum = int.Parse(data_XiangQing[j]["ChipNum"].ToJson());
              // Chip IDs that occur under several cards are merged. Example: counts 2 and 3 for
              // one chip ID give a single item with AwardNum "5".
              if (chip_num.ContainsKey(chipid))
                {
                    chip_num[chipid] = chip_num[chipid] + chipnum;
                }
                else
                {
                    chip_num.Add(chipid,chipnum);
                }
            }
        }

        foreach (KeyValuePair<string, int> pair in chip_num)
        {
            LitJson.JsonData data = new LitJson.JsonData();
            data["AwardNum"] = pair.Value.ToString();
            data["AwardType"] = "7";
            data["AwardValue"] = pair.Key.ToString();
            NewItem().Init(data);
        }
        // The grid is laid out and the scroll view reset only after every item exists.
        m_gridItem.Reposition();
        m_drgpanelItems.ResetPosition();
    }

    /// <summary>
    /// 弹板显示分解碎片数量详细数据；
    /// </summary>
   private void OnDetail()
	{
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/FragDetail", delegate(UIWindow layer)
        {
            layer.GetComponent<FragDetail>().Init(ucid);
        });
       
    }

	private void OnBackButton()
	{
        UISystem.Instance.Backward(gameObject);
	}
}
