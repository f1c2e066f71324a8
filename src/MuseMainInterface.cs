/*
 * Runs the muse screen. The player picks one of four NPCs, requests awards from it into up to ten
 * piece slots, then settles all pieces with a single request. InIt asks for the current state;
 * OnAckGetMuseInfo fills the pieces and raises the EnterMuse guide event; RefreshShow updates
 * coins and which NPCs are open, and highlights the highest open one. m_n32AwardItemCnt is the
 * shared cursor into m_objPieces: it is advanced by each muse answer and rebuilt from the server
 * list after settling. While the guide pauses m_objWrapper, OnClickMuse and OnClickHandle fill and
 * clear fixed local sample data instead of calling the server, and exchange and back do nothing.
 */
using System;
using UnityEngine;
using LitJson;

public class MuseMainInterface : MonoBehaviour
{
    /// <summary>
    /// The guide system pauses and resumes this wrapper. The screen reads IsPaused to switch its
    /// click handlers to the guided path. Control ignores its argument.
    /// </summary>
    public class MuseIUIWrapper : IUIWrapper
    {
        private bool m_bStop;

        public void Pause()
        {
            m_bStop = true;
        }

        public void Resume()
        {
            m_bStop = false;
        }

        public bool IsPaused()
        {
            return m_bStop;
        }

        public void Control(string param)
        {  
        }
    }

    public MuseIUIWrapper m_objWrapper = new MuseIUIWrapper();


    /// <summary>
    /// Paired per NPC slot: RefreshShow keeps one of each pair active, and an active m_objNpc1
    /// entry marks an NPC that ChangeSelect allows to be chosen.
    /// </summary>
    public UITexture[] m_objNpc = new UITexture[4];
    public UITexture[] m_objNpc1 = new UITexture[4];

	public GameObject m_objPiecesBackground;
    public UIGrid m_objPieceGrids;
    public GameObject m_objShowHandleRusultPrefab;
	
    public GameObject m_objPiecePrefab;
    /// <summary>
    /// Ten award slots. m_n32AwardItemCnt points at the next free slot, so every award write
    /// depends on that count staying below ten.
    /// </summary>
    public GameObject[] m_objPieces = new GameObject[10];

    /// <summary>
    /// -1 means no NPC is selected. The server receives this index plus one.
    /// </summary>
    private int m_n32SelectNpcIndex = -1;
    private GameObject m_objLastNPCHighlight;


    public GameObject m_objSwitch;
    private int m_n32AwardItemCnt;

	private JsonData m_JsFresh1;//新手投机展示
	private JsonData m_JsFresh2;
	
    public void InIt(UISystem.Navigation op)
	{			
        GameServer.Instance.Request("meditation.php?do=Info", null, OnAckGetMuseInfo);
        // The auto-repeat checkbox is shown only to card users; OnClickMuse also rechecks
        // isCardUser.
        if (UserData.Instance.Info.isCardUser)
            m_objSwitch.SetActive(true);
        else
            m_objSwitch.SetActive(false);

    }
	
    private void OnAckGetMuseInfo(GameServer.Response res)
    {
        UISystem.Instance.OnLoadOK(gameObject);
        if (res.NetError || !res.Success)
        {            
            UISystem.Instance.Backward(gameObject);
            return;
        }

        RefreshShow(res);
        // Each award from the server takes one slot in order, so the list must fit in the ten
        // slots.
        for (int i = 0; i < res.Data["AwardList"].Count; ++i)
        {
            m_objPieces[i].GetComponent<RunePiece>().Init(res.Data["AwardList"][i], this);
        }
        m_n32AwardItemCnt = res.Data["AwardList"].Count;
        m_objPieceGrids.Reposition();

        Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.EnterMuse, m_objWrapper);

    }

    private void RefreshShow(GameServer.Response res)
    {
        // Coins are parsed as a long and also pushed to an open RuneExchange window, so both show
        // the same balance.
        UserData.Instance.Info.Coins = long.Parse(res.Data["Coins"].ToString());
        RuneExchange runeExchange = UISystem.Instance.FindWindow<RuneExchange>();
        if (runeExchange != null)
            runeExchange.OnRefreshCoin(res.Data["Coins"].ToString());

        int n32ClearNpcIndex = -1;
        // Every NPC is first reset to its default texture before the server's list is applied.
        for (int i = 0; i < 4; ++i)
        {
            m_objNpc[i].gameObject.SetActive(true);
            m_objNpc1[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < res.Data["NpcList"].Count; ++i)
        {
            // NpcList holds 1-based ids. For example, [1, 3] activates m_objNpc1[0] and
            // m_objNpc1[2] and selects index 2, the highest one.
            int n32Index = int.Parse(res.Data["NpcList"][i].ToString()) - 1;
            m_objNpc[n32Index].gameObject.SetActive(false);
            m_objNpc1[n32Index].gameObject.SetActive(true);

            if (n32Index > n32ClearNpcIndex)
            {
                n32ClearNpcIndex = n32Index;
            }
        }

        if (n32ClearNpcIndex != -1)
        {
            m_n32SelectNpcIndex = n32ClearNpcIndex;

            if (m_objLastNPCHighlight)
            {
                m_objLastNPCHighlight.SetActive(false);
            }

            // The highlight is a child named "Highlight" under the NPC's parent. The previous
            // highlight is switched off first, so only one shows.
            m_objLastNPCHighlight = m_objNpc[n32ClearNpcIndex].transform.parent.Find("Highlight").gameObject;
            if (m_objLastNPCHighlight)
            {
                m_objLastNPCHighlight.SetActive(true);
            }
        }
    }

    private void OnClickMuse()
    {
        Singleton<GuideSystem>.Instance.OnEvent (GuideEvent.GetMuseResult, m_objWrapper);
		if (m_objWrapper.IsPaused())
		{
			// The first guided muse adds one sample piece. The second adds another and moves the
			// selection to NPC index 1. Later clicks while paused add nothing.
			if (m_JsFresh1 == null && m_JsFresh2 == null)
			{
				m_JsFresh1 = new JsonData();
				m_JsFresh1["Type"] = "3";
				m_JsFresh1["Value"] = "1";
				m_objPieces[m_n32AwardItemCnt].GetComponent<RunePiece>().Init(m_JsFresh1, this);
				m_n32AwardItemCnt++;
			}
			else if(m_JsFresh1 != null && m_JsFresh2 == null)
			{
				m_JsFresh2 = new JsonData();
				m_JsFresh2["Type"] = "2";
				m_JsFresh2["Value"] = "3";
				m_objPieces[m_n32AwardItemCnt].GetComponent<RunePiece>().Init(m_JsFresh2, this);
				m_n32AwardItemCnt++;
				m_n32SelectNpcIndex = 1;
				
				if (m_objLastNPCHighlight)
				{
					m_objLastNPCHighlight.SetActive(false);
				}
				
				m_objLastNPCHighlight = m_objNpc[m_n32SelectNpcIndex].transform.parent.Find("Highlight").gameObject;
				if (m_objLastNPCHighlight)
				{
					m_objLastNPCHighlight.SetActive(true);
				}
				
			}
			
            return;
		}
		
        UISystem.Instance.StartLoading(gameObject);
        // With the checkbox ticked for a card user, requests repeat until all slots are full. For
        // example, with 3 pieces held, museCount becomes 7. Otherwise only one request is made.
        if (m_objSwitch.GetComponent<UICheckbox>().isChecked && UserData.Instance.Info.isCardUser)
        {
            museCount = 10 - m_n32AwardItemCnt;
        }
        else
        {
            museCount = 1;
        }

        WWWForm form = new WWWForm();
        form.AddField("NpcId", (m_n32SelectNpcIndex + 1).ToString());
        GameServer.Instance.Request("meditation.php?do=Npc", form, OnAckMuse);
    }

    int museCount = 0;
    private void OnAckMuse(GameServer.Response res)
    {
        // The count is lowered before the check, so loading clears when the last expected answer
        // arrives.
        museCount--;
        if (museCount <= 0)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            museCount = 0;
        }

        if (res.NetError || !res.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            return;
        }
        RefreshShow(res);
        // Each successful answer fills the next slot and advances the cursor.
        m_objPieces[m_n32AwardItemCnt].GetComponent<RunePiece>().Init(res.Data["AwardItem"], this);
        m_n32AwardItemCnt++;

        // The next request is sent only from this callback, so repeated muses run one after
        // another and each uses the NPC selected at that moment.
        if (museCount > 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("NpcId", (m_n32SelectNpcIndex + 1).ToString());
            GameServer.Instance.Request("meditation.php?do=Npc", form, OnAckMuse);
        }
    }

    private void OnClickHandle()
    {        
		Singleton<GuideSystem>.Instance.OnEvent(GuideEvent.ClickButtonMuseHandle, m_objWrapper);
		if (m_objWrapper.IsPaused())
		{
			// A sample result with coins raised by 1200 is passed to the result box as if it came
			// from the server. The selection is then reset to the first NPC and every piece is
			// cleared.
			string strJson = "{\"Coins\":" + (UserData.Instance.Info.Coins + 1200).ToString() + ",\"Sells\":[{\"Type\":3,\"Value\":1,\"Num\":1}],\"Rewards\":[{\"Type\":2,\"Value\":3,\"Num\":1}]}";
			JsonData js = JsonMapper.ToObject(strJson);
			UISystem.Instance.CreateMessageBox("GUI/StrengthenRoom/Rune/ShowHandleResultBoxPrefab", delegate (UIMessageBox box) {
				box.GetComponent<ShowHandleRusult>().Init(js, this);
			});
			m_n32SelectNpcIndex = 0;
			m_n32AwardItemCnt = 0;
			
            if (m_objLastNPCHighlight)
            {
                m_objLastNPCHighlight.SetActive(false);
            }
			m_objLastNPCHighlight = m_objNpc[m_n32SelectNpcIndex].transform.parent.Find("Highlight").gameObject;
            if (m_objLastNPCHighlight)
            {
                m_objLastNPCHighlight.SetActive(true);
            }
			
			for (int i = 0; i < m_objPieces.Length; ++i)
			{
				m_objPieces[i].GetComponent<RunePiece>().Clear();
			}
			
            return;
		}
		
        // With no pieces there is nothing to settle, so no request is sent.
        if (m_n32AwardItemCnt == 0)
        {
            return ;
        }

        GameServer.Instance.Request("meditation.php?do=Deal", null, OnAckHandle);
        UISystem.Instance.StartLoading(gameObject);
    }

    private void OnAckHandle(GameServer.Response res)
    {
        if (res.NetError || !res.Success)
        {
            UISystem.Instance.OnLoadOK(gameObject);
            return;
        }

        UISystem.Instance.CreateMessageBox("GUI/StrengthenRoom/Rune/ShowHandleResultBoxPrefab", delegate (UIMessageBox box) {
            box.GetComponent<ShowHandleRusult>().Init(res.Data, this);
        });

        // The pieces are cleared here, and reloading the info then rebuilds m_n32AwardItemCnt from
        // the server's AwardList.
        for (int i = 0; i < m_objPieces.Length; ++i)
        {
            m_objPieces[i].GetComponent<RunePiece>().Clear();
        }


        GameServer.Instance.Request("meditation.php?do=Info", null, OnAckGetMuseInfo);
    }

    private void OnClickNpc1()
    {
        ChangeSelect(0);
    }

    private void OnClickNpc2()
    {
        ChangeSelect(1);
    }

    private void OnClickNpc3()
    {
        ChangeSelect(2);
    }

    private void OnClickNpc4()
    {
        ChangeSelect(3);
    }

    private void ChangeSelect(int i)
    {
        // Only an open NPC (its m_objNpc1 entry is active) that is not already selected can become
        // the selection.
        if (m_objNpc1[i].gameObject.activeSelf && i != m_n32SelectNpcIndex)
        {
            m_n32SelectNpcIndex = i;

            if (m_objLastNPCHighlight)
            {
                m_objLastNPCHighlight.SetActive(false);
            }

            m_objLastNPCHighlight = m_objNpc[m_n32SelectNpcIndex].transform.parent.Find("Highlight").gameObject;
            if (m_objLastNPCHighlight)
            {
                m_objLastNPCHighlight.SetActive(true);
            }
        }
    }
	
	
    public void OnClickExchange()
    {
        // Opening the exchange window is blocked while the guide has paused the screen.
        if (m_objWrapper.IsPaused())
        {
            return ;
        }
        UISystem.Instance.CreateWindow("GUI/StrengthenRoom/Rune/RuneExchangeWindowPrefab");
    }

    private void OnClickBack()
    {
        if (m_objWrapper.IsPaused())
        {
            return ;
        }
        UISystem.Instance.Backward(gameObject);
    }
}
