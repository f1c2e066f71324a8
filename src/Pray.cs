/*
 * Drives the draw ("pray") window. Opening or refreshing requests GetInoriInfo, and OnPrayInfo
 * stores the reply in the PrayData singleton. It then parses the coupon and currency balances and
 * picks the cost icons and price texts, marking in red what can't be afforded. After that it shows
 * one tab per pool and re-selects the remembered PrayType tab. Selecting a tab (PrayInfoData)
 * copies that pool's type, dates, PT count and preview cards into fields. The banner, detail,
 * exchange and draw-button handlers read those fields, so a tab must have been selected before
 * they run. The draw buttons open a confirm box whose confirm result calls PrayDrawCard.Init.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using DG.Tweening;
using UnityEngine.Networking;
using System.Collections;

public class Pray : UIWindow {

    #region public Data
    /// <summary>
    /// One tab object per pool. OnRefresh hides them all and OnPrayInfo re-shows one for each entry
    /// in InoriData, so this array needs at least as many entries as pools the server returns.
    /// </summary>
    public GameObject[]     m_pobjTabObj;
    public UITexture        m_texPrayBanner;
    public UITexture[]      m_texTabImg;
    /// <summary>
    /// Four highlight sprites; every OnClickTab method touches indices 0 to 3, so exactly four or
    /// more are required.
    /// </summary>
    public UISprite[]       m_sprTabSelect;
    /// <summary>
    /// Index 0 is the single-draw cost icon and index 1 the ten-draw cost icon, matching
    /// m_texPrayPrice.
    /// </summary>
    public UITexture[]      m_sprConsumeProp;
    public UILabel          m_labPoint;
    public UILabel          m_labNewCurrency;
    public UILabel          m_labFreeCoupon;
    public UILabel          m_labLuckyValue;
    public UILabel          m_labPTNum;
    public UILabel          m_labOverTime;
    /// <summary>
    /// Two card preview buttons; PrayInfoData moves and shows one or both depending on how many
    /// cards the pool lists.
    /// </summary>
    public GameObject[]     m_pobjViewCardDetails;
    public GameObject       m_pobjPT;
    public UILabel[]        m_texPrayPrice;
    public UITexture        m_texTicket;
    /// <summary>
    /// The "Inori" array from the last reply. Tab number n always reads entry n-1.
    /// </summary>
    public JsonData         InoriData;
    #endregion

    #region private Data
    private string          prayOnce;
    /// <summary>
    /// Always ten times prayOnce, kept as text for display. Example: Cost "150" gives "1500".
    /// </summary>
    private string          prayTen;
    /// <summary>
    /// Holds the parsed "Points" value.
    /// </summary>
    private int             ticket;
    private int             freeCoupon;
    private int             newCurrency;
    /// <summary>
    /// Replaced only when a reply contains "PT"; otherwise it keeps the value from an earlier
    /// reply, or null if none has had one.
    /// </summary>
    private JsonData        PTdata;
    /// <summary>
    /// Set only by PTList; OnClickPtExchange parses it as an integer.
    /// </summary>
    private string          ptNum;
    private string          skillId;
    private string          contractskillId;
    private string          contractCondition;
    /// <summary>
    /// "Type" of the selected pool. It is passed to PrayDrawCard, PrayDetails and PtExchangeBox,
    /// and used as the key into the PT data.
    /// </summary>
    private string          drawType;
    private string          startDate;
    private JsonData        CardIdData;
    /// <summary>
    /// One slot per preview button: 0 for the first card entry, 1 for the second.
    /// </summary>
    private string[]        cardId = new string[2];
    private string          url;
    private string          taburl;
    /// <summary>
    /// File name of the most recently requested banner; OnBanner applies a downloaded texture only
    /// if its name still matches.
    /// </summary>
    private string          _currentName;
    #endregion

    #region UI Modle
    /// <summary>
    /// PrayType is reset to 1 before the request, so a fresh open always lands on the first tab.
    /// startLoading is paired with the OnLoadOK call at the top of OnPrayInfo.
    /// </summary>
    protected override void OnLoad(UISystem.Navigation op){
        op.startLoading = true;
        Singleton<PrayData>.Instance.PrayType = 1;
        Singleton<PrayData>.Instance.UserDefaultDecompose();
        //预加載券图片
        Common.LoadPropImg("9002", m_texTicket);

        GameServer.Instance.Request("Inori.php?do=GetInoriInfo", null, OnPrayInfo);
    }
    /// <summary>
    /// All tabs are hidden first, so tabs for pools missing from the new reply stay hidden.
    /// PrayType is not reset here, so the previously selected tab is re-selected.
    /// </summary>
    protected override void OnRefresh(UISystem.Navigation op)
    {
        AudioSystem.DisableBGM = false;
        for(int i=0;i<m_pobjTabObj.Length;i++){
            m_pobjTabObj[i].gameObject.SetActive(false);
        }
        GameServer.Instance.Request("Inori.php?do=GetInoriInfo", null, OnPrayInfo);
    }

    /// 請求初始化數據
    private void OnPrayInfo(GameServer.Response res)
    {
        // OnLoadOK runs before the success check, so loading ends even when the request fails; on
        // failure the window then closes itself.
        UISystem.Instance.OnLoadOK(gameObject);
        if(!res.Success){
            UISystem.Instance.Backward (gameObject);
            return;
        }
        Singleton<PrayData>.Instance.PrayAllData = res.Data;
        // int.Parse throws if the server sends a non-integer, which stops the rest of the setup.
        freeCoupon = int.Parse(res.Data["Ticket"].ToString());
        ticket =int.Parse(res.Data["Points"].ToString());
        newCurrency = int.Parse(res.Data["InoriStone"].ToString()); 
        m_labPoint.text = res.Data["Points"].ToString();
        m_labNewCurrency.text = res.Data["InoriStone"].ToString();
        m_labFreeCoupon.text = res.Data["Ticket"].ToString();
        prayOnce = res.Data["Cost"].ToString();
        prayTen = (int.Parse(prayOnce)*10).ToString();
        if(res.Data.Contains("PT")){
            PTdata = res.Data["PT"];
        }
        // Coupons take priority when there are enough. Ten or more coupons cover both buttons with
        // the coupon icon and prices 1 and 10. Example: 3 coupons, 1000 currency, Cost 150 gives a
        // single price of "1" in coupons and a ten price of "[FF0000]1500", because 1000 < 1500.
        if(freeCoupon >= 10)
        {
            Common.LoadPropImg("9002", m_sprConsumeProp[0]);
            Common.LoadPropImg("9002", m_sprConsumeProp[1]);
            m_texPrayPrice[0].text = "1";
            m_texPrayPrice[1].text = "10";
        }
        else if(freeCoupon >= 1 && freeCoupon < 10)
        {
            Common.LoadPropImg("9002", m_sprConsumeProp[0]);
            Common.LoadPropImg("00", m_sprConsumeProp[1]);
            m_texPrayPrice[0].text = "1";
            if(newCurrency >= int.Parse(prayTen)){
                m_texPrayPrice[1].text = prayTen;
            }
            else{
                m_texPrayPrice[1].text = "[FF0000]" + prayTen;
            }
        }else
        {
            Common.LoadPropImg("00", m_sprConsumeProp[0]);
            Common.LoadPropImg("00", m_sprConsumeProp[1]);
            if(newCurrency >= int.Parse(prayTen))
            {
                m_texPrayPrice[1].text = prayTen;
                m_texPrayPrice[0].text = prayOnce;
            }else if(newCurrency >= int.Parse(prayOnce))
            {
                m_texPrayPrice[0].text = prayOnce;
                m_texPrayPrice[1].text = "[FF0000]" + prayTen;
            }else 
            {
                m_texPrayPrice[1].text = "[FF0000]" + prayTen;
                m_texPrayPrice[0].text = "[FF0000]" + prayOnce;
            }
        }
        // A reply without "LucyNum" shows 0.
        m_labLuckyValue.text = res.Data.Contains("LucyNum") ? res.Data["LucyNum"].ToString():"0";
        InoriData = res.Data["Inori"];
        // Tab i is shown for pool i. PoolPriority is overwritten on every pass, so after the loop
        // it holds the last pool's value.
        for(int i=0;i<InoriData.Count;i++){
            m_pobjTabObj[i].gameObject.SetActive(true);
            int type =  int.Parse(InoriData[i]["Type"].ToString());
            Singleton<PrayData>.Instance.PoolPriority = int.Parse(InoriData[i]["PoolPriority"].ToString());
            taburl = InoriData[i]["IconUrl"].ToString();
            m_pobjTabObj[i].GetComponent<PrayTabImg>().Init(taburl);
        }
        // Re-opens the tab stored in PrayType; a value outside 1 to 4 selects no tab and leaves
        // the pool fields unset.
        switch(Singleton<PrayData>.Instance.PrayType){
            case 1:
            OnClickTab1();
            break;
            case 2:
            OnClickTab2();
            break;
            case 3:
            OnClickTab3();
            break;
            case 4:
            OnClickTab4();
            break;
        }
        // Checked after the tab is set up, so the result window opens over a fully filled draw
        // window.
        if(res.Data["AwardInfoType"].ToString() == "2"){
            UISystem.Instance.CreateWindow ("GUI/Pray/PrayResult");
        }
    }
    /// <summary>
    /// Copies every entry of the PT object into a list, then writes the value whose key equals the
    /// pool type into the PT label and ptNum. If no key matches, both keep their previous values.
    /// The cast needs PTdata to be a JSON object.
    /// </summary>
    private void PTList(string type){
        JsonData PT = PTdata;
         List<System.Collections.DictionaryEntry> keyValue = new List<System.Collections.DictionaryEntry>();  
         foreach (System.Collections.DictionaryEntry kv in (System.Collections.IDictionary)PT)  
         {  
             keyValue.Add(kv);  
         }    
         for (int i = 0; i < keyValue.Count; i++)  
         {  
             System.Collections.DictionaryEntry kv = keyValue[i];    
             if(type == kv.Key.ToString()){
                m_labPTNum.text = kv.Value.ToString();
                ptNum = kv.Value.ToString();
            }
         }
    }
    #endregion

    #region UI Callback
    /// 切换卡池
    private void OnClickTab1()
    {
        // Each tab method shows exactly its own highlight and hides the other three before loading
        // that pool.
        m_sprTabSelect[0].gameObject.SetActive(true);
        m_sprTabSelect[1].gameObject.SetActive(false);
        m_sprTabSelect[2].gameObject.SetActive(false);
        m_sprTabSelect[3].gameObject.SetActive(false);
        PrayInfoData(1);        
    }
    private void OnClickTab2()
    {
        m_sprTabSelect[0].gameObject.SetActive(false);
        m_sprTabSelect[1].gameObject.SetActive(true);
        m_sprTabSelect[2].gameObject.SetActive(false);
        m_sprTabSelect[3].gameObject.SetActive(false);
        PrayInfoData(2);        
    }
    private void OnClickTab3(){
        m_sprTabSelect[0].gameObject.SetActive(false);
        m_sprTabSelect[1].gameObject.SetActive(false);
        m_sprTabSelect[2].gameObject.SetActive(true);
        m_sprTabSelect[3].gameObject.SetActive(false);
        PrayInfoData(3);
    }
    private void OnClickTab4(){
        m_sprTabSelect[0].gameObject.SetActive(false);
        m_sprTabSelect[1].gameObject.SetActive(false);
        m_sprTabSelect[2].gameObject.SetActive(false);
        m_sprTabSelect[3].gameObject.SetActive(true);
        PrayInfoData(4);
    }
    /// <summary>
    /// index is the 1-based tab number, mapped to InoriData[index-1]; tab 2 reads entry 1.
    /// </summary>
    private void PrayInfoData(int index)
    {
        Debug.LogWarning("index"+index);
        Singleton<PrayData>.Instance.PrayType = index;
        url = InoriData[index-1]["ImageUrl"].ToString();
        drawType = InoriData[index-1]["Type"].ToString();
        startDate = InoriData[index-1]["StartDate"].ToString();
        // drawType "1" hides the PT panel and end-date label; other types refresh the PT count and
        // show both. The PTStatus check that follows decides the PT panel again, so its final
        // visibility follows PTStatus alone.
        if(drawType == "1"){
            m_pobjPT.SetActive(false);
            m_labOverTime.gameObject.SetActive(false);
        }else{
            PTList(drawType);
            m_pobjPT.SetActive(true);
            m_labOverTime.gameObject.SetActive(true);
        }
        if(InoriData[index-1]["PTStatus"].ToString() == "1"){
            PTList(drawType);
            m_pobjPT.SetActive(true);
        }else{
            m_pobjPT.SetActive(false);
        }
        CardIdData = InoriData[index-1]["UrlCardId"];
        m_labOverTime.text = InoriData[index - 1]["OverDate"].ToString();
        // With more than one card, both preview buttons are placed side by side; otherwise only
        // the first is shown, at its own position.
        if(CardIdData.Count > 1){
            m_pobjViewCardDetails[0].transform.localPosition = new Vector3(162f,-108f,0);
            m_pobjViewCardDetails[1].transform.localPosition = new Vector3(407f,-83f,0);
            m_pobjViewCardDetails[0].SetActive(true);
            m_pobjViewCardDetails[1].SetActive(true);
        }else{
            m_pobjViewCardDetails[0].transform.localPosition = new Vector3(288f,-130f,0);
            m_pobjViewCardDetails[0].SetActive(true);
            m_pobjViewCardDetails[1].SetActive(false);
        }
        // Runs last so the banner request uses the url just read for this pool.
        TexBanner(url);
    }
    /// <summary>
    /// Shows the name and description of prop "9001" in the shared info popup.
    /// </summary>
    private void OnClickPointDetailsl(){
        PropData _data = Singleton<PropDataBase>.Instance.GetPropDataForID("9001");
        Singleton<EndlessPalaceControl>.Instance.ShowObjInfo(_data.Name, _data.Description);
    }
    private void OnClickTicketDetailsl()
    {
        // "9002" is the same prop id loaded as the coupon icon elsewhere in this window.
        PropData data = Singleton<PropDataBase>.Instance.GetPropDataForID("9002");
        Singleton<EndlessPalaceControl>.Instance.ShowObjInfo(data.Name, data.Description);
    }
    private void OnClickNewCurrencyDetailsl(){
        string Name = LanguageSystem.Instance.IDTable.GetUIString("Award_88");
        string Describe = LanguageSystem.Instance.IDTable.GetUIString("Award_88_Describe");
        Singleton<EndlessPalaceControl>.Instance.ShowObjInfo(Name,Describe);
    }
    private void OnClickLuckyDetailsl()
    {
        string Name =  LanguageSystem.Instance.IDTable.GetUIString("HD_maze_luck") ;
        string Describe = LanguageSystem.Instance.IDTable.GetUIString("Pray_LuckyDescribe");
        Singleton<EndlessPalaceControl>.Instance.ShowObjInfo(Name,Describe);
    }
    /// <summary>
    /// Reads the first UrlCardId entry. If it has ContractCondition, the skill goes to
    /// contractskillId; otherwise contractCondition becomes null and the skill goes to skillId. A
    /// missing SkillNew gives an empty string.
    /// </summary>
    private void OnClickViewCardDetails1()
    {
        if(CardIdData[0].Contains("ContractCondition")){
            contractCondition = CardIdData[0]["ContractCondition"].ToString();
            if(CardIdData[0].Contains("SkillNew")){
                contractskillId = CardIdData[0]["SkillNew"].ToString();
                cardId[0] = CardIdData[0]["CardId"].ToString();
            }else{
                contractskillId = "";
                cardId[0] = CardIdData[0]["CardId"].ToString();
            }
        }else{
            contractCondition = null;
            if(CardIdData[0].Contains("SkillNew")){
                skillId = CardIdData[0]["SkillNew"].ToString();
                cardId[0] = CardIdData[0]["CardId"].ToString();
            }else{
                skillId = "";
                cardId[0] = CardIdData[0]["CardId"].ToString();
            }
        }
        CardData card = Singleton<CardDataBase>.Instance.GetCardForID(cardId[0]);
        // The chosen skill decides the card form. An empty skill builds UserCardInfo with 0 and
        // false, a non-empty one with 15 and true. Example: SkillNew "S1" and no ContractCondition
        // gives skillId "S1", so the 15/true form with an empty contract argument.
        if(string.IsNullOrEmpty(contractCondition == null ? skillId : contractskillId))
        {
            CardRuneDetailsWindow.ShowUserCard(new UserCardInfo(
                "", 
                cardId[0],
                0,
                false,
                contractCondition == null ? skillId : contractskillId,
                0,
                0,
                0,
                0,
                0,
                contractCondition == null ? "" : contractCondition
                ));
        }else
        {
            CardRuneDetailsWindow.ShowUserCard(new UserCardInfo(
            "", 
            cardId[0],
            15,
            true,
            contractCondition == null ? skillId : contractskillId ,
            0,
            0,
            0,
            0,
            0,
            contractCondition == null ? "" : contractCondition
            ));
        }
    }
    /// <summary>
    /// Same as OnClickViewCardDetails1 for the second entry. Its button is only shown when the pool
    /// lists more than one card.
    /// </summary>
    private void OnClickViewCardDetails2()
    {
        if(CardIdData[1].Contains("ContractCondition")){
            contractCondition = CardIdData[1]["ContractCondition"].ToString();
            if(CardIdData[1].Contains("SkillNew")){
                contractskillId = CardIdData[1]["SkillNew"].ToString();
                cardId[1] = CardIdData[1]["CardId"].ToString();
            }else{
                contractskillId = "";
                cardId[1] = CardIdData[1]["CardId"].ToString();
            }
        }else{
            contractCondition = null;
            if(CardIdData[1].Contains("SkillNew")){
                skillId = CardIdData[1]["SkillNew"].ToString();
                cardId[1] = CardIdData[1]["CardId"].ToString();
            }else{
                skillId = "";
                cardId[1] = CardIdData[1]["CardId"].ToString();
            }
        }
        CardData card = Singleton<CardDataBase>.Instance.GetCardForID(cardId[1]);
        if(string.IsNullOrEmpty(contractCondition == null ? skillId : contractskillId))
        {
            CardRuneDetailsWindow.ShowUserCard(new UserCardInfo(
            "", 
            cardId[1],
            0,
            false,
            contractCondition == null ? skillId : contractskillId,
            0,
            0,
            0,
            0,
            0,
            contractCondition == null ? "" : contractCondition
            ));
        }else
        {
            CardRuneDetailsWindow.ShowUserCard(new UserCardInfo(
            "", 
            cardId[1],
            15,
            true,
            contractCondition == null ? skillId : contractskillId,
            0,
            0,
            0,
            0,
            0,
            contractCondition == null ? "" : contractCondition
            ));
        }
    }
    public void OnClickShop()
    {
        // The store's OnClickJinnzhuan runs in the creation callback, once the store layer exists.
        UISystem.Instance.CreateWindow ("GUI/Store/UIStoreNew",
            (layer) => { layer.GetComponent<UIStoreNew> ().OnClickJinnzhuan (); });
    }

    public void OnClickClose()
    {
        UISystem.Instance.Backward (gameObject);
    }
    /// <summary>
    /// Awaits the box's creation before Init. int.Parse(ptNum) needs PTList to have found the pool
    /// type in the PT data. The period text is built as "start--end".
    /// </summary>
    public async void OnClickPtExchange(){
        var window = await PtExchangeBox.Create();
        window.Init(int.Parse(drawType),int.Parse(ptNum),startDate + "--" + m_labOverTime.text);
    }
    public void OnClickHistory(){
        UISystem.Instance.CreateMessageBox ("GUI/Pray/PrayHistory",
            (box) => { box.GetComponent<PrayHistory> ().Init (); });
    }
    public void OnClickPrayDetails(){
        UISystem.Instance.CreateMessageBox("GUI/Pray/PrayDetails",(box)=>{box.GetComponent<PrayDetails>().Init(int.Parse(drawType));});
    }
    public void OnClickPrayOnceTimes(){
        // Blocked only when there are no coupons and the currency is below one draw. Example: 0
        // coupons, Cost 150, 100 currency opens the "lacking prop" box, whose confirm (ret 2)
        // opens the store.
        if(freeCoupon == 0 && int.Parse(prayOnce) > newCurrency){
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeBoxPrefab",UILayer.ZOrder.Layer_MessageBox_Medium,(layer)=>{
                string confirmBtnText = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_LackProp");//"道具不足, 快去商店购买吧！";
                string ok = LanguageSystem.Instance.IDTable.GetUIString("HD_confirm");//"确定";
                PropConsumeBox box = layer.GetComponent<PropConsumeBox>();
                box.Init(confirmBtnText, "", false, "", ok, (ret) =>
                {
                    if(ret == 2)
                        UISystem.Instance.CreateWindow ("GUI/Store/UIStoreNew",
                            (storelayer) => { storelayer.GetComponent<UIStoreNew>().OnClickJinnzhuan(); });
                }
                          );
                box.setCheckBtndisplay(true);
            });
        }else{
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeBoxPrefab",UILayer.ZOrder.Layer_MessageBox_Medium,(layer)=>{
            string confirmBtnText,id;
            string ok = LanguageSystem.Instance.IDTable.GetUIString("Use");
            PropConsumeBox script = layer.GetComponent<PropConsumeBox>();
            // A coupon is used whenever at least one is held; otherwise the draw costs prayOnce of
            // the "00" item.
            if(freeCoupon > 0){
                confirmBtnText =  Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("Pray_ConcumesTips"),new string[]{"1"});
                id = "9002";
            }else{
                confirmBtnText = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("Pray_ConcumesTips"),new string[]{prayOnce});
                id = "00";
            }
            // The icon offset differs for the "en" language. The content label's z is taken from
            // the icon, not from the label itself.
            if(GameClient.Instance.m_strLanguage == "en")
            {
                script.m_texPropIcon.gameObject.transform.localPosition = new Vector3(-36,62,script.m_texPropIcon.transform.localPosition.z);
            }else{
                script.m_texPropIcon.gameObject.transform.localPosition = new Vector3(-18,52,script.m_texPropIcon.transform.localPosition.z);
            }
            script.m_labContent.gameObject.transform.localPosition = new Vector3(-216,24,script.m_texPropIcon.transform.localPosition.z);
            script.Init(confirmBtnText, id, true, "", ok, (ret) =>
            {
                if(ret == 2)
                {
                    // Second argument 0 marks a single draw. The third passes whether m_confirm is
                    // active when the player confirms.
                    if(script.m_confirm.activeSelf){
                        PrayDrawCard.Init(drawType,0,true);
                    }else{
                        PrayDrawCard.Init(drawType,0,false);
                    }
                }
            }
                        );
            script.setCheckBtndisplay(true);
        });
        }
    }
    public void OnClickPrayTenTimes(){
        // Coupons are only used for a full ten; with fewer, the ten draw costs currency. Example:
        // 5 coupons, prayTen 1500, 2000 currency confirms a 1500-currency draw.
        if(freeCoupon < 10 && int.Parse(prayTen) > newCurrency){
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeBoxPrefab",UILayer.ZOrder.Layer_MessageBox_Medium,(layer)=>{
                string confirmBtnText = LanguageSystem.Instance.IDTable.GetUIString("EvilWave_LackProp");//"道具不足, 快去商店购买吧！";
                string ok = LanguageSystem.Instance.IDTable.GetUIString("HD_confirm");//"确定";
                var box = layer.GetComponent<PropConsumeBox>();
                box.Init(confirmBtnText, "", false, "", ok, (ret) =>
                {
                    if(ret == 2)
                        UISystem.Instance.CreateWindow ("GUI/Store/UIStoreNew",
                            (storelayer) => {storelayer.GetComponent<UIStoreNew>().OnClickJinnzhuan();});
                }
                          );
                box.setCheckBtndisplay(true);
            });
        }else{
            UISystem.Instance.CreateMessageBox("GUI/CommonWindows/PropInfoBox/PropConsumeBoxPrefab",UILayer.ZOrder.Layer_MessageBox_Medium,(layer)=>{
                string confirmBtnText , id;
                if(freeCoupon >= 10){
                    confirmBtnText = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("Pray_ConcumesTips"),new string[]{"10"});
                    id = "9002";
                }else{
                    confirmBtnText = Common.FillString(LanguageSystem.Instance.IDTable.GetUIString("Pray_ConcumesTips"),new string[]{prayTen});
                    id = "00";
                }
                string ok = LanguageSystem.Instance.IDTable.GetUIString("Use");
                PropConsumeBox script = layer.GetComponent<PropConsumeBox>();
                if(GameClient.Instance.m_strLanguage == "en")
                {
                    script.m_texPropIcon.gameObject.transform.localPosition = new Vector3(-36,62,script.m_texPropIcon.transform.localPosition.z);
                }else{
                    script.m_texPropIcon.gameObject.transform.localPosition = new Vector3(-18,52,script.m_texPropIcon.transform.localPosition.z);
                }
                script.m_labContent.gameObject.transform.localPosition = new Vector3(-216,24,script.m_texPropIcon.transform.localPosition.z);
                script.Init(confirmBtnText, id, true, "", ok, (ret) =>
                {
                    // The unbraced if makes ret == 2 govern both PrayDrawCard calls; 1 marks a ten
                    // draw.
                    if(ret == 2)
                        if(script.m_confirm.activeSelf){
                            PrayDrawCard.Init(drawType,1,true);
                        }else{
                            PrayDrawCard.Init(drawType,1,false);
                        }
                }
                          );
                script.setCheckBtndisplay(true);
            });
        }
    }
    private void OnClickPrayShop()
    {
        UISystem.Instance.CreateWindow("GUI/Pray/PrayShop");
    }
    #endregion
    #region SetData
    /// <summary>
    /// The cache key is the last path segment after '/' or '\'; for "a/b/banner_01.png" it is
    /// "banner_01.png". A cached texture is shown at once. Otherwise a placeholder is loaded once,
    /// cached under "loading", and shown while the download runs.
    /// </summary>
    public void TexBanner(string url){
        string[] name = url.Split('/','\\');
        _currentName = name[name.Length-1];
        if(NewMenuData.Instance.ExsitTexture(_currentName))
		{
               m_texPrayBanner.mainTexture = NewMenuData.Instance.m_objTextureWeather[_currentName];
		}
		else
		{
            //loading
            if(!NewMenuData.Instance.ExsitTexture("loading")){
                Texture2D texture = ResourceSystem.Load<Texture2D> ("UIAtlas/Pray/jiazaizhong_di");
                NewMenuData.Instance.AddTexture("loading",texture);
            }
            m_texPrayBanner.mainTexture = NewMenuData.Instance.m_objTextureWeather["loading"];
            WebRequest.GetUrl(url,OnBanner);
		}
    }
    /// <summary>
    /// On error the message is only logged and the placeholder stays. On success the texture is
    /// cached whether or not it is still wanted.
    /// </summary>
    private void OnBanner(UnityWebRequest www){
        if(!string.IsNullOrEmpty((www.error)))
        {
            DebugLog.Log(www.error);
        }else{
            Texture2D  texture =((DownloadHandlerTexture)www.downloadHandler).texture;
            if(texture != null)
            {
                // The cache key comes from the url of this request, not the current url field.
                string[] name = www.url.Split('/','\\');
                string full_name = name[name.Length-1];
                string[] tabName = taburl.Split('/','\\');
                string full_tab_name = tabName[tabName.Length-1];
                NewMenuData.Instance.AddTexture(full_name,texture) ;
                // After the window is destroyed, Unity's overloaded null comparison makes this
                // true, so a late download only fills the cache.
                if(m_texPrayBanner == null) return;
                // A download for a tab the player has since left is cached but does not replace
                // the current banner.
                if(full_name != _currentName) return;
                m_texPrayBanner.mainTexture = texture;
            }

        }
    }
    #endregion

    #region Role
    private void OnRole()
    {
        // init is called in the creation callback, once the message box layer exists.
        UISystem.Instance.CreateMessageBox ("GUI/CompettionSeason/CommonRole",
            (layer) => { layer.GetComponent<CommonRole> ().init (6); });
    }
    #endregion
}
