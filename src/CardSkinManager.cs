/*
 * Drives a card's skin panel. InitCardSkinData stores the card's skin list, then
 * GetUserCardSkinsById asks the server which of those skins the user owns and wears, and builds
 * one grid item per skin. OpenCardSkin and CloseCardSkin slide the panel in and out, and
 * OpenCardSkin also picks which item to select. OnSelectSkin tracks the selected item, and
 * EquipCardSkin asks the server to wear it. A static cache filled by GetUserCardSkins holds each
 * card's skin record and is read by GetCardDefaultSkin.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.Threading.Tasks;

public class CardSkinManager : MonoBehaviour
{
    public GameObject m_skinitem_prefab;
    public UIGrid m_skins_grid;
    public UILabel m_label_skin_name;
    public UILabel m_label_skin_dec;
    public GameObject m_close_btn;
    public GameObject m_open_btn;
    public GameObject m_replacebtn_img;
    public GameObject m_skinContent;

    /// <summary>
    /// The current card's skins in the order given to InitCardSkinData; this order sets the order
    /// items are created in, and its first entry is the fallback selection in OpenCardSkin.
    /// </summary>
    private List<SkinData> m_curcard_skins = new List<SkinData>();
    /// <summary>
    /// Grid items keyed by SkinId; Add throws if the skin list holds the same SkinId twice.
    /// </summary>
    private Dictionary<int, CardSkinItem> m_curcard_skinItems = new Dictionary<int, CardSkinItem>();

    /// <summary>
    /// The selected item; EquipCardSkin acts on it, and OnSelectSkin deselects it when another skin
    /// is picked.
    /// </summary>
    private CardSkinItem m_last_item;
    
    /// <summary>
    /// Cleared when InitCardSkinData gets null, which makes OpenCardSkin do nothing.
    /// </summary>
    private bool m_isAllowSkinsShow;
    private string m_cur_cardId;
    /// <summary>
    /// Skin the card wears, with 0 meaning the default skin; during an award preview it holds the
    /// previewed skin instead.
    /// </summary>
    private int m_cur_wear_skinId;
    /// <summary>
    /// Skin to preview when opened from a skin award, or 0 otherwise.
    /// </summary>
    private int m_cur_needShow_skinId_form;
    /// <summary>
    /// Skin 0 is appended after each server reply, so the default skin always counts as owned.
    /// </summary>
    private List<int> ownSkins = new List<int>();//当前卡牌拥有的皮肤
    private CardRuneDetailsWindow.Options opt;

    /// 用来存储所有已拥有的皮肤信息 静态列表 用于存在于全局使用， 用户个人中心默认皮肤也是皮肤的一种
    static Dictionary<int, UserCardSkin> m_allSkinInfo = new Dictionary<int, UserCardSkin>();

    /// <summary>
    /// Rebuilds the panel for a new card; null disables it, and a non-null list must have at least
    /// one entry because its first entry supplies the card id. Items are created only after the
    /// server call, and in an award preview the panel then opens on its own.
    /// </summary>
    public async void InitCardSkinData(List<SkinData> datas, CardRuneDetailsWindow.Options _opt)
    {
        opt = _opt;
        m_curcard_skinItems.Clear();
        // Destroy takes effect at the end of the frame, while the new items are created later in
        // the server callback.
        if (m_skins_grid.transform.childCount > 0)
        {
            foreach (Transform item in m_skins_grid.transform)
            {
                Destroy(item.gameObject);
            }
        }
        m_curcard_skins.Clear();
        m_isAllowSkinsShow = true;
        if (datas == null)
        {
            m_curcard_skins = new List<SkinData>();
            m_isAllowSkinsShow = false;
            return;
        }
        m_curcard_skins = new List<SkinData>(datas);
        m_cur_cardId = datas[0].CardId + "";
        // In an award preview the previewed skin is treated as worn even before the server
        // replies.
        m_cur_needShow_skinId_form = opt.ShowCardFormSkinAward ? opt.curShowSkinId : 0;
        if (opt.ShowCardFormSkinAward) {
            m_cur_wear_skinId =  m_cur_needShow_skinId_form;
        }
        // Awaited so that the items exist before OpenCardSkin selects one.
        await GetUserCardSkinsById(datas[0].CardId);
        if (opt.ShowCardFormSkinAward) {
            OpenCardSkin();
        }
    }

    #region 服务器交互
    /// <summary>
    /// Posts the card id and, in the callback, rebuilds the owned list and the worn id and creates
    /// an item for each skin in m_curcard_skins. Items are built whether or not the request
    /// succeeded; the task resolves to ret.Success.
    /// </summary>
    public async Task<bool> GetUserCardSkinsById(int cardId)
    {
        TaskCompletionSource<bool> tc = new TaskCompletionSource<bool>();
        WWWForm wForm = new WWWForm();
        wForm.AddField("cardId", cardId);
        GameServer.Instance.Request("userCardSkins.php?do=GetUserCardSkinsById", wForm, ret =>
        {
            ownSkins.Clear();
            // Falls back to the default skin when the reply carries no data.
            m_cur_wear_skinId = opt.ShowCardFormSkinAward ? m_cur_needShow_skinId_form : 0;
            if (ret.Data != null && ret.Data.Count > 0)
            {
                // Converts the LitJson data back to JSON text so that Newtonsoft can read it into
                // a UserCardSkin.
                UserCardSkin skins = JsonConvert.DeserializeObject<UserCardSkin>(JsonMapper.ToJson(ret.Data));
                ownSkins = skins.Skins;
                m_cur_wear_skinId = opt.ShowCardFormSkinAward ?  m_cur_needShow_skinId_form : skins.Default;
            }
            ownSkins.Add(0);
            for (int i = 0; i < m_curcard_skins.Count; i++)
            {
                CardSkinItem item = CreatCardObj(m_cur_cardId, m_curcard_skins[i].SkinId);
                // Example: owned [5, 7, 0], worn 7, skins 0, 5, 7, 9 give 0 owned, 5 owned, 7
                // owned and worn, 9 not owned.
                if (m_curcard_skins[i].SkinId != 0)
                {
                    item.SetUserSkin(ownSkins.Contains(m_curcard_skins[i].SkinId), m_cur_wear_skinId == m_curcard_skins[i].SkinId);
                }
                else
                    item.SetUserSkin(true, m_cur_wear_skinId == m_curcard_skins[i].SkinId);
                m_curcard_skinItems.Add(m_curcard_skins[i].SkinId, item);
            }
            tc.SetResult(ret.Success);
        });
        return await tc.Task;
    }

    /// <summary>
    /// Refills the static cache with one record per card, keyed by CardId; a data value equal to
    /// false is treated as no records, and a repeated CardId makes Add throw.
    /// </summary>
    public static async Task<bool> GetUserCardSkins() {
        TaskCompletionSource<bool> tc = new TaskCompletionSource<bool>();
        GameServer.Instance.Request("userCardSkins.php?do=GetUserCardSkins", null, ret =>
        {
            m_allSkinInfo.Clear();
            if (ret.Data != null && !ret.Data.Equals(false))
            {
                for (int i = 0; i < ret.Data.Count; i++)
                {
                    UserCardSkin skin = JsonConvert.DeserializeObject<UserCardSkin>(JsonMapper.ToJson(ret.Data[i]));
                    m_allSkinInfo.Add(skin.CardId, skin);
                }
            }
            tc.SetResult(ret.Success);
        });
        return await tc.Task;
    }

    /// <summary>
    /// 后台API未提供api,直接读取静态皮肤表
    /// </summary>
    /// <param name="cardID"></param>
    /// <returns></returns>
    public static int GetCardDefaultSkin(int cardID) {
        // Returns 0, the default skin, for a card with no cached record, which includes any lookup
        // made before GetUserCardSkins completes.
        if (m_allSkinInfo.ContainsKey(cardID))
            return m_allSkinInfo[cardID].Default;
        return 0;
    }
    #endregion

    #region 皮肤操作方法
    /// <summary>
    /// Instantiates the item under the grid, resets its local transform and asks the grid to lay
    /// out its children again.
    /// </summary>
    private CardSkinItem CreatCardObj(string cardId, int skinId) {
        GameObject obj =  GameObject.Instantiate(m_skinitem_prefab);
        obj.SetActive(true);
        obj.transform.parent = m_skins_grid.transform;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.transform.localEulerAngles = Vector3.zero;
        m_skins_grid.repositionNow = true;
        CardSkinItem item = obj.GetComponent<CardSkinItem>();
        item.SetSkinData(cardId, skinId);
        return item;
    }

    /// <summary>
    /// Picking the skin already selected does nothing. Otherwise it shows the skin's name and story
    /// and greys the replace button during an award preview or when the skin is not owned. It then
    /// sends the skin id upward so the card view can show it.
    /// </summary>
    public void OnSelectSkin(CardSkinItem item) {
        if (m_last_item != null)
        {
            if (m_last_item.m_data.SkinId == item.m_data.SkinId) {
                return;
            }
            m_last_item.UnSelect();
        }
        m_last_item = item;
        m_label_skin_name.text = item.m_data.SkinName;
        m_label_skin_dec.text = item.m_data.SkinStory;
        if (opt.ShowCardFormSkinAward)    Common.setGrayColor(m_replacebtn_img, true);
        else Common.setGrayColor(m_replacebtn_img, !item.m_isOwn);
        SendMessageUpwards("RefreshCardSkin", item.m_data.SkinId);
    }

    /// <summary>
    /// Equips the selected skin only if it is owned, not an award preview and not already worn. On
    /// success it unmarks the old worn item, marks the selected one and asks other UI to refresh.
    /// </summary>
    public void EquipCardSkin() {
        if (!ownSkins.Contains(m_last_item.m_data.SkinId))
        {
            Debug.Log("CardSkinManager::Skin not own");
            return;
        }
        if(opt.ShowCardFormSkinAward)   return;
        if (m_cur_wear_skinId == m_last_item.m_data.SkinId) return;
        WWWForm wForm = new WWWForm();
        wForm.AddField("cardId", m_cur_cardId);
        wForm.AddField("skinId", m_last_item.m_data.SkinId);
        GameServer.Instance.Request("userCardSkins.php?do=EquipCardSkin", wForm, ret =>
        {
            if (!ret.Success) return;
            if (m_curcard_skinItems.ContainsKey(m_cur_wear_skinId))
                m_curcard_skinItems[m_cur_wear_skinId].SetUserSkin(true, false);
            // The worn id is taken from the server reply rather than from the request.
            m_cur_wear_skinId = int.Parse(ret.Data["SkinId"].ToString());
            m_last_item.SetUserSkin(true, true);
            UserData.Instance.RequestUserCards();
            UISystem.Instance.BroadcastMessage("ReplaceCardSkin", ret);
        });
    }
   
    #endregion

    #region 界面与动画
    /// <summary>
    /// Slides the content from the SkinIn marker to the SkinOut marker over 0.5 s and sends the
    /// worn skin id upward, so the card view goes back from a previewed skin.
    /// </summary>
    private void _cardSkinTweenOut() {
        TweenPosition result= m_skinContent.gameObject.GetComponent<TweenPosition>();
        result.Reset();
        result.from = transform.Find("SkinIn").localPosition;
        result.to = transform.Find("SkinOut").localPosition;
        result.duration = 0.5f;
        result.Play(true);
        SendMessageUpwards("RefreshCardSkin", m_cur_wear_skinId);
    }

    /// <summary>
    /// Reverse of _cardSkinTweenOut, sliding from SkinOut to SkinIn; it sends no skin id.
    /// </summary>
    private void _cardSkinTweenIn()
    {
        TweenPosition result = m_skinContent.gameObject.GetComponent<TweenPosition>();
        result.Reset();
        result.from = transform.Find("SkinOut").localPosition;
        result.to = transform.Find("SkinIn").localPosition;
        result.duration = 0.5f;
        result.Play(true);
    }

    public void CloseCardSkin() {
        _cardSkinTweenOut();
        m_close_btn.SetActive(false);
        m_open_btn.SetActive(true);
    }

    /// <summary>
    /// Selects, in order of preference, the award-preview skin, the worn skin if it has an item,
    /// and otherwise the first skin in the list.
    /// </summary>
    public void OpenCardSkin() {
        if (!m_isAllowSkinsShow) return;
        _cardSkinTweenIn();
        m_close_btn.SetActive(true);
        m_open_btn.SetActive(false);
        if (m_cur_needShow_skinId_form > 0) {
            m_curcard_skinItems[m_cur_needShow_skinId_form].Select();
        }
        else
        {
            if (m_curcard_skinItems.ContainsKey(m_cur_wear_skinId))
            {
                m_curcard_skinItems[m_cur_wear_skinId].Select();
            }
            else
            {
                m_curcard_skinItems[m_curcard_skins[0].SkinId].Select();
            }
        }
    }
    #endregion
}
