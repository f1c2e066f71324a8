/*
 * Shows one user card and, when it is clicked, reports a guide event and opens the card growth
 * window for that card.
 */
using UnityEngine;

public class SelectCardAwake : MonoBehaviour {
	public CardObject m_cardObj;
	UserCardInfo m_userCardInfo;

	public void Init(UserCardInfo info)
	{
		m_userCardInfo = info;
		// Creates a middle-size card object only when none is assigned.
		if(m_cardObj == null)
			m_cardObj = CardObject.Create(CardObject.Type.Middle, transform );
		m_cardObj.Init(info,0);
	}

	public void OnClickCard()
	{
        Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterSelectInterface);
		UISystem.Instance.CreateWindow( "GUI/CardAwake/UICardGrowthWindow" ,layer =>{
			layer.GetComponent<CardGrowthWindow>().InitWindow(m_userCardInfo);
		});
	}
}
