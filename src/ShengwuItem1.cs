/*
 * A grid cell for one holy item, working in one of three modes chosen by the type passed to Init.
 * Init loads the icon and name, spawns one Keyword2 child per keyword, and then sets backgrounds,
 * the mask and keyword label alpha. Types 0 and 1 follow the selection flag through SetSelStatus,
 * while type 2 follows the holy's Status. SetKeywordStatus can later mark each keyword's
 * background from level data. Clicks are passed on by id only in types 0 and 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShengwuItem1 : MonoBehaviour
{
    public UISprite mBottom1;
    public UISprite mBottom2;
    public UITexture mHeadIcon;
    public UILabel mName;
    public GameObject mNew;
    public GameObject mBlackMask;
    public GameObject mSelObj;
    public UIGrid mGird_keyword;
    public GameObject keywordPre;

    /// <summary>
    /// Mode from Init: 0 and 1 forward clicks to the callback, 2 ignores them.
    /// </summary>
    private int Type;
    private string ID;
    private bool IsSel;
    private HolyModel Data;
    /// <summary>
    /// Keyword text → its spawned label cell; the later status calls walk this map.
    /// </summary>
    private Dictionary<string, Keyword2> keywords = new Dictionary<string, Keyword2>();
    private System.Action<string> ClickedCallBack;

    public HolyModel GetData()
    {
        return Data;
    }

    /// <summary>
    /// Expects a fresh instance: keyword cells are added and never cleared, so a second Init, or a
    /// holy that lists one keyword twice, makes Dictionary.Add throw. A null holy returns after
    /// storing the id, type and callback, so a click can still report the id while the visuals stay
    /// as they are in the prefab.
    /// </summary>
    public void Init(int _type, string _id, HolyModel holy, bool _isSel, System.Action<string> clickedcallback = null)
    {
        ID = _id;
        Type = _type;
        ClickedCallBack = clickedcallback;
        if (holy == null) return;
        Data = holy;
        Common.LoadPropImg(holy.PropId, mHeadIcon);
        if (holy.KeyWords != null && holy.KeyWords.Count > 0)
        {
            for (int i = 0; i < holy.KeyWords.Count; i++)
            {
                var keyobj = Instantiate(keywordPre, mGird_keyword.transform);
                // Forces unit local scale under the grid, whatever scale the cell picked up from
                // its new parent.
                keyobj.transform.localScale = Vector3.one;                
                var keyitem = keyobj.GetComponent<Keyword2>();
                keyitem.Init(holy.KeyWords[i]);
                keywords.Add(holy.KeyWords[i], keyitem);
            }
            mGird_keyword.Reposition();
        }
        mName.text = holy.Name;

        // Each branch sets only some widgets; anything a branch does not touch keeps its prefab or
        // earlier state.
        switch (Type)
        {
            case 0:
                //灰色底板
                mBlackMask.gameObject.SetActive(false);
                mNew.gameObject.SetActive(false);
                foreach(var keypair in keywords)
                {
                    keypair.Value.SetBottomStatus(0);
                }
                SetSelStatus(_isSel);
                break;
            // Type 1 differs from type 0 only in leaving the keyword backgrounds untouched.
            case 1:
                mBlackMask.gameObject.SetActive(false);
                mNew.gameObject.SetActive(false);
                SetSelStatus(_isSel);
                break;
            // Display mode hides the selection marker and resets the keyword backgrounds, then
            // Status picks the look; a Status outside 1 to 5 changes nothing more.
            case 2:
                mSelObj.gameObject.SetActive(false);
                foreach(var keypair in keywords)
                {
                    keypair.Value.SetBottomStatus(0);
                }
                switch (holy.Status)
                {
                    // Statuses 1 and 2 set identical widgets, and 3 adds the black mask on top of
                    // that look.
                    case 1:
                        //当前关重复圣物
                        mBottom1.gameObject.SetActive(false);
                        mBottom2.gameObject.SetActive(true);
                        mNew.gameObject.SetActive(false);
                        mBlackMask.gameObject.SetActive(false);
                        foreach (var keypair in keywords)
                        {
                            keypair.Value.SetLabAlpha(1);
                        }
                        break;
                    case 2:
                        //角色已激活
                        mBottom1.gameObject.SetActive(false);
                        mBottom2.gameObject.SetActive(true);
                        mNew.gameObject.SetActive(false);
                        mBlackMask.gameObject.SetActive(false);
                        foreach (var keypair in keywords)
                        {
                            keypair.Value.SetLabAlpha(1);
                        }
                        break;
                    case 3:
                        //其他角色已激活
                        mBottom1.gameObject.SetActive(false);
                        mBottom2.gameObject.SetActive(true);
                        mNew.gameObject.SetActive(false);
                        mBlackMask.gameObject.SetActive(true);
                        foreach (var keypair in keywords)
                        {
                            keypair.Value.SetLabAlpha(1);
                        }
                        break;
                    // Statuses 4 and 5 use the other bottom sprite and dim the keyword labels to
                    // 0.75 alpha; only 5 shows the new marker.
                    case 4:
                        //未激活
                        mBottom1.gameObject.SetActive(true);
                        mBottom2.gameObject.SetActive(false);
                        mNew.gameObject.SetActive(false);
                        mBlackMask.gameObject.SetActive(false);
                        foreach (var keypair in keywords)
                        {
                            keypair.Value.SetLabAlpha(0.75f);
                        }
                        break;
                    case 5:
                        //新购
                        mBottom1.gameObject.SetActive(true);
                        mBottom2.gameObject.SetActive(false);
                        mNew.gameObject.SetActive(true);
                        mBlackMask.gameObject.SetActive(false);
                        foreach (var keypair in keywords)
                        {
                            keypair.Value.SetLabAlpha(0.75f);
                        }
                        break;
                }
                break;
        }        
    }

    /// <summary>
    /// Sets both bottom sprites, the selection marker and keyword alpha, so the look depends on the
    /// flag alone. Selected shows bottom 2 at full alpha; unselected shows bottom 1 at 0.75.
    /// </summary>
    public void SetSelStatus(bool _isSel)
    {
        IsSel = _isSel;
        if (IsSel)
        {
            mBottom1.gameObject.SetActive(false);
            mBottom2.gameObject.SetActive(true);
            mSelObj.gameObject.SetActive(true);
            foreach (var keypair in keywords)
            {
                keypair.Value.SetLabAlpha(1);
            }
        }
        else
        {
            mBottom1.gameObject.SetActive(true);
            mBottom2.gameObject.SetActive(false);
            mSelObj.gameObject.SetActive(false);
            foreach (var keypair in keywords)
            {
                keypair.Value.SetLabAlpha(0.75f);
            }
        }
    }

    /// <summary>
    /// Gives each keyword a background status of 0, 1 or 2 from level data; a null or empty
    /// levelKeys returns and leaves every background unchanged. Only the first KwLeIDs entry found
    /// in levelKeys decides the result. With KwLeIDs [a, b], levelKeys [b] and activedIDs [b], a is
    /// skipped, b gives 1, and then 2 because b is also active.
    /// </summary>
    public void SetKeywordStatus(List<string> levelKeys,List<string> activedIDs)
    {
        if (levelKeys == null || levelKeys.Count == 0) return;
        foreach(var keypair in keywords)
        {
            // Fetches the keyword's level ids through the data singleton; the loop below reads
            // KwLeIDs directly from the result.
            KeyWordHoly item = Singleton<EndlessPalaceData>.Instance.GetKeyWordHolyData(keypair.Key);
            int status = 0;
            for(int i = 0; i < item.KwLeIDs.Count; i++)
            {
                if(levelKeys.Contains(item.KwLeIDs[i]))
                {
                    status = 1;
                    if(activedIDs.Contains(item.KwLeIDs[i]))
                    {
                        status = 2;
                        break;
                    }
                    break;
                }
            }
            keypair.Value.SetBottomStatus(status);
        }
    }

    /// <summary>
    /// Types 0 and 1 report the id to the optional callback; type 2 and any other value do nothing.
    /// </summary>
    public void OnClickedSelf()
    {
        switch (Type)
        {
            case 0:
                ClickedCallBack?.Invoke(ID);
                break;
            case 1:
                ClickedCallBack?.Invoke(ID);
                break;
            case 2:
                break;
        }
    }
}
