/*
 * Shows a skill description popup. init fills the name and two rich-text description widgets,
 * picks one of three type markers and loads the skill image. The image comes from the NewMenuData
 * texture cache, keyed by file name, or is downloaded, then cached and set on both textures.
 * Closing the box reports true through the callback given to init, and links clicked in the
 * description open a card or keyword details box.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class BattleDescription : UIMessageBox
{
    public UILabel mLabSkillName;
    public UITexture mTexSmallImg;
    public UITexture mTexbigImg;
    public SkillDiscrptionHtml m_labSkillContext;
    public SkillDiscrptionHtml m_labSkilldetailedContext;
    public GameObject[] m_pobjType;

    Action<bool> callback;
    private string imgurl;

    /// <summary>
    /// The same context string feeds both the short and the detailed description widget. Type 1
    /// shows marker 0, type 2 shows marker 1, and any other value, such as 0 or 3, shows marker 2.
    /// </summary>
    public void init(string skillname, string context, int type, string imageurl, Action<bool> isexit)
    {
        imgurl = imageurl;
        callback = isexit;
        mLabSkillName.text = (skillname);
        m_labSkillContext.BattleDescriptionInit(context);
        m_labSkilldetailedContext.BattleDescriptionInit(context);
        OnImageLoad();
        if (type == 1)
        {
            m_pobjType[0].SetActive(true);
            m_pobjType[1].SetActive(false);
            m_pobjType[2].SetActive(false);
        }
        else if (type == 2)
        {
            m_pobjType[0].SetActive(false);
            m_pobjType[1].SetActive(true);
            m_pobjType[2].SetActive(false);
        }
        else
        {
            m_pobjType[0].SetActive(false);
            m_pobjType[1].SetActive(false);
            m_pobjType[2].SetActive(true);
        }


    }
    void OnImageLoad()
    {
        // The cache key is the last segment after either slash kind, so a/b\fire.png gives
        // fire.png; OnAckGetPic derives the key from the response URL the same way.
        string[] urlsplits = imgurl.Split(new char[2] { '/', '\\' });
        string imgname = urlsplits[urlsplits.Length - 1];
        if (NewMenuData.Instance.ExsitTexture(imgname))
        {
            Debug.LogWarning("zzz" + NewMenuData.Instance.m_objTextureWeather[imgname]);
            mTexSmallImg.mainTexture = NewMenuData.Instance.m_objTextureWeather[imgname];
            mTexbigImg.mainTexture = NewMenuData.Instance.m_objTextureWeather[imgname];
        }
        else
        {
            // On a cache miss both textures are set once the download finishes.
            WebRequest.GetUrl(imgurl, OnAckGetPic);
        }
    }
    void OnGUIClickBtnCancel()
    {
        Cancel();
    }
    public override void Cancel()
    {
        // The callback is invoked with true before base.Cancel runs; a null callback is skipped.
        if (callback != null)
            callback(true);

        base.Cancel();
    }
    public void OnLinkClicked(string linkText)
    {
        // Only one details popup is kept: any open one is cancelled before a new one is created.
        // Link texts starting with card get the card prefab, and all others get the keyword
        // prefab.
        CardRuneDetailsBox popup = UISystem.Instance.FindMessageBox<CardRuneDetailsBox>();
        if (popup != null)
        {
            popup.Cancel();
        }
        string messabox = "GUI/CommonWindows/CardRuneInfo/CardRuneDetailsKeywordBoxPrefab";
        if (linkText.StartsWith("card"))
        {
            messabox = "GUI/CommonWindows/CardRuneInfo/CardRuneDetailsCardBoxPrefab";
        }
        UISystem.Instance.CreateMessageBox(messabox, UILayer.ZOrder.Layer_Dialogue, layer =>
        {
            popup = layer as CardRuneDetailsBox;
            popup.Init(linkText);
        });

    }

    private void OnAckGetPic(UnityWebRequest www)
    {
        // On a request error the existing textures are left unchanged and nothing is cached.
        if (!string.IsNullOrEmpty(www.error))
        {
            DebugLog.Log(www.error);
            return;
        }

        // eat resource
        Texture2D img = (www.downloadHandler as DownloadHandlerTexture).texture;

        // bind webimage
        if (img != null)
        {
            string[] urlsplits = www.url.Split(new char[2] { '/', '\\' });
            string imgname = urlsplits[urlsplits.Length - 1];
            NewMenuData.Instance.AddTexture(imgname, img);

            if (mTexSmallImg != null)
            {
                mTexSmallImg.mainTexture = img;
            }
            if (mTexbigImg != null)
            {
                mTexbigImg.mainTexture = img;
            }

        }
    }
}
