/*
 * One card in the legion shop. Init shows its Glory cost and a small CardObject. Exchanging asks
 * for confirmation, posts a Buy request with the card id, and hands the returned BuyTime and Honor
 * to LegionShopInterface.BuyCardSucess.
 */
using UnityEngine;
using System;

public class ShopCard : MonoBehaviour {
	public UILabel m_objCardHonour;
	public Transform locatorCardObject = null; //卡牌实体挂接点

	string m_n32ID;
	GameObject m_objTabControl;
	GameObject m_objLegionShop;
	CardObject cardObject = null;		//小卡对象
	public void Init(string id, GameObject control, GameObject LegionShop)
	{	
		m_objTabControl = control;
		m_objLegionShop = LegionShop;
        // Removes the card object from an earlier Init, so a reused entry does not keep two.
        CardObject.Destroy(cardObject);
		CardData cardData = CardDataBase.Instance.GetCardForID(id);
		// Stored before the null check, so the exchange and detail clicks still send an id that
		// the card database does not know.
		m_n32ID = id;
		if(cardData == null)
			return ;
		m_objCardHonour.text = cardData.Glory.ToString();	// 显示卡牌荣誉

		//显示小牌
		cardObject = CardObject.Create(CardObject.Type.Small, locatorCardObject);
		cardObject.Init(cardData, 0);
        cardObject.independentPanel = false;
	}

	private void OnClickExChange()
	{
		//弹窗询问
        UISystem.Instance.CreateMessageBox("GUI/CommonWindows/GeneralBox/AgreeCancelRechargeBoxPrefab", delegate(UIMessageBox layer)
        {
            AgreeCancelRechargeBox box = layer.GetComponent<AgreeCancelRechargeBox>();
            box.Init("buyCardLegionShopTip");
            box.SetCallback(OnExchange);
        });
	}

	void OnExchange(int ret)
	{
		if(ret == 0)
		{
			return;
		}
		// Only a result of 1 from the box sends the request.
		if(ret == 1)
		{
			WWWForm param = new WWWForm();
			param.AddField("CardId", m_n32ID);
			GameServer.Instance.Request("legion.php?do=Buy", param, OnAckExchange);
			UISystem.Instance.StartLoading(m_objTabControl);
			return;
		}
	}
	void OnAckExchange(GameServer.Response res) {
		UISystem.Instance.OnLoadOK(m_objTabControl);
		if (res.NetError || !res.Success) {
			return;
		}
		m_objLegionShop.GetComponent<LegionShopInterface>().BuyCardSucess(int.Parse(res.Data["BuyTime"].ToString()),int.Parse(res.Data["Honor"].ToString()));
	}


    void OnClickCard()
    {
        CardRuneDetailsWindow.ShowBaseCard(m_n32ID, 0,"","",0,0);
    }
}
