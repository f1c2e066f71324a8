/*
 * Runs the Devil Trials exchange shop window, which has two tabs: cards and materials. On load or
 * refresh it asks the server for store data, using the new or old endpoint according to
 * MainInterface.Instace.isOldDevil. That same flag picks which header texture is shown and which
 * coin field fills the balance label. OnGetDevilTrialsShop fills a fixed set of card and material
 * slots, hides the unused ones, and lays out both grids from the frame width. The status field
 * records the open tab, and updateExContentStatus syncs the tab buttons and content panels to it.
 */
using UnityEngine;
using LitJson;

public class DevilTrialsShop : UIWindow
{
    public UIButton btn_exchangeCard;
    public UIButton btn_exchangeMaterial;
    public UIButton btn_return;
    public UILabel slzzCoin;
    public UITexture tex_ryzz;
    public UITexture tex_slzz;
    public GameObject cardsExContent;
    public GameObject materialsExContent;
    public GameObject[] cards;
    public GameObject[] materials;
    public UIGrid cardGrid;
    public UIGrid materialGrid;
    public UISprite frame;

    /// <summary>
    /// Only the values 0 and 1 are checked. Any other value would hide both panels and show both
    /// tab buttons unselected.
    /// </summary>
    int status = 0; //0 : cards 1 : materials

    // 数据
    public JsonData data;
    /// <summary>
    /// Within this class Changed is only ever cleared. A refresh reloads the store only after code
    /// elsewhere has set it to true.
    /// </summary>
    public bool Changed { get; set; }

    protected override void OnLoad(UISystem.Navigation op)
    {
        op.startLoading = true;

        Changed = false;

        if (!MainInterface.Instace.isOldDevil)
        {
            tex_slzz.gameObject.SetActive(false);
            tex_ryzz.gameObject.SetActive(true);
            GameServer.Instance.Request(DevilTrialsUrl.NEW_DEVILTRIALS_GET_STORE_INFO, null, OnGetDevilTrialsShop);
        }
        else
        {
            tex_slzz.gameObject.SetActive(true);
            tex_ryzz.gameObject.SetActive(false);
            GameServer.Instance.Request(DevilTrialsUrl.DEVILTRIALS_GET_STORE_INFO, null, OnGetDevilTrialsShop);
        }
        status = 0;
        // The tab display is set right away, before the store request returns.
        updateExContentStatus();
    }

    protected override void OnRefresh(UISystem.Navigation op)
    {
        if (Changed)
        {
            UISystem.Instance.StartLoading(gameObject);
            if (!MainInterface.Instace.isOldDevil)
                GameServer.Instance.Request(DevilTrialsUrl.NEW_DEVILTRIALS_GET_STORE_INFO, null, OnGetDevilTrialsShop);
            else
                GameServer.Instance.Request(DevilTrialsUrl.DEVILTRIALS_GET_STORE_INFO, null, OnGetDevilTrialsShop);
            // The flag is cleared once the reload is requested, so later refreshes skip the
            // request until it is set again.
            Changed = false;
        }
    }


    //TrialCoins
    public void setTrialCoins(JsonData d)
    {
        slzzCoin.text = d.ToString();
    }


    void OnGetDevilTrialsShop(GameServer.Response res)
    {

        UISystem.Instance.OnLoadOK(gameObject);

        // On failure the previous data and slots stay as they were, after the loading state has
        // ended.
        if (!res.Success)
            return;

        data = res.Data;

        if (!MainInterface.Instace.isOldDevil)
        {
            setTrialCoins(data["EvidenceGlory"]);
        }
        else
        {
            setTrialCoins(data["TrialCoins"]);
        }

        // The slot count is fixed by the cards array. Entries beyond its length are not shown, and
        // slots beyond the data count are hidden.
        for (int i = 0; i < cards.Length; i++)
        {
            DevilTrialsCardItem item = cards[i].GetComponent<DevilTrialsCardItem>();

            if (i < data["StoreCards"].Count)
            {
                item.setData(data["StoreCards"][i]);
                item.updateData();

                cards[i].SetActive(true);
            }
            else
            {
                cards[i].SetActive(false);
            }
        }

        for (int i = 0; i < materials.Length; i++)
        {
            DevilTrialsMaterialItem item = materials[i].GetComponent<DevilTrialsMaterialItem>();

            if (i < data["StoreProps"].Count)
            {
                item.setData(data["StoreProps"][i]);
                item.updateData();

                materials[i].SetActive(true);
            }
            else
            {
                materials[i].SetActive(false);
            }
        }

        // The frame's x scale is split into four cells, and both grids start at the same x. For
        // example, with a width of 800 the cell is 200 and x = -400 + 90 + 10 = -300.
        float itemSpacingX = frame.transform.localScale.x / 4;
        cardGrid.cellWidth = itemSpacingX;
        Vector3 pos1 = cardGrid.transform.localPosition;
        pos1.x = -frame.transform.localScale.x / 2f + 90f + (itemSpacingX - 180) / 2;
        cardGrid.transform.localPosition = pos1;
        cardGrid.Reposition();

        materialGrid.cellWidth = itemSpacingX;
        Vector3 pos2 = materialGrid.transform.localPosition;
        pos2.x = -frame.transform.localScale.x / 2f + 90f + (itemSpacingX - 180) / 2;
        materialGrid.transform.localPosition = pos2;
        materialGrid.Reposition();
    }

    void updateExContentStatus()
    {
        // The child objects "bg" and "bg_selected" must exist on both buttons, or GetComponent is
        // called on null.
        UISprite cbt1 = btn_exchangeCard.transform.Find("bg").GetComponent<UISprite>();
        UISprite cbt1_light = btn_exchangeCard.transform.Find("bg_selected").GetComponent<UISprite>();
        UISprite cbt2 = btn_exchangeMaterial.transform.Find("bg").GetComponent<UISprite>();
        UISprite cbt2_light = btn_exchangeMaterial.transform.Find("bg_selected").GetComponent<UISprite>();

        cbt1_light.gameObject.SetActive(status == 0);
        cbt1.gameObject.SetActive(status != 0);

        cbt2_light.gameObject.SetActive(status == 1);
        cbt2.gameObject.SetActive(status != 1);

        cardsExContent.SetActive(status == 0);
        materialsExContent.SetActive(status == 1);
    }

    void OnBuyDevilTrialsBuff(GameServer.Response res)
    {

    }

    void OnCardExchangeUIButton()
    {
        status = 0;
        updateExContentStatus();
    }
    void OnMaterialExchangeUIButton()
    {
        status = 1;
        updateExContentStatus();
    }


    void OnReturnButton()
    {
        UISystem.Instance.Backward(gameObject);
    }

}
