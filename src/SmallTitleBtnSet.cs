/*
 * Sets up one tab button in an award list from an activity's JSON entry, covering the red-dot
 * note, the recommend mark, the selected sprite and the caption. Init derives a card id and an
 * activity id according to the type field, which must be set before Init runs, and stores the
 * entry. A click then hands the activity id, card id, entry and type to AwardContent.ChangeSelect.
 */
using UnityEngine;
using System.Collections;
using System;
using LitJson;
using System.Collections.Generic;

public class SmallTitleBtnSet : MonoBehaviour {
    public GameObject CommandTex;
    public UISprite RewardBtn;
    public UILabel CardName;
    public GameObject Note;

    [HideInInspector]
    public string m_cardId;
    LitJson.JsonData m_jsondata;
    [HideInInspector]
    public string activityID;
    public AwardContent m_awardContent;
    public AwardContent.ActivityType type;

    public void Init(LitJson.JsonData res,bool isSelect,bool isCommand,bool CanReward) {
        m_cardId = "";
        if (CanReward) {
            Note.SetActive(true);
        }else if(!CanReward)
        {
            Note.SetActive(false);
        }
        CommandTex.SetActive(isCommand);
        // Clicks are routed to this object, but only the collection and three exchange types set
        // the handler name; the other types keep whatever the prefab already has.
        gameObject.GetComponent<UIButtonMessage>().target = this.gameObject;
        switch (type)
        {
            case AwardContent.ActivityType.CardCollection:
                gameObject.GetComponent<UIButtonMessage>().functionName = "OnBtnClick";
                m_cardId = res["CollectCardId"].ToString();
                break;
            case AwardContent.ActivityType.SkillExchange:
                gameObject.GetComponent<UIButtonMessage>().functionName = "OnBtnClick";
                // Only the first key of Exchange is read, and the part before its first underscore
                // becomes the card id, so "1203_2" gives "1203".
                foreach (DictionaryEntry v in (IDictionary)res["Exchange"])
                {
                    string[] tmparr = (v.Key as string).Split('_');
                    m_cardId = tmparr[0];
                    break;
                }
                break;
            case AwardContent.ActivityType.CardExchange:
                gameObject.GetComponent<UIButtonMessage>().functionName = "OnBtnClick";
                break;
            case AwardContent.ActivityType.ContractExchange:                //契约兑换
                gameObject.GetComponent<UIButtonMessage>().functionName = "OnBtnClick";
                break;
            case AwardContent.ActivityType.None:
                break;
            case AwardContent.ActivityType.Thief:
                break;
            case AwardContent.ActivityType.LevelReward:
                break;
            case AwardContent.ActivityType.SinglPen:
                break;
            default:
                break;
        }
        if (isSelect)
        {
            RewardBtn.spriteName = "xiaoyeqian_xuanzhong";
        }
        else
        {
            RewardBtn.spriteName = "xiaoyeqian_weixuanzhong";
        }
        // The two exchange types take the caption and activity id straight from the entry and skip
        // the card lookup.
        if (type == AwardContent.ActivityType.CardExchange)
        {
            CardName.text = res["Title"].ToString();
            activityID = res["ActivityId"].ToString();
            m_jsondata = res;
            return;
        }
        if (type == AwardContent.ActivityType.ContractExchange)
        {
            CardName.text = res["Title"].ToString();
            activityID = res["ActivityId"].ToString();
            m_jsondata = res;
            return;
        }
        // The remaining types need a known card; if it is not found, the caption and stored entry
        // keep their old values, and activityID is never set on this path.
        CardData tmpcard = Singleton<CardDataBase>.Instance.GetCardForID(m_cardId);
        if (tmpcard == null)
        {
            return;
        }
        CardName.text = tmpcard.CardName;
        if (type == AwardContent.ActivityType.SkillExchange)
        {
            // Skill exchange replaces the card name with the entry's title.
            CardName.text = res["Title"].ToString();
        }
        m_jsondata = res;
    }

    public void OnBtnClick()
    {
        m_awardContent.ChangeSelect(activityID,m_cardId,m_jsondata,type);
    }
}
