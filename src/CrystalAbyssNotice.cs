/*
 * Shows the abyss announcement: rank-section text, the top card reward, a list of stage rewards
 * and a banner image downloaded from a URL. Closing with the checkbox ticked stores a player-prefs
 * value built from the user id and the date seven days ahead. Clicking the window closes it and
 * opens the abyss main window.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System;
using LitJson;

public class CrystalAbyssNotice : UIWindow
{
    //卡牌物体的预制体
    public CardObject cardBigObject;

    //====顶部最高奖励==
    //最高奖励，
    public CommonReward ultimate_award;
    //卡牌名
    public UILabel ultimate_name;

    //====右侧关卡奖励
    //勾选框-下次不提示，默认为没有勾选
    public UICheckbox m_check_box;
    public GameObject item_prefab;
    public UIGridCenterSort item_grid;

    //==通告标题
    public UITexture m_title;

    public UILabel m_description;

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.transparent = true;
    }

    /// <summary>
    /// The main award is always presented as reward type "4", the same type that CreateAwardItem
    /// resolves as a card id.
    /// </summary>
    public void OnTip(UserAbyssData.GetBannerResp data)
    {
        var item = data;
        m_description.text = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("CrystalAbyss_NoticeNotTip2"), item.rank_section);
        //深渊卡的信息
        var card = Singleton<CardDataBase>.Instance.GetCardForID(item.main_award.ToString());
        JsonData temp = new JsonData();
        temp.SetJsonType(JsonType.Object);
        temp["AwardType"] = "4";
        temp["AwardValue"] = item.main_award.ToString();
        ultimate_award.SetData(temp, true);
        ultimate_name.text = card.CardName;
        cardBigObject.Init(card, 0);

        CreatAward(item.awards);

        // The banner loads asynchronously. The title texture only becomes visible after a
        // successful download, and a failed download leaves it hidden.
        WebRequest.GetUrl(item.banner_address, res =>
       {
           if (res.result == UnityEngine.Networking.UnityWebRequest.Result.Success)
           {
               Texture2D tex = ((UnityEngine.Networking.DownloadHandlerTexture)res.downloadHandler).texture;
               m_title.mainTexture = tex;
               m_title.gameObject.SetActive(true);
           }
       });
    }

    public void CreatAward(List<UserAbyssData.AbyssCommonAwardData> data)
    {
        // The reward list goes through a JSON round trip so that each element can be read by
        // AwardType and AwardValue keys.
        JsonData temp = JsonMapper.ToObject(JsonMapper.ToJson(data));
        for (int i = 0; i < temp.Count; i++)
        {
            CreateAwardItem(temp[i]);
        }
    }

    public void CreateAwardItem(JsonData data)
    {
        if (data == null)
        {
            return;
        }
        GameObject item = GameObject.Instantiate(item_prefab);
        item.SetActive(true);
        item.transform.parent = item_grid.transform;
        item.transform.localScale = Vector3.one;
        item.transform.localPosition = new Vector3(0, 0, 0);
        item.GetComponentInChildren<CommonReward>().SetData(data, true);
        //除了奖励卡，道具也要显示姓名
        if (data["AwardType"].ToString() == "4")
        {
            var card = Singleton<CardDataBase>.Instance.GetCardForID(data["AwardValue"].ToString());
            item.transform.Find("card_name").gameObject.GetComponent<UILabel>().text = card.CardName;
        }
        else if (data["AwardType"].ToString() == "10")
        {
            var prop = Singleton<PropDataBase>.Instance.GetPropDataForID(data["AwardValue"].ToString());
            item.transform.Find("card_name").gameObject.GetComponent<UILabel>().text = prop.Name;
        }
        // The grid is laid out again after each item is added.
        item_grid.Reposition();
    }

    public void OnClickClose()
    {

        if (m_check_box.isChecked)
        {
            DateTime n = DateTime.Now.AddDays(7);
            // The year, month and day are appended without zero padding after the user id.
            string allday = UserData.Instance.Info.UID + n.Year.ToString() + n.Month.ToString() + n.Day.ToString();
            PlayerPrefs.SetString("AbyssNotice", allday);
        }
        UISystem.Instance.Backward(gameObject);
    }

    public void OnClickSelf()
    {
        OnClickClose();
        UISystem.Instance.CreateWindow("GUI/CrystalAbyss/CrystalAbyssMain");
    }
}
